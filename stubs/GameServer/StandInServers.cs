// Stand-in for the game's outside servers (not the real services): the game server, S3 and the country look-up, run on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ServerStandIns
{
	/// <summary>
	/// Starts the three stand-ins on free 127.0.0.1 ports and points the fixed host names the game
	/// uses at them through UnityEngine.WWW.HostMap: "ip-api.com" (country), the S3 host of every
	/// region folder under "dataFolder/s3" ("s3.amazonaws.com" for us-east-1, else
	/// "s3-REGION.amazonaws.com"), and "gameserver.standin", the address the shipped server status
	/// file gives. The data folder holds standin.json ({"countryCode", "friends": [[ids...]...],
	/// "redeemCodes": {code: diamonds}}) and the S3 files under s3/REGION/BUCKET/KEY.
	/// </summary>
	public sealed class StandInServers : IDisposable
	{
		public const string GameServerHost = "gameserver.standin";

		private readonly List<HttpListener> _listeners = new List<HttpListener>();

		/// <summary>
		/// The data folder shipped beside this assembly.
		/// </summary>
		public static string DefaultDataFolder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StandInData"); }
		}

		public GameServerStandIn GameServer { get; private set; }

		public string GameServerUrl { get; private set; }

		public string S3Url { get; private set; }

		public string CountryUrl { get; private set; }

		public static StandInServers Start(string dataFolder)
		{
			JObject settings = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "standin.json")));
			StandInServers servers = new StandInServers();
			servers.GameServer = new GameServerStandIn(settings);
			servers.GameServerUrl = servers.Listen(servers.GameServer.Answer, GameServerHost);
			string s3Root = Path.Combine(dataFolder, "s3");
			servers.S3Url = servers.Listen(r => ServeS3(s3Root, r));
			foreach (string region in Directory.GetDirectories(s3Root))
			{
				string name = Path.GetFileName(region);
				UnityEngine.WWW.HostMap[name == "us-east-1" ? "s3.amazonaws.com" : "s3-" + name + ".amazonaws.com"] = new Uri(servers.S3Url).Authority;
			}
			string country = "{\"status\":\"success\",\"countryCode\":" + settings["countryCode"].ToString(Newtonsoft.Json.Formatting.None) + "}";
			servers.CountryUrl = servers.Listen(r => new Answer(r.Url.AbsolutePath == "/json" ? 200 : 404, country), "ip-api.com");
			return servers;
		}

		/// <summary>
		/// Stops listening; the host names stay mapped (to a closed port, so requests fail).
		/// </summary>
		public void Dispose()
		{
			foreach (HttpListener listener in _listeners)
			{
				listener.Close();
			}
		}

		private static Answer ServeS3(string s3Root, HttpListenerRequest request)
		{
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
			foreach (string region in Directory.GetDirectories(s3Root))
			{
				string file = Path.GetFullPath(Path.Combine(region, path));
				if (file.StartsWith(region + Path.DirectorySeparatorChar) && File.Exists(file))
				{
					return new Answer(200, File.ReadAllBytes(file), "application/octet-stream");
				}
			}
			return new Answer(404, "<Error><Code>NoSuchKey</Code></Error>", "application/xml");
		}

		private string Listen(Func<HttpListenerRequest, Answer> answer, string host = null)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			_listeners.Add(listener);
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try
					{
						context = await listener.GetContextAsync();
					}
					catch (Exception)
					{
						return;
					}
					Answer reply;
					try
					{
						reply = answer(context.Request);
					}
					catch (Exception e)
					{
						reply = new Answer(500, "{\"errCode\":\"SERVER_ERROR\",\"errMsg\":" + JToken.FromObject(e.Message) + "}");
					}
					context.Response.StatusCode = reply.Status;
					context.Response.ContentType = reply.ContentType;
					context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
					context.Response.Close();
				}
			});
			if (host != null)
			{
				UnityEngine.WWW.HostMap[host] = "127.0.0.1:" + port;
			}
			return "http://127.0.0.1:" + port;
		}
	}

	public struct Answer
	{
		public int Status;
		public byte[] Body;
		public string ContentType;

		public Answer(int status, string body, string contentType = "application/json") : this(status, Encoding.UTF8.GetBytes(body), contentType)
		{
		}

		public Answer(int status, byte[] body, string contentType)
		{
			Status = status;
			Body = body;
			ContentType = contentType;
		}
	}
}
