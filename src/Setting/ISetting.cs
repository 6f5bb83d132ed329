/*
 * A setting of type T with a file path, cloning, copying from another and saving locally.
 */
using UnityEngine;

namespace Fenrivel.Setting
{
    public interface ISetting<T>
    {
        string m_filePath { get; }

        T Clone();
        void CopySetting(T other);

        void SaveSettingToLocalStorage();
    }
}
