// Stand-in for VoxelBusters Native Plugins (not the real service): a local game-services player, in-memory achievements and scores, recorded share sheets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public delegate void AuthenticationCompletion(bool _success, string _error);

	public delegate void ReportProgressCompletion(bool _success, string _error);

	public delegate void ReportScoreCompletion(bool _success, string _error);

	public delegate void GameServiceViewClosed(string _error);

	public delegate void SharingCompletion(eShareResult _result);

	/// <summary>
	/// Entry point to the native services: GameServices, Sharing and UI.
	/// </summary>
	public static class NPBinding
	{
		private static readonly GameServices _gameServices = new GameServices();
		private static readonly SharingService _sharing = new SharingService();
		private static readonly UserInterface _ui = new UserInterface();

		public static GameServices GameServices
		{
			get { return _gameServices; }
		}

		public static SharingService Sharing
		{
			get { return _sharing; }
		}

		public static UserInterface UI
		{
			get { return _ui; }
		}
	}

	/// <summary>
	/// The signed-in game-services player. Authenticate signs in the stand-in player.
	/// </summary>
	public class LocalUser
	{
		public const string StandInName = "Stand-in Player";

		public bool IsAuthenticated { get; private set; }

		/// <summary>
		/// Signs in the stand-in player and calls back (true, null) before it returns.
		/// </summary>
		public void Authenticate(AuthenticationCompletion _onCompletion)
		{
			IsAuthenticated = true;
			Debug.Log("[VoxelBusters stand-in] game services: signed in as " + StandInName);
			if (_onCompletion != null)
			{
				_onCompletion(true, null);
			}
		}
	}

	/// <summary>
	/// Achievements and scores are kept in memory; the UIs are not drawn and report closed at once.
	/// Reports need a signed-in LocalUser, else the callback gets (false, error).
	/// </summary>
	public class GameServices
	{
		private const string NotSignedIn = "stand-in: local user is not authenticated";

		private readonly LocalUser _localUser = new LocalUser();
		private readonly Dictionary<string, double> _achievementProgress = new Dictionary<string, double>();
		private readonly Dictionary<string, List<long>> _scores = new Dictionary<string, List<long>>();

		public LocalUser LocalUser
		{
			get { return _localUser; }
		}

		/// <summary>
		/// Progress last reported for each achievement id.
		/// </summary>
		public IDictionary<string, double> AchievementProgress
		{
			get { return _achievementProgress; }
		}

		public void ReportProgressWithGlobalID(string _achievementGID, double _progress, ReportProgressCompletion _onCompletion)
		{
			if (!_localUser.IsAuthenticated)
			{
				Call(_onCompletion, false, NotSignedIn);
				return;
			}
			_achievementProgress[_achievementGID] = _progress;
			Debug.Log("[VoxelBusters stand-in] achievement " + _achievementGID + " progress " + _progress);
			Call(_onCompletion, true, null);
		}

		public void ReportScoreWithGlobalID(string _leaderboardGID, long _score, ReportScoreCompletion _onCompletion)
		{
			if (!_localUser.IsAuthenticated)
			{
				Call(_onCompletion, false, NotSignedIn);
				return;
			}
			List<long> list;
			if (!_scores.TryGetValue(_leaderboardGID, out list))
			{
				list = new List<long>();
				_scores[_leaderboardGID] = list;
			}
			list.Add(_score);
			Debug.Log("[VoxelBusters stand-in] leaderboard " + _leaderboardGID + " score " + _score);
			Call(_onCompletion, true, null);
		}

		public void ShowAchievementsUI(GameServiceViewClosed _onCompletion)
		{
			Debug.Log("[VoxelBusters stand-in] achievements UI (not drawn)");
			if (_onCompletion != null)
			{
				_onCompletion(null);
			}
		}

		public void ShowLeaderboardUIWithGlobalID(string _leaderboardGID, eLeaderboardTimeScope _timeScope, GameServiceViewClosed _onCompletion)
		{
			Debug.Log("[VoxelBusters stand-in] leaderboard UI " + _leaderboardGID + " " + _timeScope + " (not drawn)");
			if (_onCompletion != null)
			{
				_onCompletion(null);
			}
		}

		private static void Call(ReportProgressCompletion callback, bool success, string error)
		{
			if (callback != null)
			{
				callback(success, error);
			}
		}

		private static void Call(ReportScoreCompletion callback, bool success, string error)
		{
			if (callback != null)
			{
				callback(success, error);
			}
		}
	}

	/// <summary>
	/// Share views are not drawn: ShowView records what would be shared and completes with CLOSED before it returns.
	/// </summary>
	public class SharingService
	{
		public IShareView LastSharedView { get; private set; }

		public string LastSharedText { get; private set; }

		public Texture2D LastSharedImage { get; private set; }

		public int ShareCount { get; private set; }

		public void ShowView(IShareView _shareView, SharingCompletion _onCompletion)
		{
			LastSharedView = _shareView;
			SocialShareSheet sheet = _shareView as SocialShareSheet;
			LastSharedText = sheet != null ? sheet.Text : null;
			LastSharedImage = sheet != null ? sheet.Image : null;
			ShareCount++;
			Debug.Log("[VoxelBusters stand-in] share sheet: \"" + LastSharedText + "\"" + (LastSharedImage != null ? " with image" : string.Empty));
			if (_onCompletion != null)
			{
				_onCompletion(eShareResult.CLOSED);
			}
		}
	}

	/// <summary>
	/// Native UI helpers; only the popover anchor is kept.
	/// </summary>
	public class UserInterface
	{
		public Vector2 PopoverPoint { get; private set; }

		public void SetPopoverPoint(Vector2 _position)
		{
			PopoverPoint = _position;
		}
	}

	/// <summary>
	/// Text and an image for the share sheet.
	/// </summary>
	public class SocialShareSheet : IShareView
	{
		public string Text { get; set; }

		public eShareOptions[] ExcludedShareOptions { get; set; }

		public Texture2D Image { get; private set; }

		public bool IsReadyToShowView
		{
			get { return true; }
		}

		public void AttachImage(Texture2D _texture)
		{
			Image = _texture;
		}
	}
}

namespace VoxelBusters.NativePlugins.Sharing
{
	/// <summary>
	/// Imported by src (BragPopup.cs); nothing from it is used.
	/// </summary>
	public static class SharingNamespaceStandIn
	{
	}
}

namespace VoxelBusters.NativePlugins.DemoUtility
{
	/// <summary>
	/// Imported by src (FacebookManager.cs); nothing from it is used.
	/// </summary>
	public static class DemoUtilityNamespaceStandIn
	{
	}
}

namespace VoxelBusters.ExtensionMethods
{
	/// <summary>
	/// Imported by src (FacebookManager.cs); nothing from it is used.
	/// </summary>
	public static class ExtensionMethodsNamespaceStandIn
	{
	}
}

namespace VoxelBusters.Utility.UnityGUI.MENU
{
	/// <summary>
	/// Imported by src (FacebookManager.cs); nothing from it is used.
	/// </summary>
	public static class MenuNamespaceStandIn
	{
	}
}
