/*
 * Loads the shop scene when the object receives OnClick.
 */
using UnityEngine;

namespace Fenrivel.HUD.NewMainMenuHUD
{
    public class NewMainMenuShopButton : MonoBehaviour
    {
        private void OnClick()
        {
            Application.LoadLevel(Scene.SceneCollection.ShopScene);
        }
    }
}
