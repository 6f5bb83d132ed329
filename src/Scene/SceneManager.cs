using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.Scene
{
	/// <summary>
	/// Lives across scene loads and passes messages from one scene to the next: a message stored
	/// for a scene is kept until a scene other than that one loads. Also remembers the scene left
	/// last (null until the first load).
	/// </summary>
	public class SceneManager : MonoBehaviour
	{
		private readonly Dictionary<string, KeyValuePair<string, object>> _messages = new Dictionary<string, KeyValuePair<string, object>>();
		private string _currentScene;

		public string m_previousScene { get; private set; }

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
			_currentScene = Application.loadedLevelName;
		}

		private void OnLevelWasLoaded(int level)
		{
			m_previousScene = _currentScene;
			_currentScene = Application.loadedLevelName;
			foreach (string key in new List<string>(_messages.Keys))
			{
				if (_messages[key].Key != _currentScene)
				{
					_messages.Remove(key);
				}
			}
		}

		public void StoreMessage(string key, string targetScene, object message)
		{
			_messages[key] = new KeyValuePair<string, object>(targetScene, message);
		}

		/// <summary>
		/// The message stored under the key, or null.
		/// </summary>
		public object GetMessage(string key)
		{
			KeyValuePair<string, object> entry;
			return _messages.TryGetValue(key, out entry) ? entry.Value : null;
		}
	}
}
