using System;
using UnityEngine;

namespace Fenrivel.Utility
{
    /// <summary>
    /// Forwards Unity's application callbacks to plain classes that subscribe to its events.
    /// </summary>
    public class MonoCallback : MonoBehaviour
    {
        public event Action me_onApplicationQuit;
        public event Action<bool> me_onApplicationPause;

        private void OnApplicationQuit()
        {
            if (me_onApplicationQuit != null)
            {
                me_onApplicationQuit();
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (me_onApplicationPause != null)
            {
                me_onApplicationPause(paused);
            }
        }
    }
}
