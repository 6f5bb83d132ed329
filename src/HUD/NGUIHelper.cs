/*
 * Temporarily blocks input on all NGUI cameras by setting each UICamera's event receiver mask to
 * zero and caching the old mask per camera. Enabling restores the cached masks and removes them
 * from the cache. The delayed overload makes the same call after a wait inside a coroutine, and
 * the cache is emptied on every scene load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.HUD
{
    using Camera = UnityEngine.Camera;
    public class NGUIHelper : MonoBehaviour
    {
        private Dictionary<UICamera, int> _cachMask;
        void Start()
        {
            _cachMask = new Dictionary<UICamera, int>();
        }

        public void EnableUIRecieveMask(bool enable)
        {
            Camera[] cameras = Camera.allCameras;
            for (int i = 0; i < cameras.Length; i++)
            {
                UICamera uiCamera = cameras[i].GetComponent(typeof(UICamera)) as UICamera;
                if (uiCamera != null)
                {
                    // When enabling, cameras with no cached mask are left alone. When disabling, a
                    // mask that is already zero is not cached, so disabling twice keeps the first
                    // saved mask instead of overwriting it with zero.
                    if (enable && _cachMask.ContainsKey(uiCamera))
                    {
                        uiCamera.eventReceiverMask = _cachMask[uiCamera];
                        _cachMask.Remove(uiCamera);
                    }
                    else if (!enable && uiCamera.eventReceiverMask != 0)
                    {
                        _cachMask[uiCamera] = uiCamera.eventReceiverMask;
                        uiCamera.eventReceiverMask = 0;
                    }
                }
            }
        }

        private IEnumerator DelayEnableUIRecieveMask(bool enable, float delay)
        {
            yield return new WaitForSeconds(delay);
            EnableUIRecieveMask (enable);
        }

        /// <summary>
        /// Returns at once; the change happens after delay seconds of scaled game time.
        /// </summary>
        public void EnableUIRecieveMask(bool enable, float delay)
        {
            StartCoroutine (DelayEnableUIRecieveMask (enable, delay));
        }

        void OnLevelWasLoaded(int level)
        {
            _cachMask.Clear ();
        }

    }
}
