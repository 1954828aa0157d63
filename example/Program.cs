// The start: it does the Unity player's part. It builds the scene it is asked for, runs frames paced at
// 60 a second, takes mouse and keyboard from a command script on standard input, and prints what the
// screen shows.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Example {
	public static class Program {
		public static int Main(string[] args) {
			if (args.Length != 1) {
				Console.Error.WriteLine("usage: dotnet run --project example -- SCENE < script");
				return 2;
			}
			Runner runner = new Runner(args[0], true);
			// The game goes on between commands: while no line comes, frames run.
			BlockingCollection<string> lines = new BlockingCollection<string>();
			new Thread(() => {
				string read;
				while ((read = Console.ReadLine()) != null) { lines.Add(read); }
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();
			while (!lines.IsCompleted) {
				string line;
				if (lines.TryTake(out line, 1000 / 60)) { runner.Run(line); } else if (!lines.IsCompleted) { runner.Frames(1); }
			}
			runner.Quit();
			return 0;
		}
	}

	/// <summary>Runs a scene and the command-script words against it.</summary>
	public class Runner {
		readonly bool paced;
		readonly Stopwatch clock = Stopwatch.StartNew();
		long frames;

		public Runner(string scene, bool paced) {
			this.paced = paced;
			// A desktop has a Documents folder, where the scripts keep their maps.
			Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
			Prefabs.Build();
			Scene.builder = Scenes.Build;
			Scene.Reset();
			Scene.Load(scene);
		}

		public void Frames(int n) {
			for (int i = 0; i < n; i++) {
				Scene.Frame();
				frames++;
				if (paced) {
					long wait = frames * 1000 / 60 - clock.ElapsedMilliseconds;
					if (wait > 0) { Thread.Sleep((int)wait); }
				}
			}
		}

		/// <summary>One line of a command script.</summary>
		public void Run(string line) {
			string[] w = line.Trim().Split(' ', 2);
			string rest = w.Length > 1 ? w[1] : "";
			string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (w[0]) {
				case "": case "#": break;
				case "frames": Frames(int.Parse(a[0])); break;
				case "click": Input.MouseDown(F(a[0]), F(a[1]), 0); Frames(1); Input.MouseUp(F(a[0]), F(a[1]), 0); Frames(1); break;
				case "down": Input.MouseDown(F(a[0]), F(a[1]), a.Length > 2 ? int.Parse(a[2]) : 0); Frames(1); break;
				case "move": Input.MouseMove(F(a[0]), F(a[1])); Frames(1); break;
				case "up": Input.MouseUp(F(a[0]), F(a[1]), a.Length > 2 ? int.Parse(a[2]) : 0); Frames(1); break;
				case "key": Input.Press(Key(a[0])); Frames(1); Input.Release(Key(a[0])); Frames(1); break;
				case "hold": Input.Press(Key(a[0])); Frames(int.Parse(a[1])); Input.Release(Key(a[0])); break;
				case "type": foreach (char c in rest) { Input.Type(c); } Frames(1); break;
				case "scroll": Input.Scroll(F(a[0])); Frames(1); break;
				case "screen": Console.Write(Screen()); break;
				default: Console.WriteLine("unknown command: " + line); break;
			}
		}

		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

		/// <summary>What the last frame drew, and each TextMesh's text with its world position.</summary>
		public static string Screen() {
			StringWriter o = new StringWriter();
			o.WriteLine("screen " + Application.loadedLevelName + " frame " + Time.frameCount);
			foreach (string control in GUI.LastFrame) { o.WriteLine("  " + control); }
			foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh))) {
				o.WriteLine("  text \"" + t.text + "\" at " + t.transform.position);
			}
			foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType(typeof(AudioSource))) {
				o.WriteLine("  audio \"" + (a.clip == null ? "" : a.clip.name) + "\" volume " + a.volume.ToString("0.00"));
			}
			if (Camera.main != null) { o.WriteLine("  camera at " + Camera.main.transform.position); }
			// The world: the level's objects and the players, and how many wall tiles stand.
			int walls = 0;
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject))) {
				if (go.name.StartsWith("Center (")) { walls++; }
			}
			if (walls > 0) { o.WriteLine("  walls " + walls); }
			foreach (LevelObject lo in UnityEngine.Object.FindObjectsOfType(typeof(LevelObject))) {
				Renderer r = lo.GetComponent<Renderer>();
				string look = r == null ? "" : (r.enabled ? "" : " hidden") + (r.sharedMaterial.color.r == 1 && r.sharedMaterial.color.b == 1 ? "" : r.sharedMaterial.color.b == 1 ? " blue" : " red");
				bool placed = lo.transform.parent != null && lo.transform.parent.name == "Tile Container";
				o.WriteLine("  " + (placed ? "object" : "ghost") + " \"" + lo.levelObjectName + "\" tile (" + lo.tileCoordinateX + "," + lo.tileCoordinateY + ") at " + lo.transform.position + look);
			}
			foreach (global::Player p in UnityEngine.Object.FindObjectsOfType(typeof(global::Player))) {
				o.WriteLine("  player \"" + p.name + "\" at " + p.transform.position + " " + p.characterState);
			}
			return o.ToString();
		}

		public void Quit() { Scene.Quit(); }
	}
}
