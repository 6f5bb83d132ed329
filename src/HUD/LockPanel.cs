/*
 * Shows a content lock's type description in one label and resets a second result label to the
 * text None. The result label can be shown or hidden on its own.
 */
using Fenrivel.ContentLock;
using UnityEngine;

namespace Fenrivel.HUD
{
    public class LockPanel : MonoBehaviour
    {
        [SerializeField]
        private UILabel _lockInfoLabel;

        [SerializeField]
        private UILabel _resultInfoLabel;

        public void SetLockDetail(ContentLockInfo lockInfo)
        {
            _lockInfoLabel.text = lockInfo.GetLockTypeInfo();
            _resultInfoLabel.text = "None";
        }

        public void EnableResultInfoLabel(bool enabled)
        {
            _resultInfoLabel.gameObject.SetActive(enabled);
        }
    }
}
