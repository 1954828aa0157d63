using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A scene run as the start runs it, with what it prints kept; the home folder is a fresh one.</summary>
public class Play {
	static readonly string home = Directory.CreateTempSubdirectory("home").FullName;
	static Play() { Environment.SetEnvironmentVariable("HOME", home); }

	public readonly StringWriter output = new StringWriter();
	public readonly Runner runner;

	public Play(string scene) {
		Console.SetOut(output);
		runner = new Runner(scene, false);
	}
	public static string Home { get { return home; } }

	/// <summary>Runs the lines of a command script and gives what they printed.</summary>
	public string Run(params string[] lines) {
		int start = output.GetStringBuilder().Length;
		foreach (string line in lines) { runner.Run(line); }
		return output.ToString().Substring(start);
	}
	public string Screen() { return Runner.Screen(); }
}
