using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the built game as a user does: the program with a command script on standard input and its own
/// PlayerPrefs file; keeps what it printed and its exit code.
/// </summary>
public class GameRun
{
	public string Output;
	public int ExitCode;
	public string PrefsFile;

	public GameRun(string prefsFile = null)
	{
		PrefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
	}

	public static GameRun Play(string script, params string[] args)
	{
		return new GameRun().Run(script, args);
	}

	public GameRun Run(string script, params string[] args)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet");
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Game.dll"));
		foreach (string arg in args) info.ArgumentList.Add(arg);
		info.RedirectStandardInput = info.RedirectStandardOutput = true;
		info.Environment["UNITY_PLAYERPREFS"] = PrefsFile;
		using (Process p = Process.Start(info))
		{
			p.StandardInput.Write(script.Replace(";", "\n") + "\n");
			p.StandardInput.Close();
			Output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(120000), "the game did not exit");
			ExitCode = p.ExitCode;
		}
		return this;
	}

	/// <summary>In-process tests keep their PlayerPrefs in a file of their own.</summary>
	[ModuleInitializer]
	internal static void UseOwnPrefs()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "prefs-inprocess-" + Environment.ProcessId + ".txt"));
	}

	public string Prefs { get { return File.Exists(PrefsFile) ? File.ReadAllText(PrefsFile) : ""; } }

	/// <summary>The run printed no exception and exited 0.</summary>
	public GameRun Clean()
	{
		Assert.DoesNotContain("Exception", Output);
		Assert.Equal(0, ExitCode);
		return this;
	}
}
