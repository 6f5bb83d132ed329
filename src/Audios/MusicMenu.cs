/*
 * Keeps one menu-music player alive across scene loads. The first instance stores itself in the
 * static field, applies and follows the music volume and mute settings, and persists via
 * DontDestroyOnLoad. Later copies destroy themselves. After each load the music stops in the game
 * scene, stays unchanged on the score summary, and otherwise starts if silent.
 */
using UnityEngine;

using Fenrivel.Setting;
using Fenrivel.Factory;
using Fenrivel.Scene;

namespace Fenrivel.Audios {
	public class MusicMenu : MonoBehaviour {
		private static MusicMenu _musicMenu;
		private AudioSource _audioSource;
		private MTBAudioSettingContainer _audioSetting;

		private void Awake() {
			if (_musicMenu != null) {
				Destroy(this.gameObject);
				// Destroy is deferred to the end of the frame, so the duplicate is disabled to
				// keep it from running until then.
				base.enabled = false;
				return;
			}

			_musicMenu = this;
			this._audioSetting = ApplicationFactory.GetAudioSetting();

			_audioSource = GetComponent<AudioSource>();
			_audioSource.volume = this._audioSetting.m_musicVolume;
			_audioSource.mute = this._audioSetting.m_muteMusic;

			_audioSetting.me_onMusicVolumeChange += this.OnMusicVolumeChange;
			_audioSetting.me_onMuteMusicChange += this.OnMusicMute;

			// The first scene raises no level-loaded callback, so it is handled here.
			UpdateAudioSource();
			DontDestroyOnLoad(this.gameObject);
		}

		private void OnMusicMute(bool mute) {
			_audioSource.mute = mute;
		}

		private void OnMusicVolumeChange(float musicVolume) {
			_audioSource.volume = musicVolume;
		}

		private void UpdateAudioSource() {
			if (_audioSource) {
				if (Application.loadedLevelName == SceneCollection.GameScene) {
					_audioSource.Stop();
				} else if (Application.loadedLevelName != SceneCollection.NewScoreSummary) {
					// The isPlaying check keeps a return to a menu scene from restarting the
					// track.
					if (!_audioSource.isPlaying)
						_audioSource.Play();
				}
			}
		}

		private void OnLevelWasLoaded(int index) {
			UpdateAudioSource();
		}

		private void OnApplicationQuit() {
			if (this._audioSetting != null) {
				this._audioSetting.me_onMusicVolumeChange -= this.OnMusicVolumeChange;
				this._audioSetting.me_onMuteMusicChange -= this.OnMusicMute;
			}
		}
	}
}
