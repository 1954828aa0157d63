using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>A second copy of the game: the example started as its own process, fed a command script line by line.</summary>
public class Peer : IDisposable {
	readonly Process process;
	readonly StringBuilder output = new StringBuilder();

	public Peer(Play play, string scene) {
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "Example.dll " + scene) {
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		info.Environment["HOME"] = play.Home;
		process = Process.Start(info);
		process.OutputDataReceived += (sender, e) => { lock (output) { output.AppendLine(e.Data); } };
		process.BeginOutputReadLine();
	}

	public string Output { get { lock (output) { return output.ToString(); } } }

	public void Send(params string[] lines) {
		foreach (string line in lines) { process.StandardInput.WriteLine(line); }
		process.StandardInput.Flush();
	}

	/// <summary>Runs the test's own frames until the condition holds; fails after 30 seconds.</summary>
	public static void Until(Play play, Func<bool> condition, string what) {
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition()) {
			Assert.True(clock.Elapsed.TotalSeconds < 30, "timed out waiting for " + what);
			play.Run("frames 1");
			Thread.Sleep(10);
		}
	}

	/// <summary>Where the output ends now: what is printed after it counts for Expect.</summary>
	public int Mark { get { return Output.Length; } }

	/// <summary>Waits until the peer prints the text after the mark (by default, from now), asking for its screen now and then.</summary>
	public string Expect(Play play, string text, int from = -1) {
		int n = 0;
		if (from < 0) { from = Output.Length; }
		try {
			Until(play, () => {
				if (n++ % 20 == 0) { Send("screen"); }
				return Output.Substring(from).Contains(text);
			}, text);
		} catch (Exception) {
			string all = Output;
			string said = string.Join("\n", all.Split('\n').Where(l => !l.StartsWith("  ") && !l.StartsWith("screen ")));
			throw new Exception("the peer printed:\n" + said + "\nand showed last:\n" + all.Substring(Math.Max(0, all.Length - 2000)));
		}
		return Output.Substring(from);
	}

	public void Dispose() {
		try {
			process.StandardInput.Close();
			if (!process.WaitForExit(10000)) { process.Kill(); }
		} catch (Exception) { }
	}
}
