/*
 * Builds the friends panel in code and runs it against the test game server. Friends' scores are
 * posted, one of them a week earlier through the server's clock offset, and the player logs in to
 * Facebook. The panel's rows and racing runners are checked for this week, then again for last
 * week after a tab click. A reflection helper fills the panel's unset serialized references with
 * blank child objects, so the behaviours find their parts as they would in a scene.
 */
using System;
using System.Linq;
using System.Reflection;
using Fenrivel.HUD;
using Fenrivel.HUD.Friend;
using Fenrivel.Online;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The friends panel, built as a scene holds it, on the boards of the stand-in game server.
	/// </summary>
	public partial class OnlineTests
	{
		[Fact]
		public void TheFriendsPanelRanksTheFriendsPlacesThePlayerAndRacesTheRunners()
		{
			SeaGameOnlineManager online = (SeaGameOnlineManager)Start();
			_servers.GameServer.Settings["friends"] = JArray.FromObject(new[] { new[] { "GPfriend", "GPpal", _me } });
			// Moving the server clock back seven days files GPpal's 800 under last week. The later
			// posts count for this week, which ranks GPfriend 900, GPpal 700 and the player 500.
			_servers.GameServer.ClockOffset = TimeSpan.FromDays(-7);
			Post("GPpal", "/updateScore", 800);
			_servers.GameServer.ClockOffset = TimeSpan.Zero;
			Post("GPfriend", "/updateScore", 900);
			Post("GPpal", "/updateScore", 700);
			Post(_me, "/updateScore", 500);
			LogIn();
			Until(() => online.m_facebookManager.m_isInitialize, "Facebook");
			online.m_facebookManager.StartLogin();
			Until(() => online.m_facebookManager.m_isLogin, "the Facebook log-in");

			GameObject go = new GameObject("FriendRoot");
			// The root stays inactive while its fields are filled, so activating it below finds
			// every reference already set.
			go.SetActive(false);
			FriendRootHUD root = Build(go.AddComponent<FriendRootHUD>());
			root.m_popUpManager = MenuTests.Popups();
			FriendLeaderboardHUD board = root.m_friendLeaderboardHUD;
			board.m_topScoreRowHUDs = Enumerable.Range(0, 4).Select(i => Build(new GameObject("Row" + i, typeof(FriendLeaderboardRowHUD)).GetComponent<FriendLeaderboardRowHUD>())).ToArray();
			Transform background = new GameObject("Track").transform;
			background.localScale = new Vector3(1000, 300, 1);
			FriendRacingTrack track = new FriendRacingTrack();
			Set(track, "_backgroundSpriteTransform", background);
			Set(track, "_normalizePoints", new[] { Vector3.zero, Vector3.one });
			Set(root.m_friendRankRacing, "_racingTrack", track);
			go.SetActive(true);
			foreach (FriendLeaderboardRowHUD row in board.m_topScoreRowHUDs)
			{
				row.transform.parent = board.transform;
			}
			// Waits until the player's row has a name, which shows the board data has been
			// applied.
			Until(() => board.m_userRowHUDs.m_name != "", "the rows");

			Assert.Equal(new[] { "GPfriend", "GPpal", _me }, board.m_topScoreRowHUDs.Where(r => r.gameObject.activeSelf).Select(r => r.m_name));
			Assert.Equal(new[] { 1, 2, 3 }, board.m_topScoreRowHUDs.Take(3).Select(r => r.m_rank));
			Assert.Equal(new[] { _me, "3", "500" }, new[] { board.m_userRowHUDs.m_name, board.m_userRowHUDs.m_rank.ToString(), board.m_userRowHUDs.m_score.ToString() });
			FriendRacingRankHUD[] runners = root.m_friendRankRacing.m_parentTransFriendRacingHUD.GetComponentsInChildren<FriendRacingRankHUD>().OrderByDescending(r => r.transform.localPosition.x).ToArray();
			Assert.Equal(new[] { 1, 2, 3 }, runners.Select(r => r.m_rank));

			// OnClick is sent to the last-week tab's button; one step later only GPpal's last-week
			// score is shown and a single runner stays active.
			Get<ButtonCallBack>(board.GetComponentInChildren<FriendLeaderboardTab>(), "_lastWeekTab").SendMessage("OnClick");
			Engine.Step(0.1f);
			Assert.Equal(new[] { "GPpal" }, board.m_topScoreRowHUDs.Where(r => r.gameObject.activeSelf).Select(r => r.m_name));
			Assert.Single(runners, r => r.gameObject.activeSelf);
		}

		/// <summary>
		/// Fills the unset serialized object fields of the behaviour, and of the game's behaviours
		/// it gets, with blank children.
		/// </summary>
		private static T Build<T>(T behaviour) where T : Component
		{
			// Walks the type chain from the concrete type up to, but not including, MonoBehaviour.
			// Only fields declared on each level are taken, so no field is visited twice.
			for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A field is filled only if it is public or marked SerializeField, holds a
					// Component or a GameObject, and is still null; fields already set are left
					// alone.
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)) && f.GetValue(behaviour) == null)
					{
						GameObject child = new GameObject(f.Name);
						child.transform.parent = behaviour.transform;
						// A GameObject field gets the child itself. A component field reuses a
						// component of that type already on the child, such as its Transform, or
						// else adds one.
						Component part = f.FieldType == typeof(GameObject) ? null : child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType);
						// Components from the game's own namespace are built in turn, so nested
						// HUD parts get their children too; other components are stored as they
						// are.
						f.SetValue(behaviour, part == null ? (object)child : (f.FieldType.Namespace ?? "").StartsWith("Fenrivel") ? Build(part) : part);
					}
				}
			}
			return behaviour;
		}
	}
}
