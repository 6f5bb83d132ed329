/*
 * Abstracts static calls on a Java class: one returns a typed value and takes no arguments, the
 * other passes arguments and returns nothing.
 */
using UnityEngine;

namespace Facebook.Unity.Mobile.Android
{
    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(
            string methodName);

        void CallStatic(
            string methodName,
            params object[] args);
    }
}
