/*
 * On click, stores the chosen model category as a message for the main menu scene under the key
 * ModelCategory, then loads that scene.
 */
using UnityEngine;

namespace Fenrivel.HUD.IGP.VirtualEconomic
{
    public class VirtualEconomicBackbutton : MonoBehaviour
    {
        [SerializeField]
        private ModelCategoryButton _modelCategoryButton;
        private void OnClick()
        {
            // The message is stored before the load so that the next scene can read the category.
            Factory.ApplicationFactory.GetSceneManager().StoreMessage("ModelCategory", Scene.SceneCollection.NewMainMenuScene, _modelCategoryButton.m_currentModelCategory);

            Application.LoadLevel(Scene.SceneCollection.NewMainMenuScene);
        }
    }
}
