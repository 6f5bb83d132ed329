/*
 * Tests the game's online services end to end against HTTP servers running on a copied data
 * folder. Start rebuilds ApplicationFactory's services on a reset engine and registers a GoPlay
 * account, and LogIn then logs that account in. Each test drives log-in screens, score boards,
 * profile saves, assets, redeem codes and purchases, stepping the engine through Until. Server,
 * Session, Post and PostJson call the game server over plain HTTP as another device would, to seed
 * scores and profiles or to take over the player's session. Get, Set, Make and MakeLoginPanel fill
 * private and serialized fields by reflection so behaviours run without a scene.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Fenrivel.AssetOnServer;
using Fenrivel.AWS;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.GoPlay;
using Fenrivel.HUD;
using Fenrivel.HUD.Facebook;
using Fenrivel.HUD.Online;
using Fenrivel.HUD.RedeemCode;
using Fenrivel.Online;
using GoPlaySDK;
using Newtonsoft.Json.Linq;
using ServerStandIns;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The online jobs against the stand-in servers on 127.0.0.1, through the services that
	/// ApplicationFactory builds (afresh for each test). The GoPlay account "rider" ("secret") is
	/// registered before each start; its game-server id is _me.
	/// </summary>
	[Collection("Engine")]
	public partial class OnlineTests : IDisposable
	{
		/// <summary>
		/// One client is shared by every test. Server and PostJson block on its results.
		/// </summary>
		private static readonly HttpClient Http = new HttpClient();

		/// <summary>
		/// Each test instance gets a random folder under the temp path for its persistent data,
		/// data path and the servers' copied files.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "fenrivel-online-" + Path.GetRandomFileName());
		/// <summary>
		/// Start sets this. LogIn treats null as "Start has not run yet", and Dispose stops the
		/// servers only when it is set.
		/// </summary>
		private StandInServers _servers;
		/// <summary>
		/// Set by the register handler in Start to "GP" followed by the GoPlay profile id.
		/// </summary>
		private string _me;

		public void Dispose()
		{
			if (_servers != null)
			{
				_servers.Dispose();
			}
			// Start installs this handler. Clearing it keeps it from answering Android calls in
			// later tests of the Engine collection.
			Engine.AndroidJavaHandler = null;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheServerStatusFileSetsTheGameServerAndTheLogInButtons(bool statusOnS3)
		{
			// When statusOnS3 is false, the status file is deleted from the copied data before the
			// servers start.
			GameOnlineManager online = Start(data => { if (!statusOnS3) File.Delete(Path.Combine(data, "s3", "ap-southeast-1", "fenrivel-game", "serverStatus.json")); });
			LoginPanel panel = MakeLoginPanel(MenuTests.Popups());
			AWSElasticReponse week = null;
			// The request is queued before any engine time runs. With no status file, no answer
			// arrives within the half second below, so week stays null.
			ApplicationFactory.GetAWSElasticBeanStalk().API("/getCurrentWeekTimestamp", res => week = res);
			Engine.Run(0.5f, 0.1f);
			if (statusOnS3)
			{
				Until(() => week != null, "the game server");
			}
			Assert.Equal(statusOnS3, week != null);
			Assert.Equal(statusOnS3, online.IsServerOnline());
			Assert.Equal(statusOnS3, Get<ButtonCallBack[]>(panel, "_fbLoginButtons")[0].GetComponent<UIButton>().isEnabled);
			// The country code is US in both cases, so it does not depend on the status file.
			Assert.Equal("US", online.m_countryCode);
		}

		[Fact]
		public void FacebookLogInRegistersTheSessionAndLogOutEndsIt()
		{
			// The cast is needed because the tests read the manager's Facebook and GoPlay parts.
			SeaGameOnlineManager online = (SeaGameOnlineManager)Start();
			PopupManager popups = MenuTests.Popups(Make<GameLoginMessagePopup>(), Make<GameLoginSuccessPopup>(), Make<GameLoginWarningPopup>());
			// The object is kept in no variable. The popup checks below depend on what it sets up
			// when constructed.
			new GameLogInPopupManager(ApplicationFactory.GetOtherSetting(), popups, online, ApplicationFactory.GetAWSElasticBeanStalk());
			LoginPanel panel = MakeLoginPanel(popups);
			Until(() => online.m_facebookManager.m_isInitialize, "Facebook");

			// Pressing the first Facebook button shows the message popup at once. The success
			// popup follows once the log-in completes.
			Get<ButtonCallBack[]>(panel, "_fbLoginButtons")[0].SendMessage("OnClick");
			Assert.True(popups.IsShow(typeof(GameLoginMessagePopup)));
			Until(() => online.m_logInCompleted, "the log-in");
			Assert.True(popups.IsShow(typeof(GameLoginSuccessPopup)));
			Assert.Equal(online.m_facebookManager.m_UserID, online.m_secondGameUserID);
			Engine.Step(0.1f);
			Assert.True(Get<EnterGameButton>(panel, "_enterGameButton").gameObject.activeSelf);

			// The id is saved before LogOut so another device can register it afterwards.
			string id = online.m_gameUserID;
			online.LogOut(false);
			Assert.False(online.m_logInCompleted || online.m_facebookManager.m_isLogin);
			Until(() => _servers.GameServer.Commands.Contains("/unregisterLogin"), "the log-out");
			// After /unregisterLogin, the server accepts a new token for the same id without
			// answering AlreadyLogin.
			Assert.DoesNotContain("AlreadyLogin", Server("/registerLogin", "user_id=" + id + "&access_token=other"));
		}

		[Fact]
		public void GoPlayLogInThroughItsPopupReportsAFailureAndALogInElsewhere()
		{
			SeaGameOnlineManager online = (SeaGameOnlineManager)Start();
			GTokenLoginPopup gToken = Make<GTokenLoginPopup>();
			GameLoginWarningPopup warning = Make<GameLoginWarningPopup>();
			PopupManager popups = MenuTests.Popups(gToken, Make<GameLoginMessagePopup>(), Make<GameLoginSuccessPopup>(), warning);
			new GameLogInPopupManager(ApplicationFactory.GetOtherSetting(), popups, online, ApplicationFactory.GetAWSElasticBeanStalk());
			LoginPanel panel = MakeLoginPanel(popups);
			// Opens the GoPlay popup from the login panel, types "rider" and the given password,
			// then confirms.
			Action<string> logIn = password =>
			{
				Get<ButtonCallBack[]>(panel, "_gpLoginButtons")[0].SendMessage("OnClick");
				Get<UIInput>(gToken, "_userNameInput").text = "rider";
				Get<UIInput>(gToken, "_passwordInput").text = password;
				Get<ButtonCallBack>(gToken, "_okButtonCallback").SendMessage("OnClick");
			};

			logIn("wrong");
			Until(() => warning.m_show, "the failure");
			Assert.StartsWith("Login Failed", warning.m_warningLabel.text);
			Assert.False(online.m_goPlayManager.IsLogIn());
			// The warning is dismissed with a release press so the second attempt must show it
			// again.
			warning.m_okButtonCallback.SendMessage("OnPress", false);

			// Another device first opens a session for _me. The successful log-in then still ends
			// with the warning that the account is in use at another place.
			Session(_me);
			logIn("secret");
			Until(() => online.m_logInCompleted, "the log-in");
			Assert.Equal(_me, online.m_gameUserID);
			Assert.True(warning.m_show);
			Assert.Contains("other place", warning.m_warningLabel.text);
		}

		[Fact]
		public void ABestScoreIsPublishedAndTheBoardsRankThePlayerAmongTheOthers()
		{
			Start();
			// Makes GPfriend a friend of _me on the game server. The friend boards can then list
			// GPfriend, while GPstranger appears only on the global ones.
			_servers.GameServer.Settings["friends"] = JArray.FromObject(new[] { new[] { "GPfriend", _me } });
			// With the server clock a week back, the 600 score goes into the previous week. The
			// 900 posted after the clock is reset is this week's score; GetPreviousScores and
			// GetCurrentScores split them that way.
			_servers.GameServer.ClockOffset = TimeSpan.FromDays(-7);
			Post("GPfriend", "/updateScore", 600);
			_servers.GameServer.ClockOffset = TimeSpan.Zero;
			Post("GPfriend", "/updateScore", 900);
			Post("GPfriend", "/updateGlobalScore", 300);
			Post("GPstranger", "/updateScore", 950);
			Post("GPstranger", "/updateGlobalScore", 700);
			LogIn();
			OnlineLeaderboardManager boards = ApplicationFactory.GetOnlineLeaderboardManager();
			Until(boards.IsScoreReady, "the weekly boards");
			Assert.Equal(new[] { "GPfriend" }, boards.GetCurrentScores().Select(s => s.m_userID));
			Assert.Equal(600, boards.GetPreviousScores().Single().m_score);
			boards.ChangeToLeaderboardType(ELeaderboardType.GB_MONTHLY);
			Until(boards.IsScoreReady, "the monthly boards");

			// A score of 500 sits between GPstranger's 700 and GPfriend's 300 on the monthly
			// global board. On the weekly friend board it sits below GPfriend's 900, which gives
			// rank 2.
			boards.UpdateScore(500);
			boards.Refresh();
			Until(boards.IsScoreReady, "the monthly boards again");
			Assert.Equal(new[] { "GPstranger", _me, "GPfriend" }, boards.GetCurrentScores().Select(s => s.m_userID));
			boards.ChangeToLeaderboardType(ELeaderboardType.FB_WEEKLY);
			Until(boards.IsScoreReady, "the weekly boards again");
			Assert.Equal(new[] { "GPfriend", _me }, boards.GetCurrentScores().Select(s => s.m_userID));
			Assert.Equal(2, boards.GetCurrentUserScore(ELeaderboardTimestamp.THIS_WEEK).Value.m_rank);

			// After 400, which is lower than 500, the boards are ready with no engine step at all,
			// and the monthly board still lists the player exactly once.
			boards.UpdateScore(400);
			boards.Refresh();
			Assert.True(boards.IsScoreReady());
			boards.ChangeToLeaderboardType(ELeaderboardType.GB_MONTHLY);
			Assert.True(boards.IsScoreReady());
			Assert.Single(boards.GetCurrentScores(), s => s.m_userID == _me);
		}

		[Fact]
		public void TheResetCountdownRunsToTheEndOfTheServersWeek()
		{
			Start();
			ResetScoreCountDown countDown = new ResetScoreCountDown(ApplicationFactory.GetAWSElasticBeanStalk(), ApplicationFactory.GetOnlineLeaderboardManager());
			Until(() => countDown.m_isReady, "the week");
			DateTime now = DateTime.UtcNow;
			// (DayOfWeek + 6) % 7 counts the days since Monday. On a Wednesday (3) that is 2, so
			// the next Monday is 5 days ahead; on a Monday it is 0, so the next one is 7 days
			// ahead. The countdown must land within a minute of that midnight.
			DateTime nextMonday = now.Date.AddDays(7 - ((int)now.DayOfWeek + 6) % 7);
			Assert.InRange((countDown.m_timeTillReset - (nextMonday - now)).TotalSeconds, -60, 60);
		}

		[Fact]
		public void AServerRefusingTheSessionLogsThePlayerOut()
		{
			SeaGameOnlineManager online = LogIn();
			OnlineLeaderboardManager boards = ApplicationFactory.GetOnlineLeaderboardManager();
			Until(boards.IsScoreReady, "the boards");
			// Another device takes over the session. The next score upload carries the game's old
			// token, and the game is expected to log out of both its session and GoPlay.
			Session(_me);
			boards.UpdateScore(100);
			Until(() => !online.m_logInCompleted, "the log-out");
			Assert.False(online.m_goPlayManager.IsLogIn());
		}

		[Fact]
		public void LogInTakesTheFurtherProfileSavesGoToTheServerAndAFriendsProfileLoads()
		{
			Start();
			// Both profiles are saved on the server before log-in. The other-device session for
			// _me is then closed so the game's log-in is not refused as already logged in.
			PostJson("GPfriend", "/savePlayerProfile", "{\"Level\":7}");
			PostJson(_me, "/savePlayerProfile", "{\"Level\":5,\"XP\":10,\"Coin\":77}");
			Server("/unregisterLogin", Session(_me));
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			LogIn();
			Assert.Equal(5, profile.m_currentLevel);

			// Counts the saves so far, so the wait below sees the one caused by SaveProfile.
			int saves = _servers.GameServer.Commands.Count(c => c == "/savePlayerProfile");
			profile.AddCoins(23, 0);
			profile.SaveProfile();
			Until(() => _servers.GameServer.Commands.Count(c => c == "/savePlayerProfile") > saves, "the save");
			// The server's 77 coins plus the 23 added give 100, read back as another player would
			// read them.
			Assert.Equal(100, (int)JObject.Parse(Server("/getPlayerProfile", Session("GPfriend") + "&profile_id=" + _me))["Coin"]);

			ProfileManager profiles = ApplicationFactory.GetProfileManager();
			// Another player's profile loads asynchronously, so its level is read only after the
			// gameplay part is ready.
			PlayerProfile friend = profiles.GetOrLoadProfile("GPfriend", EProfileAWSDataFlag.ALL, 0);
			Until(() => profiles.IsProfileDataReady("GPfriend", EProfileAWSDataFlag.GAMEPLAY_INFO), "the friend's profile");
			Assert.Equal(7, friend.m_currentLevel);
		}

		[Fact]
		public void ALocalProfileFurtherAlongReplacesTheServersCopy()
		{
			Start();
			// The server copy is level 1 with 0 XP and 5 coins. The local profile gets 1 XP and 40
			// more coins, and its coin total is expected both locally and on the server after
			// log-in.
			PostJson(_me, "/savePlayerProfile", "{\"Level\":1,\"XP\":0,\"Coin\":5}");
			Server("/unregisterLogin", Session(_me));
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			bool leveledUp;
			profile.AddXP(1, out leveledUp);
			profile.AddCoins(40, 0);
			uint coins = profile.m_nutCoin;
			LogIn();
			Assert.Equal(coins, profile.m_nutCoin);
			JObject kept = JObject.Parse(Server("/getPlayerProfile", Session("GPfriend") + "&profile_id=" + _me));
			Assert.Equal(coins, (uint)kept["Coin"]);
		}

		[Fact]
		public void AnAssetIsDownloadedOnceAndThenServedFromTheLocalCopy()
		{
			Start();
			// The first path is the asset's source in the copied server data; the second is the
			// game's cache under the persistent path.
			string onS3 = Path.Combine(_folder, "standin", "s3", "ap-southeast-1", "fenrivel-game", "assets", "news.txt");
			string local = Path.Combine(Engine.PersistentDataPath, "AssetLocalStorage", "assets", "news.txt");
			string content = File.ReadAllText(onS3);
			// Builds a new AssetOnServerManager on every read so no in-memory copy carries over,
			// then polls GetAsset until text comes back.
			Func<string> read = () =>
			{
				AssetOnServerManager assets = new AssetOnServerManager(ApplicationFactory.GetAssetOnServerConfig(), ApplicationFactory.GetAWSS3(), ApplicationFactory.GetMonoCallback());
				string text = null;
				Until(() => (text = assets.GetAsset("news.txt") as string) != null, "the asset");
				return text;
			};

			Assert.Equal(content, read());
			Until(() => File.Exists(local) && new FileInfo(local).Length == content.Length, "the local copy");
			// Shortening the cached file changes its length. The next read still returns the full
			// text, and the file is written back to full length.
			File.WriteAllText(local, "cut short");
			Assert.Equal(content, read());
			Until(() => new FileInfo(local).Length == content.Length, "the mended local copy");
			// With the source deleted, the third read can only be served from the rewritten cache.
			File.Delete(onS3);
			Assert.Equal(content, read());
		}

		[Fact]
		public void GameServerCommandsWaitForItsAddressAndARefusedSessionIsReported()
		{
			Start();
			// A separate server object built from the game's AWS config with no resolved address
			// set yet.
			AWSElasticBeanStalk server = new AWSElasticBeanStalk(ApplicationFactory.GetGameConfig().m_awsConfig, new GameObject("AWS").AddComponent<AWSMonoBehaviour>());
			string refused = null;
			server.me_onAuthorizeError += (command, error) => refused = command + " " + error;
			Dictionary<string, string> session = new Dictionary<string, string> { { "user_id", "GP9" }, { "access_token", "token" } };
			List<AWSElasticReponse> answers = new List<AWSElasticReponse>();
			server.API("/registerLogin", session, answers.Add);
			Engine.Run(0.5f, 0.1f);
			// After half a second of engine time, the command has still not reached the server.
			Assert.DoesNotContain("/registerLogin", _servers.GameServer.Commands);

			// Setting the address releases the queued /registerLogin. Each later call is waited on
			// through the growing answers count, so they run one after another.
			server.SetResolvedURL(_servers.GameServerUrl);
			Until(() => answers.Count == 1, "the session");
			server.API("/savePlayerProfile", session, new Dictionary<string, object> { { "Level", 3 } }, answers.Add);
			Until(() => answers.Count == 2, "the save");
			server.API("/login", session, answers.Add);
			Until(() => answers.Count == 3, "the profile");
			Assert.Contains("\"Level\":3", answers[2].m_text);

			// The server never registered this token. /updateScore then fails with FB_TOKEN_ERROR,
			// both in the answer and through me_onAuthorizeError.
			session["access_token"] = "stale";
			server.API("/updateScore", session, answers.Add);
			Until(() => answers.Count == 4, "the refusal");
			Assert.Equal("FB_TOKEN_ERROR", answers[3].m_errCode);
			Assert.False(string.IsNullOrEmpty(answers[3].m_error) || string.IsNullOrEmpty(answers[3].m_errMsg));
			Assert.Equal("/updateScore FB_TOKEN_ERROR", refused);
		}

		[Fact]
		public void ARedeemCodeGivesItsDiamondsOnceSavedAndAnUnknownCodeIsInvalid()
		{
			LogIn();
			RedeemItemPopUp reward = Make<RedeemItemPopUp>();
			RedeemCodeNotice notice = new RedeemCodeNotice(MenuTests.Popups(reward), null);
			List<string> answers = new List<string>();
			notice.m_OnRedeemCodeResponse += answers.Add;
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			uint diamonds = profile.m_wrenchCoin;
			// The same code twice and then an unknown one. The expected answers are Success, Used
			// and Invalid, and only the first adds its 50 diamonds.
			foreach (string code in new[] { "WELCOME50", "WELCOME50", "NOSUCHCODE" })
			{
				int count = answers.Count;
				notice.RequestRedeemCode(code, false);
				Until(() => answers.Count > count, "the answer");
				// Update is called once per answer, outside any engine step.
				notice.Update();
			}
			Assert.Equal(new[] { "Success", "Used", "Invalid" }, answers);
			Assert.Equal(diamonds + 50, profile.m_wrenchCoin);
			Assert.True(reward.m_show);
			// Polls the saved profile on the server until its Diamond value equals the local
			// total.
			Until(() => (uint?)JObject.Parse(Server("/getPlayerProfile", Session("GPfriend") + "&profile_id=" + _me))["Diamond"] == diamonds + 50, "the saved diamonds");
		}

		[Fact]
		public void GoPlayPurchasesAreCreditedOnceAndMarkedFulfilled()
		{
			LogIn();
			RedeemItemPopUp reward = Make<RedeemItemPopUp>();
			GoPlayUnfullfilledItemNotice notice = new GoPlayUnfullfilledItemNotice(MenuTests.Popups(reward), null);
			PlayerProfile profile = ApplicationFactory.GetLocalPlayerProfile();
			uint diamonds = profile.m_wrenchCoin;
			// Sixty engine steps of 0.1 s, each followed by the notice's Update: six seconds of
			// game time per call.
			Action frames = () =>
			{
				for (int i = 0; i < 60; ++i)
				{
					Engine.Step(0.1f);
					notice.Update();
				}
			};
			// The first pass runs with nothing pending. Then one exchange of diamond_pack_10 with
			// 2 is added, and it must be fulfilled within the next six seconds.
			frames();
			Exchange bought = GoPlayStandIn.AddUnfulfilledExchange("diamond_pack_10", 2);
			frames();
			Assert.True(bought.IsFulfilled);
			Assert.True(reward.m_show);
			// Hiding the popup and running frames twice more checks that the same exchange is not
			// credited again. The total ends exactly 20 diamonds above the start.
			reward.Hide();
			frames();
			reward.Hide();
			frames();
			Assert.Equal(diamonds + 20, profile.m_wrenchCoin);
		}

		/// <summary>
		/// Resets the engine (data folders under _folder, a device with free space), starts the
		/// stand-ins on a copy of their shipped data (for prepare to change), registers the GoPlay
		/// account, builds the factory's services and waits for the server status and country. The factory builds them in its static
		/// constructor, once per process: its body is run again here on a fresh engine.
		/// </summary>
		private GameOnlineManager Start(Action<string> prepare = null)
		{
			// Makes the runtime's own single run of the static constructor happen now, before the
			// engine reset, and not later on top of the rebuilt services.
			RuntimeHelpers.RunClassConstructor(typeof(ApplicationFactory).TypeHandle);
			Engine.Reset();
			Engine.PersistentDataPath = Directory.CreateDirectory(Path.Combine(_folder, "persistent")).FullName;
			Engine.DataPath = Path.Combine(_folder, "data");
			// Android queries: SDK_INT answers 24, getAvailableBytes answers 1L << 30 bytes, and
			// every other member answers null.
			Engine.AndroidJavaHandler = (type, member, args, returns) => member == "SDK_INT" ? 24 : member == "getAvailableBytes" ? (object)(1L << 30) : null;
			string data = Path.Combine(_folder, "standin");
			// Copies every shipped data file into this test's folder, so prepare and the servers
			// change only the copies.
			foreach (string file in Directory.GetFiles(StandInServers.DefaultDataFolder, "*", SearchOption.AllDirectories))
			{
				string copy = Path.Combine(data, Path.GetRelativePath(StandInServers.DefaultDataFolder, file));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			if (prepare != null)
			{
				prepare(data);
			}
			_servers = StandInServers.Start(data);
			Engine.SetLayerName(8, "HUDPopup");
			new GameObject("UI Camera", typeof(UnityEngine.Camera), typeof(UICamera));

			// Ends any Facebook or GoPlay session left in the process by an earlier test.
			global::Facebook.Unity.FB.LogOut();
			GoPlaySdk sdk = Singleton<GoPlaySdk>.Instance;
			// Nulls every private delegate field of the GoPlay singleton, removing handlers added
			// by earlier tests or by the registration below.
			Action dropListeners = () =>
			{
				foreach (FieldInfo f in typeof(GoPlaySdk).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
				{
					f.SetValue(sdk, null);
				}
			};
			dropListeners();
			sdk.LogOut();
			GoPlayStandIn.Reset();
			// The second dropListeners call removes this handler, so later registrations cannot
			// overwrite _me.
			sdk.OnRegister += res => _me = "GP" + ((RegisterResult)res).Profile.Id;
			sdk.Register("rider", "secret");
			dropListeners();

			// Emits a method that calls ApplicationFactory's type initializer directly, so its
			// body builds the services again on the fresh engine.
			DynamicMethod rebuild = new DynamicMethod("RebuildFactory", null, Type.EmptyTypes, typeof(ApplicationFactory).Module, true);
			ILGenerator il = rebuild.GetILGenerator();
			il.Emit(OpCodes.Call, typeof(ApplicationFactory).TypeInitializer);
			il.Emit(OpCodes.Ret);
			rebuild.Invoke(null, null);
			GameOnlineManager online = ApplicationFactory.GetGameOnlineManager();
			// Returns only after the status fetch has finished and a country code is set.
			Until(() => !online.IsStillRetrievingServerStastus() && !string.IsNullOrEmpty(online.m_countryCode), "the server status");
			return online;
		}

		private SeaGameOnlineManager LogIn()
		{
			// Starts only if this test has not, which lets tests seed server data between Start
			// and LogIn.
			SeaGameOnlineManager online = (SeaGameOnlineManager)(_servers == null ? Start() : ApplicationFactory.GetGameOnlineManager());
			online.m_goPlayManager.Login("rider", "secret");
			// Also waits for every profile data flag, so tests read the profile after it is merged
			// with the server's.
			Until(() => online.m_logInCompleted && ApplicationFactory.GetLocalPlayerProfile().m_awsDataStatus == EProfileAWSDataFlag.ALL, "the log-in");
			return online;
		}

		/// <summary>
		/// Steps the engine 0.1 s at a time until done holds, failing after 20 s of wall-clock
		/// time. The 1 ms sleep gives the server threads time to answer.
		/// </summary>
		private static void Until(Func<bool> done, string what)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(watch.Elapsed.TotalSeconds < 20, "timed out waiting for " + what);
				Engine.Step(0.1f);
				Thread.Sleep(1);
			}
		}

		/// <summary>
		/// A command to the game server from another device.
		/// </summary>
		private string Server(string command, string args)
		{
			// Blocks on the request. A non-success status throws and fails the test.
			return Http.GetStringAsync(_servers.GameServerUrl + command + "?" + args).Result;
		}

		/// <summary>
		/// Opens a session for the id from another device; returns its arguments.
		/// </summary>
		private string Session(string id)
		{
			// The token comes from the id, so repeated calls for the same id present the same
			// session.
			string session = "user_id=" + id + "&access_token=device-" + id;
			Server("/registerLogin", session);
			return session;
		}

		private void Post(string id, string command, int score)
		{
			Server(command, Session(id) + "&user_name=" + id + "&score=" + score + "&score_type=0");
		}

		private void PostJson(string id, string command, string json)
		{
			// Opens the session first and passes it in the query; the JSON goes in the body, and a
			// non-success status fails the test.
			Http.PostAsync(_servers.GameServerUrl + command + "?" + Session(id), new StringContent(json, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
		}

		private static T Get<T>(object target, string field)
		{
			// Looks the field up by name whether it is public or not. A wrong name gives a null
			// FieldInfo, and the call then throws.
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
		}

		private static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		}

		/// <summary>
		/// A behaviour whose unset serialized object fields hold blank children; a popup also gets
		/// its panel.
		/// </summary>
		private static T Make<T>() where T : Component
		{
			// The object stays inactive while its fields are filled. Awake and OnEnable then run
			// only at activation, with every field already set.
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			if (typeof(Popup).IsAssignableFrom(typeof(T)))
			{
				go.AddComponent<UIPanel>();
			}
			T behaviour = go.AddComponent<T>();
			// Walks from T up to MonoBehaviour so base-class fields are filled too. DeclaredOnly
			// keeps a field from being visited at more than one level.
			for (Type type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && (typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(GameObject)) && f.GetValue(behaviour) == null)
					{
						GameObject child = new GameObject(f.Name);
						child.transform.parent = go.transform;
						// A GameObject field gets the child itself. A component field reuses a
						// component of that type already on the child or adds one.
						f.SetValue(behaviour, f.FieldType == typeof(GameObject) ? child : child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
					}
				}
			}
			go.SetActive(true);
			return behaviour;
		}

		private static LoginPanel MakeLoginPanel(PopupManager popups)
		{
			// Built inactive like Make, holding only the fields the tests touch: one Facebook and
			// one GoPlay button, each with a UIButton, the button panel, the enter-game button and
			// the popup manager.
			GameObject go = new GameObject("LoginPanel");
			go.SetActive(false);
			LoginPanel panel = go.AddComponent<LoginPanel>();
			Set(panel, "_goPlayLoginButtonPanel", new GameObject("LoginButtons"));
			Set(panel, "_enterGameButton", new GameObject("EnterGame").AddComponent<EnterGameButton>());
			Set(panel, "_fbLoginButtons", new[] { new GameObject("Facebook", typeof(UIButton)).AddComponent<ButtonCallBack>() });
			Set(panel, "_gpLoginButtons", new[] { new GameObject("GoPlay", typeof(UIButton)).AddComponent<ButtonCallBack>() });
			Set(panel, "_popUpManager", popups);
			go.SetActive(true);
			return panel;
		}
	}
}
