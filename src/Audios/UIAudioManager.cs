using UnityEngine;

namespace Fenrivel.Audios
{
	/// <summary>
	/// Plays the menu sounds on one AudioSource; the scene object is named "UIAudioManager".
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
			Play(_highScoreMusic);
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

		private void Play(AudioClip clip)
		{
			if (clip != null && _audioSource != null)
			{
				_audioSource.PlayOneShot(clip);
			}
		}
	}
}
