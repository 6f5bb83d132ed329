using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Fenrivel.Tests
{
	/// <summary>
	/// The start-up flow as the player runs it: the host program in its own process (the game's
	/// services are built once per process), with a fresh data folder and a script of actions.
	/// </summary>
	public class HostTests
	{
		internal static (int Code, string Output) RunHost(string data, string script, params string[] options)
		{
			string file = Path.Combine(data, "..", Path.GetFileName(data) + ".txt");
			File.WriteAllText(file, script);
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "host.dll"), "--data", data, "--script", file, "--seconds", "120" }.Concat(options))
			{
				info.ArgumentList.Add(a);
			}
			using (Process p = Process.Start(info))
			{
				var err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				Assert.True(p.WaitForExit(180000), "the host did not stop");
				return (p.ExitCode, output + err.Result);
			}
		}

		/// <summary>The host's output for a run that stopped well and printed no exception.</summary>
		internal static string RunClean(string data, string script, params string[] options)
		{
			var run = RunHost(data, script, options);
			Assert.True(run.Code == 0 && !run.Output.Contains("Exception"), run.Output);
			return run.Output;
		}

		/// <summary>The host's example scripts of those names, one after another.</summary>
		internal static string Examples(params string[] names)
		{
			return string.Concat(names.Select(n => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "examples", n + ".txt"))));
		}

		internal static string NewDataFolder()
		{
			string data = Path.Combine(Path.GetTempPath(), "fenrivel-host-" + Path.GetRandomFileName());
			Directory.CreateDirectory(data);
			return data;
		}

		[Fact]
		public void ChosenLanguageIsSavedAndTheNextStartSkipsTheLanguageScreen()
		{
			string data = NewDataFolder();
			var first = RunHost(data, "until-object _englishButton 5\nclick _englishButton\nuntil-scene SplashScene 5\n");
			Assert.True(first.Code == 0, first.Output);
			Assert.Contains("ENGLISH", File.ReadAllText(Path.Combine(data, "otherSetting.json")));

			var second = RunHost(data, "until-scene SplashScene 1\n");
			Assert.True(second.Code == 0, second.Output);
			Assert.Contains("[scene] ChoosingLanguageScene", second.Output);
		}

		[Fact]
		public void SplashLeadsToTheTitleScene()
		{
			var run = RunHost(NewDataFolder(), "until-scene TitleScene 20\n", "--scene", "SplashScene");
			Assert.True(run.Code == 0, run.Output);
			Assert.True(run.Output.IndexOf("[scene] SplashScene") < run.Output.IndexOf("[scene] TitleScene"), run.Output);
		}

		[Fact]
		public void StartScriptReachesTheMainMenu()
		{
			var run = RunHost(NewDataFolder(), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "examples", "start.txt")));
			Assert.True(run.Code == 0, run.Output);
			Assert.Contains("[scene] NewMainMenuScene", run.Output);
		}
	}
}
