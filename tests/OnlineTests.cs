using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Fenrivel.AssetOnServer;
using Fenrivel.AWS;
using Fenrivel.Config;
using Fenrivel.Utility;
using ServerStandIns;
using UnityEngine;
using UnityEngine.Host;
using Xunit;
using static Fenrivel.Tests.OnlineStandIns;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The game-server and S3 clients against the stand-ins on 127.0.0.1, built from the config
	/// asset the way ApplicationFactory builds them.
	/// </summary>
	[Collection("Engine")]
	public class OnlineTests : IDisposable
	{
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "fenrivel-online-" + Path.GetRandomFileName());
		private readonly StandInServers _servers;
		private readonly GameConfig _config;
		private readonly AWSMonoBehaviour _awsBehaviour;

		public OnlineTests()
		{
			_servers = OnlineStandIns.Start(_folder);
			_config = ((ConfigProxy)Resources.Load("GameConfig/configProxy", typeof(ConfigProxy))).m_gameConfig;
			_awsBehaviour = new GameObject("AWSGo").AddComponent<AWSMonoBehaviour>();
		}

		public void Dispose()
		{
			_servers.Dispose();
			Engine.AndroidJavaHandler = null;
		}

		[Fact]
		public void AnAssetIsDownloadedOnceAndThenServedFromTheLocalCopy()
		{
			AWSS3 s3 = new AWSS3(_config.m_awsConfig.m_defaultRegion, new AWSCredentials(_config.m_awsConfig.m_accessKey, _config.m_awsConfig.m_secretKey), _awsBehaviour);
			MonoCallback monoCallback = new GameObject("MonoCallback").AddComponent<MonoCallback>();
			string onS3 = Path.Combine(_folder, "standin", "s3", "ap-southeast-1", "fenrivel-game", "assets", "news.txt");
			string local = Path.Combine(Engine.DataPath, "AssetLocalStorage", "assets", "news.txt");
			string content = File.ReadAllText(onS3);
			Func<string> read = () =>
			{
				AssetOnServerManager assets = new AssetOnServerManager(_config.m_assetOnServerConfig, s3, monoCallback);
				string text = null;
				Until(() => (text = assets.GetAsset("news.txt") as string) != null, "the asset");
				return text;
			};

			Assert.Equal(content, read());
			Until(() => File.Exists(local) && new FileInfo(local).Length == content.Length, "the local copy");
			File.WriteAllText(local, "cut short");
			Assert.Equal(content, read());
			Until(() => new FileInfo(local).Length == content.Length, "the mended local copy");
			File.Delete(onS3);
			Assert.Equal(content, read());
		}

		[Fact]
		public void GameServerCommandsWaitForItsAddressAndARefusedSessionIsReported()
		{
			AWSElasticBeanStalk server = new AWSElasticBeanStalk(_config.m_awsConfig, _awsBehaviour);
			string refused = null;
			server.me_onAuthorizeError += (command, error) => refused = command + " " + error;
			Dictionary<string, string> session = new Dictionary<string, string> { { "user_id", "GP9" }, { "access_token", "token" } };
			List<AWSElasticReponse> answers = new List<AWSElasticReponse>();
			server.API("/registerLogin", session, answers.Add);
			Engine.Run(0.5f, 0.1f);
			Assert.Empty(_servers.GameServer.Commands);

			server.SetResolvedURL(_servers.GameServerUrl);
			Until(() => answers.Count == 1, "the session");
			server.API("/savePlayerProfile", session, new Dictionary<string, object> { { "Level", 3 } }, answers.Add);
			Until(() => answers.Count == 2, "the save");
			server.API("/login", session, answers.Add);
			Until(() => answers.Count == 3, "the profile");
			Assert.Contains("\"Level\":3", answers[2].m_text);

			session["access_token"] = "stale";
			server.API("/updateScore", session, answers.Add);
			Until(() => answers.Count == 4, "the refusal");
			Assert.Equal("FB_TOKEN_ERROR", answers[3].m_errCode);
			Assert.False(string.IsNullOrEmpty(answers[3].m_error) || string.IsNullOrEmpty(answers[3].m_errMsg));
			Assert.Equal("/updateScore FB_TOKEN_ERROR", refused);
		}
	}

	/// <summary>
	/// The stand-in servers on a fresh copy of their shipped data, and frames run until a condition
	/// holds.
	/// </summary>
	internal static class OnlineStandIns
	{
		/// <summary>
		/// Resets the engine (data folders under folder, a device with free space), copies the
		/// shipped stand-in data to folder/standin for prepare to change, and starts the stand-ins.
		/// </summary>
		public static StandInServers Start(string folder, Action<string> prepare = null)
		{
			Engine.Reset();
			Engine.PersistentDataPath = Directory.CreateDirectory(Path.Combine(folder, "persistent")).FullName;
			Engine.DataPath = Path.Combine(folder, "data");
			Engine.AndroidJavaHandler = (type, member, args, returns) => member == "SDK_INT" ? 24 : member == "getAvailableBytes" ? (object)(1L << 30) : null;
			string data = Path.Combine(folder, "standin");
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
			return StandInServers.Start(data);
		}

		public static void Until(Func<bool> done, string what)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(watch.Elapsed.TotalSeconds < 20, "timed out waiting for " + what);
				Engine.Step(0.1f);
				Thread.Sleep(1);
			}
		}
	}
}
