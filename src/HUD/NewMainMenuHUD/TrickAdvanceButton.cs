/*
 * Keeps a UICheckbox on the same object in step with OtherSetting.m_advanceTrickMode. Start and
 * OnEnable copy the setting into the checkbox, and OnClick copies the checkbox state back and
 * saves it to local storage. Without a UICheckbox, each of these does nothing.
 */
using UnityEngine;
using Fenrivel.Factory;
using Fenrivel.Setting;

namespace Fenrivel.HUD.NewMainMenuHUD
{
	public class TrickAdvanceButton : MonoBehaviour 
	{
	    void Start ()
		{
			OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();
			UICheckbox uiCheckBox =  GetComponent(typeof(UICheckbox)) as UICheckbox;
			if (uiCheckBox != null)
            {
				uiCheckBox.isChecked = otherSetting.m_advanceTrickMode;
            }
		}

        void OnEnable()
        {
            OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();
            UICheckbox uiCheckBox = GetComponent(typeof(UICheckbox)) as UICheckbox;
            if (uiCheckBox != null)
            {
                uiCheckBox.isChecked = otherSetting.m_advanceTrickMode;
            }
        }


		void OnClick ()
		{
			OtherSetting otherSetting = ApplicationFactory.GetOtherSetting();
			UICheckbox uiCheckBox = GetComponent(typeof(UICheckbox)) as UICheckbox;
			if (uiCheckBox != null)
			{
				otherSetting.m_advanceTrickMode = uiCheckBox.isChecked;
                otherSetting.SaveSettingToLocalStorage();
            }
		}

	}
}
