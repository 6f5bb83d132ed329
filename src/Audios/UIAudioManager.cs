using Fenrivel.Factory;
using Fenrivel.Setting;
using UnityEngine;

namespace Fenrivel.Audios
{
	/// <summary>
	/// Plays the menu sounds on one AudioSource; the scene object is named "UIAudioManager". The
	/// callers play without asking the audio setting: a sound muted there is not played (the
	/// high-score music follows the music setting, the rest the sound-effect setting).
	/// </summary>
	public class UIAudioManager : MonoBehaviour
	{
		public enum ESoundType
		{
			EST_DISPLAY_NEW_ITEM,
			EST_EAT_PROTIEN_BAR,
			EST_SHUTTER,
			EST_NEW_HIGH_SCORE
		}

		[SerializeField] private AudioSource _audioSource;
		[SerializeField] private AudioClip _buttonClick;
		[SerializeField] private AudioClip _finishUpgrade;
		[SerializeField] private AudioClip _highScoreMusic;
		[SerializeField] private AudioClip _scoreCount;
		[SerializeField] private AudioClip _shortScoreCount;
		/// <summary>
		/// Clips indexed by ESoundType.
		/// </summary>
		[SerializeField] private AudioClip[] _uiSounds;

		private void Awake()
		{
			if (_audioSource == null)
			{
				_audioSource = GetComponent<AudioSource>();
			}
		}

		public void PlayButtonClick()
		{
			Play(_buttonClick);
		}

		public void PlayFinishUpgrade()
		{
			Play(_finishUpgrade);
		}

		public void PlayHighScoreMusic()
		{
			Play(_highScoreMusic, true);
		}

		public void PlayScoreCountSound()
		{
			Play(_scoreCount);
		}

		public void PlayShortScoreCountSound()
		{
			Play(_shortScoreCount);
		}

		public void PlayUISound(ESoundType soundType)
		{
			if (_uiSounds != null && (int)soundType < _uiSounds.Length)
			{
				Play(_uiSounds[(int)soundType]);
			}
		}

		private void Play(AudioClip clip, bool music = false)
		{
			MTBAudioSettingContainer audioSetting = ApplicationFactory.GetAudioSetting();
			if (clip != null && _audioSource != null && !(music ? audioSetting.m_muteMusic : audioSetting.m_muteSoundEffect))
			{
				_audioSource.PlayOneShot(clip);
			}
		}
	}
}
