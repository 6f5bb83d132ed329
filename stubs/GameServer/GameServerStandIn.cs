// Stand-in for the game's own server (not the real service): answers the game's commands from what it was sent, held in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ServerStandIns
{
	/// <summary>
	/// Sessions: /registerLogin opens one per user id (a new token replaces the old one and the
	/// answer carries "AlreadyLogin"); every other command but /getCurrentWeekTimestamp needs the
	/// id and token of an open session, else 401 with errCode DONT_HAVE_TOKEN_OR_ID or
	/// FB_TOKEN_ERROR. Scores: each user's best per week (Monday 00:00 UTC) for the friends board
	/// and per month for the global one; rows {UserID, UserName, Score, Rank} ranked by score, then
	/// id. Friends are the groups in standin.json. Profiles and characters are kept per user; on
	/// /loadProfileAndResolveConfict the side (kept or sent) with the higher Level, then XP, wins,
	/// the kept side on a tie. Redeem codes (standin.json) work once each.
	/// </summary>
	public sealed class GameServerStandIn
	{
		private readonly object _lock = new object();
		private readonly JObject _settings;
		private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
		private readonly Dictionary<string, string> _names = new Dictionary<string, string>();
		private readonly Dictionary<string, Dictionary<string, int>> _boards = new Dictionary<string, Dictionary<string, int>>();
		private readonly Dictionary<string, JObject> _profiles = new Dictionary<string, JObject>();
		private readonly Dictionary<string, JObject> _characters = new Dictionary<string, JObject>();
		private readonly HashSet<string> _usedCodes = new HashSet<string>();
		private readonly List<string> _commands = new List<string>();

		public GameServerStandIn(JObject settings)
		{
			_settings = settings;
		}

		/// <summary>
		/// standin.json as read at start; friends and redeem codes are read from it at each command,
		/// so a test may change them.
		/// </summary>
		public JObject Settings
		{
			get { return _settings; }
		}

		/// <summary>
		/// TEST-ONLY: shifts the server's clock (to play in an earlier week or month).
		/// </summary>
		public TimeSpan ClockOffset { get; set; }

		/// <summary>
		/// The commands received, in order.
		/// </summary>
		public IList<string> Commands
		{
			get { lock (_lock) { return _commands.ToList(); } }
		}

		public Answer Answer(HttpListenerRequest request)
		{
			string body = new StreamReader(request.InputStream).ReadToEnd();
			Dictionary<string, string> args = Parse(request.Url.Query.TrimStart('?'));
			JObject json = null;
			if (request.ContentType != null && request.ContentType.StartsWith("application/json"))
			{
				json = JObject.Parse(body);
			}
			else
			{
				foreach (KeyValuePair<string, string> field in Parse(body))
				{
					args[field.Key] = field.Value;
				}
			}
			lock (_lock)
			{
				_commands.Add(request.Url.AbsolutePath);
				return Run(request.Url.AbsolutePath, args, json);
			}
		}

		private Answer Run(string command, Dictionary<string, string> args, JObject body)
		{
			DateTime now = DateTime.UtcNow + ClockOffset;
			DateTime week = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
			if (command == "/getCurrentWeekTimestamp")
			{
				return new Answer(200, week.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"), "text/plain");
			}
			string user = Arg(args, "user_id");
			string token = Arg(args, "access_token");
			if (command == "/eventLeaderboard")
			{
				user = _sessions.FirstOrDefault(s => s.Value == token).Key;
			}
			if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(token))
			{
				return Error(401, "DONT_HAVE_TOKEN_OR_ID", "user id or access token missing");
			}
			JObject reply = new JObject();
			if (command == "/registerLogin")
			{
				if (_sessions.ContainsKey(user) && _sessions[user] != token)
				{
					reply["AlreadyLogin"] = true;
				}
				_sessions[user] = token;
				return Ok(reply);
			}
			string session;
			if (!_sessions.TryGetValue(user, out session) || session != token)
			{
				return Error(401, "FB_TOKEN_ERROR", "no open session for this id and token");
			}
			string profileId = Arg(args, "profile_id") ?? user;
			string weekBoard = "week " + week.AddDays(Arg(args, "last_week") == "true" ? -7 : 0).ToString("yyyy-MM-dd");
			string monthBoard = "month " + new DateTime(now.Year, now.Month, 1).AddMonths(Arg(args, "last_month") == "true" ? -1 : 0).ToString("yyyy-MM");
			switch (command)
			{
				case "/unregisterLogin":
					_sessions.Remove(user);
					return Ok(reply);
				case "/updateScore":
				case "/updateGlobalScore":
					_names[user] = Arg(args, "user_name");
					Post(command == "/updateScore" ? weekBoard : monthBoard, user, int.Parse(args["score"]));
					return Ok(reply);
				case "/getFriendLeaderboard":
				{
					HashSet<string> friends = new HashSet<string> { user };
					foreach (JToken group in (JArray)_settings["friends"] ?? new JArray())
					{
						if (group.Any(id => (string)id == user))
						{
							friends.UnionWith(group.Select(id => (string)id));
						}
					}
					List<JObject> rows = Rank(weekBoard).Where(row => friends.Contains((string)row["UserID"])).ToList();
					int me = rows.FindIndex(row => (string)row["UserID"] == user);
					for (int i = 0; i < rows.Count; ++i)
					{
						rows[i]["Rank"] = i + 1;
					}
					reply["localFriendScores"] = new JArray(me < 0 ? new JObject[0] : rows.Skip(me).Take(int.Parse(Arg(args, "localFriendScoreCount") ?? "1")));
					reply["topFriendScores"] = new JArray(rows.Take(int.Parse(Arg(args, "topFriendScoreCount") ?? int.MaxValue.ToString())));
					return Ok(reply);
				}
				case "/getGlobalMonthlyLeaderboard":
					return Ok(Page(monthBoard, user, args));
				case "/eventLeaderboard":
					if (args["command"] == "new")
					{
						_boards["event"] = new Dictionary<string, int>();
					}
					else if (args["command"] == "addScore")
					{
						_names[user] = Arg(args, "user_name");
						Post("event", user, int.Parse(args["score"]));
						reply["Rank"] = new JObject { ["Rank"] = Rank("event").First(row => (string)row["UserID"] == user)["Rank"] };
					}
					else
					{
						reply = Page("event", user, args);
					}
					return Ok(reply);
				case "/login":
				case "/getPlayerProfile":
					return Ok(Stored(_profiles, profileId));
				case "/getCharacters":
					return Ok(Stored(_characters, profileId));
				case "/savePlayerProfile":
					_profiles[user] = body;
					return Ok(reply);
				case "/saveCharacters":
				{
					JObject kept = Stored(_characters, user);
					kept["CurrentCharacter"] = body["CurrentCharacter"];
					if (body["CharacterList"] != null)
					{
						kept["CharacterList"] = kept["CharacterList"] ?? new JObject();
						((JObject)kept["CharacterList"]).Merge(body["CharacterList"]);
					}
					_characters[user] = kept;
					return Ok(reply);
				}
				case "/loadProfileAndResolveConfict":
				{
					JObject kept = _profiles.ContainsKey(user) ? _profiles[user] : null;
					JObject sent = (JObject)body["GamePlayInfo"];
					if (kept == null || Progress(sent).CompareTo(Progress(kept)) > 0)
					{
						_profiles[user] = sent;
						_characters[user] = (JObject)body["CharacterInfo"];
					}
					reply["GamePlayInfo"] = _profiles[user];
					reply["CharacterInfo"] = Stored(_characters, user);
					return Ok(reply);
				}
				case "/redeemCode":
				{
					string code = Arg(args, "code") ?? "";
					JToken diamonds = _settings["redeemCodes"] == null ? null : _settings["redeemCodes"][code];
					reply["Result"] = diamonds == null ? "Invalid" : _usedCodes.Add(code) ? "Success" : "Used";
					if ((string)reply["Result"] == "Success")
					{
						reply["Diamond"] = diamonds;
					}
					return Ok(reply);
				}
			}
			return Error(404, "UNKNOWN_COMMAND", command);
		}

		private void Post(string board, string user, int score)
		{
			if (!_boards.ContainsKey(board))
			{
				_boards[board] = new Dictionary<string, int>();
			}
			int best;
			if (!_boards[board].TryGetValue(user, out best) || score > best)
			{
				_boards[board][user] = score;
			}
		}

		private List<JObject> Rank(string board)
		{
			Dictionary<string, int> scores;
			_boards.TryGetValue(board, out scores);
			List<JObject> rows = (scores ?? new Dictionary<string, int>()).OrderByDescending(s => s.Value).ThenBy(s => s.Key, StringComparer.Ordinal)
				.Select(s => new JObject { ["UserID"] = s.Key, ["UserName"] = _names.ContainsKey(s.Key) ? _names[s.Key] : null, ["Score"] = s.Value }).ToList();
			for (int i = 0; i < rows.Count; ++i)
			{
				rows[i]["Rank"] = i + 1;
				if (rows[i]["UserName"].Type == JTokenType.Null)
				{
					rows[i].Remove("UserName");
				}
			}
			return rows;
		}

		private JObject Page(string board, string user, Dictionary<string, string> args)
		{
			List<JObject> rows = Rank(board);
			return new JObject
			{
				["RankList"] = new JArray(rows.Skip(int.Parse(args["start_rank"])).Take(int.Parse(args["rank_count"]))),
				["UserRankInfo"] = rows.FirstOrDefault(row => (string)row["UserID"] == user) ?? new JObject()
			};
		}

		private static (int, int) Progress(JObject gamePlayInfo)
		{
			return ((int?)gamePlayInfo["Level"] ?? 0, (int?)gamePlayInfo["XP"] ?? 0);
		}

		private static JObject Stored(Dictionary<string, JObject> store, string user)
		{
			JObject found;
			return store.TryGetValue(user, out found) ? (JObject)found.DeepClone() : new JObject();
		}

		private static string Arg(Dictionary<string, string> args, string key)
		{
			string value;
			return args.TryGetValue(key, out value) ? value : null;
		}

		private static Dictionary<string, string> Parse(string form)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split(new[] { '=' }, 2);
				fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
			return fields;
		}

		private static Answer Ok(JObject reply)
		{
			return new Answer(200, reply.ToString(Newtonsoft.Json.Formatting.None));
		}

		private static Answer Error(int status, string code, string message)
		{
			return new Answer(status, new JObject { ["errCode"] = code, ["errMsg"] = message }.ToString(Newtonsoft.Json.Formatting.None));
		}
	}
}
