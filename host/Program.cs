using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using ServerStandIns;
using UnityEngine.Host;

namespace Fenrivel.Host
{
	/// <summary>
	/// Plays the Unity player's part: loads the first scene, runs frames on a fixed step and feeds
	/// the player's actions from the command line or a script.
	/// Usage: host [--data DIR] [--script FILE] [--seconds N] [--step S] [--seed N] [--scene FIRST] [--tricks] [--tutorial] [--collisions] [--platform NAME] [command; ...]
	/// Commands: click OBJECT [n-th], type OBJECT TEXT, select OBJECT ITEM, slide OBJECT VALUE, key KEY down|up|tap, touch X Y, drag X1 Y1 X2 Y2 [s], tilt X Y Z,
	/// wait S, until-scene NAME [s], until-object OBJECT [s], friend NAME SCORE, watch OBJECT Component.member[.member|.M()|.M(text)...]
	/// (printed after each frame it changes), set OBJECT Component.[member.]field VALUE (as the editor's inspector),
	/// tree [OBJECT], load SCENE (the older menu, which no screen loads, and back), quit. --step: seconds a frame, --seed: Random's seed,
	/// --tricks: trick blocks carry their trick triggers, --tutorial: a new profile's first run plays the tutorial,
	/// --collisions: riders meet the obstacles (OnCollisionEnter),
	/// --platform: Application.platform (Android by default; WindowsPlayer plays on the keyboard). Exit code 1: a command failed; 2: the time ran out (or the game quit) before the script's end.
	/// </summary>
	internal static class Program
	{
		private static float Dt = 1f / 30f;

		private static readonly List<(string Object, string Path, string[] Last)> s_Watches = new List<(string, string, string[])>();

		private static float s_Time;

		private static float s_Limit = float.MaxValue;

		private static bool s_Quit;

		private static StandInServers s_Servers;

		private sealed class Stop : Exception
		{
		}

		private static int Main(string[] args)
		{
			string data = "data";
			string scene = null;
			List<string> script = new List<string>();
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--data": data = args[++i]; break;
					case "--script": script.AddRange(File.ReadAllLines(args[++i])); break;
					case "--seconds": s_Limit = Num(args[++i]); break;
					case "--scene": scene = args[++i]; break;
					case "--step": Dt = Num(args[++i]); break;
					case "--seed": UnityEngine.Random.InitState(int.Parse(args[++i])); break;
					case "--tricks": PlaceholderBlockBuilder.m_tricks = true; break;
					case "--tutorial": PlaceholderBlockBuilder.m_tutorial = true; break;
					case "--collisions": RoadGround.m_collisions = true; break;
					case "--platform": Engine.Platform = Enum.Parse<RuntimePlatform>(args[++i]); break;
					default: script.AddRange(args[i].Split(';')); break;
				}
			}
			Directory.CreateDirectory(data);
			Engine.PersistentDataPath = Path.GetFullPath(data);
			Engine.Log = (type, message) => Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
			IDisposable servers = StartServers();
			Scenes.Setup();
			int rc = 0;
			try
			{
				Engine.LoadScene(scene ?? Engine.SceneNames[0]);
				foreach (string line in script.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
				{
					Console.WriteLine("> " + line);
					if (!Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
					{
						rc = 1;
						break;
					}
				}
				while (script.Count == 0)
				{
					Frame();
				}
			}
			catch (Stop)
			{
				rc = s_Quit || script.Count == 0 ? 0 : 2;
				Console.WriteLine("[host] stopped at " + s_Time.ToString("0.0", CultureInfo.InvariantCulture) + " s");
			}
			Engine.OpenedUrls.ForEach(url => Console.WriteLine("[host] opened " + url));
			Engine.SendApplicationQuit();
			servers?.Dispose();
			return rc;
		}

		/// <summary>Starts the stand-in servers on 127.0.0.1 (they map the game's host names to themselves).</summary>
		private static IDisposable StartServers()
		{
			string folder = StandInServers.DefaultDataFolder;
			if (!Directory.Exists(folder))
			{
				Console.WriteLine("[host] no stand-in server data at " + folder + ": servers not started");
				return null;
			}
			s_Servers = StandInServers.Start(folder);
			Console.WriteLine("[host] stand-in servers: game " + s_Servers.GameServerUrl + ", S3 " + s_Servers.S3Url + ", country " + s_Servers.CountryUrl);
			return s_Servers;
		}

		private static float Num(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		private static void Frame()
		{
			if (s_Time >= s_Limit || Engine.QuitRequested)
			{
				throw new Stop();
			}
			// The network answers in real time: a frame waits (up to 5 s) for the requests in flight,
			// so a script's game-time waits see the answers a device would.
			for (int i = 0; i < 5000 && Engine.PendingWebRequests > 0; i++)
			{
				System.Threading.Thread.Sleep(1);
			}
			Engine.Step(Dt);
			s_Time += Dt;
			foreach ((string obj, string path, string[] last) in s_Watches)
			{
				GameObject go = GameObject.Find(obj);
				object v = go == null ? null : path.Split('.').Skip(1).Aggregate((object)go.GetComponent(path.Split('.')[0]), Member);
				string text = v == null ? "null" : Convert.ToString(v, CultureInfo.InvariantCulture);
				if (text != last[0])
				{
					last[0] = text;
					Console.WriteLine("[host] " + obj + " " + path + " = " + text + " at " + s_Time.ToString("0.0", CultureInfo.InvariantCulture) + " s");
				}
			}
		}

		/// <summary>The field, property or method ("M()", or "M(text)" with one string) of o by that name; null on a null.</summary>
		private static object Member(object o, string name)
		{
			const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			Type t = o?.GetType();
			int p = name.IndexOf('(');
			object[] args = p < 0 || name[p + 1] == ')' ? new object[0] : new object[] { name[(p + 1)..^1] };
			return o == null || (o is UnityEngine.Object u && u == null) ? null : p >= 0 ? t.GetMethod(name[..p], all, args.Select(a => a.GetType()).ToArray()).Invoke(o, args)
				: t.GetField(name, all)?.GetValue(o) ?? t.GetProperty(name, all)?.GetValue(o);
		}

		private static void Wait(float seconds)
		{
			for (float t = 0f; t < seconds - 1e-4f; t += Dt)
			{
				Frame();
			}
		}

		/// <summary>Runs one command of the player; false when it failed and the run must stop.</summary>
		private static bool Do(string[] w)
		{
			switch (w[0])
			{
				case "wait":
					Wait(Num(w[1]));
					return true;
				case "until-scene":
				case "until-object":
					for (float t = 0f; w[0] == "until-scene" ? Scenes.Current != w[1] || Engine.SceneLoadPending : GameObject.Find(w[1]) == null; t += Dt)
					{
						if (t > (w.Length > 2 ? Num(w[2]) : 60f))
						{
							Console.WriteLine("[host] no " + w[1] + " in time");
							return false;
						}
						Frame();
					}
					return true;
				case "click":
				case "type":
				case "select":
				case "slide":
					GameObject go = w[0] == "click" && w.Length > 2 ? Nth(w[1], int.Parse(w[2])) : GameObject.Find(w[1]);
					if (go == null)
					{
						Console.WriteLine("[host] no active object " + w[1]);
						return false;
					}
					if (w[0] == "type")
					{
						go.GetComponent<UIInput>().text = string.Join(' ', w.Skip(2));
					}
					else if (w[0] == "select")
					{
						go.GetComponent<UIPopupList>().selection = string.Join(' ', w.Skip(2));
						Frame();
					}
					else if (w[0] == "slide")
					{
						go.GetComponent<UISlider>().sliderValue = Num(w[2]);
						Frame();
					}
					else
					{
						Click(go);
					}
					return true;
				case "key":
					KeyCode key = Enum.Parse<KeyCode>(w[1], true);
					if (w[2] != "up")
					{
						Engine.SetKey(key, true);
						Frame();
					}
					if (w[2] != "down")
					{
						Engine.SetKey(key, false);
						Frame();
					}
					return true;
				case "touch":
					Touch(new Vector2(Num(w[1]), Num(w[2])), new Vector2(Num(w[1]), Num(w[2])), 0f);
					return true;
				case "drag":
					Touch(new Vector2(Num(w[1]), Num(w[2])), new Vector2(Num(w[3]), Num(w[4])), w.Length > 5 ? Num(w[5]) : 0.3f);
					return true;
				case "tilt":
					Engine.SetAcceleration(new Vector3(Num(w[1]), Num(w[2]), Num(w[3])));
					return true;
				case "friend":
					Befriend(w[1], w[2]);
					return true;
				case "watch":
					s_Watches.Add((w[1], w[2], new string[1]));
					return true;
				case "set":
					string[] names = w[2].Split('.');
					object target = names.Skip(1).SkipLast(1).Aggregate((object)GameObject.Find(w[1])?.GetComponent(names[0]), Member);
					System.Reflection.FieldInfo field = target?.GetType().GetField(names[^1], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
					if (field == null)
					{
						Console.WriteLine("[host] no field " + w[2] + " on " + w[1]);
						return false;
					}
					field.SetValue(target, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, w[3]) : Convert.ChangeType(w[3], field.FieldType, CultureInfo.InvariantCulture));
					return true;
				case "tree":
					foreach (Transform root in w.Length > 1 ? new[] { GameObject.Find(w[1])?.transform }.Where(t => t != null) : UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
					{
						Print(root, "");
					}
					return true;
				case "load":
					Engine.LoadScene(w[1]);
					return true;
				case "quit":
					s_Quit = true;
					throw new Stop();
				default:
					Console.WriteLine("[host] unknown command " + w[0]);
					return false;
			}
		}

		/// <summary>
		/// Another player's device: NAME logs in to the game-server stand-in, becomes a friend of the
		/// logged-in player and posts SCORE for this week and this month.
		/// </summary>
		private static void Befriend(string name, string score)
		{
			string id = "friend-" + name;
			((Newtonsoft.Json.Linq.JArray)s_Servers.GameServer.Settings["friends"]).Add(new Newtonsoft.Json.Linq.JArray(Factory.ApplicationFactory.GetGameOnlineManager().m_gameUserID, id));
			using System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();
			foreach (string command in new[] { "/registerLogin", "/updateScore", "/updateGlobalScore" })
			{
				http.GetStringAsync(s_Servers.GameServerUrl + command + "?user_id=" + id + "&access_token=" + id + "&user_name=" + name + "&score=" + score).Wait();
			}
		}

		/// <summary>
		/// What NGUI's camera does on a tap: OnPress(true), then OnPress(false) and OnClick, unless
		/// the camera's event mask leaves out the object's layer or its button is disabled.
		/// </summary>
		private static void Click(GameObject go)
		{
			UICamera cam = UICamera.FindCameraForLayer(go.layer);
			UIButton button = go.GetComponent<UIButton>();
			if ((cam != null && (cam.eventReceiverMask & (1 << go.layer)) == 0) || (button != null && !button.isEnabled))
			{
				Console.WriteLine("[host] " + go.name + " takes no input now");
				return;
			}
			UICamera.current = cam;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			UICamera.current = null;
			Frame();
			UICamera.current = cam;
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			UICamera.current = null;
			Frame();
		}

		/// <summary>The n-th (from 0) active object of that name or path, in the order they were made.</summary>
		private static GameObject Nth(string path, int n)
		{
			Func<Transform, string> full = null;
			full = t => (t.parent == null ? "" : full(t.parent)) + "/" + t.name;
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy && full(t).EndsWith("/" + path.Trim('/')))
				.Select(t => t.gameObject).ElementAtOrDefault(n);
		}

		/// <summary>Prints the active objects under t with their components (and a label's text).</summary>
		private static void Print(Transform t, string indent)
		{
			UILabel label = t.GetComponent<UILabel>();
			Console.WriteLine(indent + t.name + " (" + string.Join(", ", t.GetComponents<Component>().Skip(1).Select(c => c.GetType().Name)) + ")" + (label != null ? " \"" + label.text + "\"" : ""));
			foreach (Transform child in t)
			{
				if (child.gameObject.activeSelf)
				{
					Print(child, indent + "  ");
				}
			}
		}

		/// <summary>One finger from a to b over the given seconds (a tap when they are the same).</summary>
		private static void Touch(Vector2 a, Vector2 b, float seconds)
		{
			Engine.SetTouches(new UnityEngine.Touch(0, a, TouchPhase.Began));
			Engine.SetMouse(a, 0, true);
			Frame();
			for (float t = Dt; t < seconds; t += Dt)
			{
				Vector2 p = Vector2.Lerp(a, b, t / seconds);
				Engine.SetTouches(new UnityEngine.Touch(0, p, TouchPhase.Moved));
				Engine.SetMousePosition(p);
				Frame();
			}
			Engine.SetTouches(new UnityEngine.Touch(0, b, TouchPhase.Ended));
			Engine.SetMouse(b, 0, false);
			Frame();
			Engine.SetTouches();
		}
	}
}
