/*
 * Loads the control-choosing scene whenever this object receives the OnClick message.
 */
using UnityEngine;
using Fenrivel.Scene;

namespace Fenrivel.HUD.NewMainMenuHUD {
    public class NewMainMenuPlayButton : MonoBehaviour {
        void OnClick () {
            Application.LoadLevel(global::Fenrivel.Scene.SceneCollection.ChoosingControlScene);
        }
    }
}
