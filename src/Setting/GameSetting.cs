/*
 * Groups the audio, graphics, other, input and review settings, which live as separate files in
 * one folder. The public constructor loads each one from the folder. The copy methods clone or
 * overwrite the settings, and SaveToLocalStorage writes each back to the path it was loaded from.
 */
using System.IO;
using UnityEngine;

namespace Fenrivel.Setting
{	
	public class GameSetting
	{
		public GameSetting(string settingFloderPath)
		{
			m_settingFloderPath = settingFloderPath;

            // Each path is the folder, a forward slash and a file name from
            // SettingDefaultSavePathInfo, so a folder of Save gives Save/ followed by that name.
            m_audioSetting = MTBAudioSettingContainer.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_audioSettingFileName);
			m_graphicsSetting = GraphicsSetting.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_graphicSettingFileName);
            m_otherSetting = OtherSetting.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_otherSettingFileName);
            m_inputSetting = InputSetting.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_inputSettingFileName);
            m_gameReviewSetting = GameReviewSetting.Deserialize(m_settingFloderPath + Path.AltDirectorySeparatorChar + SettingDefaultSavePathInfo.m_gameReviewSettingFileName);            
		}

        /// <summary>
        /// Used only by Clone, which leaves every setting null so that CopySetting creates each one
        /// as a clone.
        /// </summary>
        private GameSetting()
		{
		}

        public MTBAudioSettingContainer m_audioSetting
        {
            private set;
            get;
        }

		public GraphicsSetting m_graphicsSetting
		{
			private set;
			get;
		}
		
        public OtherSetting m_otherSetting
		{
			private set;
			get;
		}
		
		public InputSetting m_inputSetting
		{
			private set;
			get;
		}
		
		public GameReviewSetting m_gameReviewSetting
		{
			private set;
			get;
		}
		
		public string m_settingFloderPath{private set;get;}

        public string m_audioFilePath
        {
            get { return m_audioSetting.m_filePath; }
        }

		public string m_graphicsFilePath
		{
			get {return m_graphicsSetting.m_filePath;}
		}

        public string m_otherSettingFilePath
		{
            get { return m_otherSetting.m_filePath; }
		}

        public string m_gameReviewSettingFilePath
		{
			get {return m_gameReviewSetting.m_filePath;}
		}

		public void CopySetting(GameSetting setting)
		{
			m_settingFloderPath = setting.m_settingFloderPath;

            // A null target gets a fresh clone. An existing one is overwritten in place, so
            // references held elsewhere (such as handlers on the audio events) stay attached and
            // receive change events for any values that differ.
            if (m_audioSetting == null)
            {
                m_audioSetting = setting.m_audioSetting.Clone();
            }
            else
            {
                m_audioSetting.CopySetting(setting.m_audioSetting);
            }
			
			if(m_graphicsSetting == null)
			{
				m_graphicsSetting = setting.m_graphicsSetting.Clone();
			}
			else
			{
				m_graphicsSetting.CopySetting(setting.m_graphicsSetting);
			}
			
			if(m_otherSetting == null)
			{
				m_otherSetting = setting.m_otherSetting.Clone();
			}
			else
			{
				m_otherSetting.CopySetting(setting.m_otherSetting);
			}
				
			if(m_inputSetting == null)
			{
				m_inputSetting = setting.m_inputSetting.Clone();
			}
			else
			{
				m_inputSetting.CopySetting(setting.m_inputSetting);
			}
		}
		
		/// <summary>
		/// Returns an independent copy that shares no setting object with the source.
		/// </summary>
		public GameSetting Clone()
		{
			GameSetting newInstance = new GameSetting();
			newInstance.CopySetting(this);
			
			return newInstance;
		}

		public void SaveToLocalStorage()
		{
			Debug.Log("Save Game Setting to folder : " + m_settingFloderPath);

            // Each setting writes its own file; nothing is written for the folder itself.
            m_audioSetting.SaveSettingToLocalStorage();
			m_graphicsSetting.SaveSettingToLocalStorage();
			m_otherSetting.SaveSettingToLocalStorage();
			m_inputSetting.SaveSettingToLocalStorage();
		}
	}
}
