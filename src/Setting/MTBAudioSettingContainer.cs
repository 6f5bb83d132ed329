/*
 * Holds master, music and sound-effect volumes plus two mute flags, raises events when they
 * change, and stores them in a JSON file. Music and effect volumes are each a base value scaled by
 * the master, so changing the master raises the master, music and effect events with the new
 * effective values. Deserialize fills the backing fields without raising events. CopySetting goes
 * through the setters, so subscribers hear of each differing value.
 */
using System;
using System.IO;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Fenrivel.Setting
{
	public class MTBAudioSettingContainer : ISetting<MTBAudioSettingContainer>
	{
		/// <summary>
		/// All volumes start at 1 and both mutes at false, which is what a missing file or key
		/// leaves in place.
		/// </summary>
		private MTBAudioSettingContainer(string filePath)
		{
			_masterVolume 			= 1.0f;
			_baseSoundEffectVolume 	= 1.0f;			
			_baseMusicVolume 		= 1.0f;
			
			_muteMusic 				= false;
			_muteSoundEffect 		= false;
			
			m_filePath = filePath;
		}
		
		public bool m_muteSoundEffect
		{
			get
			{
				return _muteSoundEffect;
			}
			set
			{
				// The event fires only on an actual change and before the field is stored, so a
				// handler reading m_muteSoundEffect still sees the old value.
				if (value != _muteSoundEffect)
				{
					if(me_onMuteSoundEffectChange != null)
					{
						me_onMuteSoundEffectChange(value);
					}
				}
				
				_muteSoundEffect = value;
			}
		}
		
		public bool m_muteMusic
		{
			get
			{
				return _muteMusic;
			}
			set
			{
				// Same order as the effect mute: the event is raised before _muteMusic takes the
				// new value.
				if (value != _muteMusic)
				{
					if(me_onMuteMusicChange != null)
					{
						me_onMuteMusicChange(value);
					}
				}
				
				_muteMusic = value;
			}
		}
		
		public float m_masterVolume
		{
			get
			{
				return _masterVolume;
			}
			set
			{
				// Input is clamped to 0..1, and an unchanged result raises nothing: setting 1.5
				// when the master is already 1 fires no event.
				float newVolume = Mathf.Clamp01(value);
				if(newVolume != _masterVolume)
				{
					_masterVolume = newVolume;
				
					if(me_onMasterVolumeChange != null)
					{
						me_onMasterVolumeChange(_masterVolume);
					}
					
					// Music and effect handlers get the effective volumes: a base music of 0.5
					// with a new master of 0.8 sends 0.4.
					if(me_onMusicVolumeChange != null)
					{
						me_onMusicVolumeChange(m_musicVolume);
					}
					
					if(me_onSoundEffectVolumeChange != null)
					{
						me_onSoundEffectVolumeChange(m_soundEffectVolume);
					}
				}
			}
		}
		
		public float m_baseSoundEffectVolume
		{
			get
			{
				return _baseSoundEffectVolume;
			}
			set
			{
				float newVolume = Mathf.Clamp01(value);
				
				if(newVolume != _baseSoundEffectVolume)
				{
					// The event receives the master-scaled effect volume, as the music and
					// master paths pass.
					_baseSoundEffectVolume = Mathf.Clamp01(newVolume);
					if(me_onSoundEffectVolumeChange != null)
					{
						me_onSoundEffectVolumeChange(m_soundEffectVolume);
					}
				}
			}
		}
		
		public float m_baseMusicVolume
		{
			get
			{
				return _baseMusicVolume;
			}
			set
			{
                float newVolume = Mathf.Clamp01(value);
				if(newVolume != _baseMusicVolume)
                {
                    // The field is stored before the event, so m_musicVolume already uses the new
                    // base value.
                    _baseMusicVolume = newVolume;
					if(me_onMusicVolumeChange != null)
					{
						me_onMusicVolumeChange(m_musicVolume);
					}
				}
			}
		}
		
		/// <summary>
		/// Not stored or saved; it is computed as base music times master.
		/// </summary>
		public float m_musicVolume
		{
			get
			{
				return _baseMusicVolume * _masterVolume;
			}
		}
		
		public float m_soundEffectVolume
		{
			get
			{
				return _baseSoundEffectVolume * _masterVolume;
			}
		}
		
		public event Action<float> me_onMasterVolumeChange;
		public event Action<float> me_onMusicVolumeChange;
		public event Action<float> me_onSoundEffectVolumeChange;
		public event Action<bool> me_onMuteMusicChange;
		public event Action<bool> me_onMuteSoundEffectChange;
		
        public string m_filePath { private set; get; }

        public void CopySetting(MTBAudioSettingContainer audioSetting)
        {			
			m_filePath 				= audioSetting.m_filePath;			
			// Order matters for listeners: the master is set first, so its events use this
			// instance's old base values before the base setters raise their own events.
			m_masterVolume 			= audioSetting.m_masterVolume;			
			m_baseMusicVolume 		= audioSetting.m_baseMusicVolume;			
			m_baseSoundEffectVolume = audioSetting.m_baseSoundEffectVolume;
			
			m_muteMusic 			= audioSetting.m_muteMusic;			
			m_muteSoundEffect 		= audioSetting.m_muteSoundEffect;
        }

        public MTBAudioSettingContainer Clone()
        {
            MTBAudioSettingContainer newInstance = new MTBAudioSettingContainer(this.m_filePath);
            newInstance.CopySetting(this);

            return newInstance;
        }

        private void SaveSettingToLocalStorage(string path)
        {
            Serialize(path, this);
        }
       
        public void SaveSettingToLocalStorage()
        {
			Debug.Log("Save audio setting to " + m_filePath);
            SaveSettingToLocalStorage(m_filePath);
        }

		public static void Serialize(string path, MTBAudioSettingContainer audioSettings)
		{
			Dictionary<string, object> audioSetting = new Dictionary<string, object> ();
			// The backing fields are written as raw values under these keys, which Deserialize
			// reads back.
			audioSetting.Add ("MasterVolume", audioSettings._masterVolume);
			audioSetting.Add("BaseSoundEffect", audioSettings._baseSoundEffectVolume);
			audioSetting.Add ("BaseMusicEffect", audioSettings._baseMusicVolume);
			audioSetting.Add ("MuteMusic", audioSettings._muteMusic);
			audioSetting.Add ("MuteSoundEffect", audioSettings._muteSoundEffect);
			
			using(FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
			using (StreamWriter sw = new StreamWriter(fs))
			{
				sw.WriteLine(JsonWriter.Serialize(audioSetting));
			}
		}
		
		public static MTBAudioSettingContainer Deserialize(string path)
		{
			MTBAudioSettingContainer audioSettings = new MTBAudioSettingContainer(path);
			
			if (File.Exists(path))
			{
				Dictionary<string, object> jsonObj ;
				using(FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				using (StreamReader reader = new StreamReader(fs))
				{
					jsonObj = JsonReader.Deserialize(reader.ReadToEnd()) as Dictionary<string, object>;
				}          
				
				// Each key is read with Convert, so any numeric or boolean JSON type is accepted.
				// Values go straight to the fields, so no events fire while loading.
				if (jsonObj.ContainsKey("MasterVolume"))
				{
					audioSettings._masterVolume = Convert.ToSingle(jsonObj["MasterVolume"]);
				}
				
				if(jsonObj.ContainsKey("BaseSoundEffect"))
				{
					audioSettings._baseSoundEffectVolume = Convert.ToSingle(jsonObj["BaseSoundEffect"]);
				}
				
				if(jsonObj.ContainsKey("BaseMusicEffect"))
				{
					audioSettings._baseMusicVolume = Convert.ToSingle(jsonObj["BaseMusicEffect"]);
				}
				
				if(jsonObj.ContainsKey("MuteMusic"))
				{
					audioSettings._muteMusic = Convert.ToBoolean(jsonObj["MuteMusic"]);
				}
				
				if(jsonObj.ContainsKey("MuteSoundEffect"))
				{
					audioSettings._muteSoundEffect = Convert.ToBoolean(jsonObj["MuteSoundEffect"]);
				}
			}
			return audioSettings;
		}

        private bool _muteSoundEffect;

        private bool _muteMusic;

        private float _masterVolume;

        private float _baseSoundEffectVolume;

        private float _baseMusicVolume;
    }
}
