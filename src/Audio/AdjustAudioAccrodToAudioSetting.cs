/*
 * Keeps one AudioSource's mute and volume in step with the shared audio settings from
 * ApplicationFactory. Start picks the music or sound-effect channel by m_audioType, copies that
 * channel's current values and subscribes to its two change events. OnDestroy removes the same
 * pair of handlers. Any other audio type gets no values and no subscriptions.
 */
using UnityEngine;

using Fenrivel.Setting;
using Fenrivel.Factory;

namespace Fenrivel.Audio {
	public class AdjustAudioAccrodToAudioSetting : MonoBehaviour {
		public AudioSource m_audioSource;
		public EAudioType m_audioType;

		private MTBAudioSettingContainer _audioSetting;

		private void Start() {
			// Falls back to an AudioSource on the same GameObject; without one the component
			// removes itself before _audioSetting is assigned.
			if (m_audioSource == null) {
				m_audioSource = GetComponent<AudioSource>();
				if (m_audioSource == null) {
					Debug.LogWarning(gameObject.name + " don't have audio source.");
					Destroy(this);
					return;
				}
			}

			this._audioSetting = ApplicationFactory.GetAudioSetting();

			if (m_audioType == EAudioType.MUSIC) {
				m_audioSource.mute = _audioSetting.m_muteMusic;
				m_audioSource.volume = _audioSetting.m_musicVolume;

				// These subscriptions let the settings object reach this component until OnDestroy
				// removes them.
				_audioSetting.me_onMuteMusicChange += this.OnMusicMute;
				_audioSetting.me_onMusicVolumeChange += this.OnMusicVolumeChange;
			} else if (m_audioType == EAudioType.SOUND_EFFECT) {
				m_audioSource.mute = _audioSetting.m_muteSoundEffect;
				m_audioSource.volume = _audioSetting.m_soundEffectVolume;

				_audioSetting.me_onSoundEffectVolumeChange += this.OnSoundEffectVolumeChange;
				_audioSetting.me_onMuteSoundEffectChange += this.OnSoundEffectMute;
			}
		}

		private void OnSoundEffectVolumeChange(float volume) {
			m_audioSource.volume = volume;
		}

		private void OnMusicVolumeChange(float volume) {
			m_audioSource.volume = volume;
		}

		private void OnSoundEffectMute(bool mute) {
			m_audioSource.mute = mute;
		}

		private void OnMusicMute(bool mute) {
			m_audioSource.mute = mute;
		}

		private void OnDestroy() {
			// Null when Start returned early or never ran, so no handlers were added and none need
			// removing.
			if (this._audioSetting == null) {
				return;
			}

			// Removes the pair Start added for this type; changing m_audioType after Start would
			// leave the other channel's handlers attached.
			if (m_audioType == EAudioType.MUSIC) {
				this._audioSetting.me_onMuteMusicChange -= this.OnMusicMute;
				this._audioSetting.me_onMusicVolumeChange -= this.OnMusicVolumeChange;
			} else if (m_audioType == EAudioType.SOUND_EFFECT) {
				this._audioSetting.me_onSoundEffectVolumeChange -= this.OnSoundEffectVolumeChange;
				this._audioSetting.me_onMuteSoundEffectChange -= this.OnSoundEffectMute;
			}
		}
	}
}
