using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A scene run as the start runs it, with what it prints kept, in a fresh home folder.</summary>
public class Play {
	public readonly StringWriter output = new StringWriter();
	public readonly Runner runner;
	public readonly string Home = Directory.CreateTempSubdirectory("home").FullName;

	/// <summary>Starts the scene; the maps given are first put where the editor saves its maps.</summary>
	public Play(string scene, params LevelData[] maps) {
		Environment.SetEnvironmentVariable("HOME", Home);
		Console.SetOut(output);
		if (maps.Length > 0) {
			runner = new Runner("LevelEditor", false);
			Run("frames 2", "click 337 65", "click 1000 510");
			Run(Enumerable.Repeat("key Backspace", 9).ToArray());
			Run("type probe", "click 820 545", "frames 1");
			string probe = MapFile("probe");
			File.Delete(probe);
			foreach (LevelData map in maps) { File.WriteAllText(Path.Combine(Path.GetDirectoryName(probe), map.levelName + ".txt"), map.WriteLevel()); }
		}
		runner = new Runner(scene, false);
	}

	/// <summary>A saved map, found under the home folder by its name.</summary>
	public string MapFile(string name) { return Directory.GetFiles(Home, name + ".txt", SearchOption.AllDirectories).Single(); }

	/// <summary>Runs the lines of a command script and gives what they printed.</summary>
	public string Run(params string[] lines) {
		int start = output.GetStringBuilder().Length;
		foreach (string line in lines) { runner.Run(line); }
		return output.ToString().Substring(start);
	}
	public string Screen() { return Runner.Screen(); }

	/// <summary>A click in the middle of the last control on the screen that shows the text.</summary>
	public static string ClickOn(string screen, string text) {
		int[] r = Rect(screen.Split('\n').Last(l => l.Contains("\"" + text + "\"")));
		return "click " + (r[0] + r[2] / 2) + " " + (r[1] + r[3] / 2);
	}

	/// <summary>The x, y, width and height of the control that a screen line shows.</summary>
	public static int[] Rect(string line) {
		return Regex.Match(line, @"\((-?\d+),(-?\d+),(\d+),(\d+)\)").Groups.Cast<Group>().Skip(1).Select(g => int.Parse(g.Value)).ToArray();
	}
}
