/*
 * Drives whole networked matches from start to end. The test process runs the host, Ann, through
 * Play, and each Peer is a separate game process fed commands over standard input. Play's
 * constructor writes three maps into the editor's map folder before the lobby starts, so players
 * can pick them by name. Each test calls HostAsAnn, then Join for each peer, then AnnPicks. It
 * then waits on printed text and screen dumps, and Peer.Until advances the host's frames while a
 * peer catches up.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A whole match: the test hosts as Ann, a second copy of the game joins as Bob.</summary>
public class MatchTests {
	const string Surrender = "click 60 25";
	/// <summary>
	/// Twelve Backspace presses remove up to twelve characters of prefilled text before a name is
	/// typed, and one shared array serves both Run and Send.
	/// </summary>
	static readonly string[] clear = Enumerable.Repeat("key Backspace", 12).ToArray();
	/// <summary>
	/// xUnit creates a new instance for each test, so every test gets its own Play with a fresh
	/// HOME folder and these three maps.
	/// </summary>
	readonly Play play = new Play("NewLobby", Map("Plain", -1), Map("Spikes", 1), Map("Broken", -1, 50));

	/// <summary>A map with a crusher on the bottom row, if crusherAt is a column; a core piece of any other id stands at (5,1).</summary>
	static LevelData Map(string name, int crusherAt, int piece = 0) {
		LevelData data = new LevelData(name, 12, 12);
		data.corePieces[0, 0] = 1;
		data.corePieces[11, 0] = 2;
		// Columns 1 to 10 of row 0 get id 3 unless the column equals crusherAt. A value of -1
		// matches no column, so "Plain" and "Broken" have no 7, while "Spikes" gets one at column
		// 1.
		for (int x = 1; x < 11; x++) { data.corePieces[x, 0] = x == crusherAt ? 7 : 3; }
		data.corePieces[5, 1] = piece;
		return data;
	}

	void HostAsAnn() {
		play.Run("frames 2", "click 900 660", "click 1100 610");
		play.Run(clear);
		play.Run("type Ann", "click 1300 960", "frames 2");
	}

	/// <summary>The peer joins Ann's server from the list; gives the lobby it then shows.</summary>
	string Join(Peer peer, string name) {
		peer.Send("frames 2", "click 900 770", "click 950 80");
		peer.Send(clear);
		peer.Send("type " + name);
		peer.Expect(play, "\"Ann's server\"");
		peer.Send("click 700 160", "click 1350 448");
		// Expect returns only what the peer printed after this call began, which is the lobby
		// screen that callers pass to Play.ClickOn.
		return peer.Expect(play, "\"Spikes\"");
	}

	/// <summary>Ann picks her map, then waits until every player has one and Start is ready.</summary>
	void AnnPicks(string map) {
		play.Run(Play.ClickOn(play.Screen(), map));
		// Checks the host's own screen and runs one host frame between checks, until the start
		// button texture appears.
		Peer.Until(play, () => play.Screen().Contains("texture=btn_start\n"), "every map picked");
	}

	[Fact]
	public void TwoPlayersPlayBothMapsAndComeBackToTheLobby() {
		HostAsAnn();
		using (Peer bob = new Peer(play, "NewLobby")) {
			bob.Send(Play.ClickOn(Join(bob, "Bob"), "Spikes"));
			AnnPicks("Plain");
			// The mark is taken before Start is clicked, so the later Expect still counts a floor
			// title that the peer printed before that Expect call.
			int started = bob.Mark;
			play.Run("click 1300 960", "frames 3");

			Assert.Contains("\"Floor 1 of 2\"", play.Screen());
			Assert.Contains("\"Ann\" color", play.Screen());
			bob.Expect(play, "\"Floor 1 of 2\"", started);
			Peer.Until(play, () => play.Screen().Contains("text \"Bob\" at (0.0, 2.4, 0.0)"), "Bob's label at the start");
			play.Run("hold Tab 2");
			// After Tab is held, exactly three screen lines must show a dash label.
			Assert.Equal(3, play.Screen().Split('\n').Count(l => l.Contains(": -\" style=label")));

			bob.Send(Surrender);
			play.Run("hold RightArrow 280");
			// Bob surrenders while Ann runs right, and the host log must report that everyone
			// finished before the next map loads.
			Peer.Until(play, () => play.output.ToString().Contains("Everyone finished, load next level"), "everyone finished");
			Assert.Contains("Player finished: Ann", play.output.ToString());
			Assert.Contains("Player finished: Bob", play.output.ToString());
			play.Run("frames 60");
			Assert.Contains("camera at (-11.0, 19.0, 42.0)", play.Screen());
			Assert.Contains("\"Fastest: Ann\"", play.Screen());
			bob.Expect(play, "\"Fastest: Ann\"");

			Peer.Until(play, () => play.Screen().Contains("\"Floor 2 of 2\""), "the second map");
			bob.Expect(play, "\"Floor 2 of 2\"");
			// Bob's own pick, "Spikes", is the second floor.
			bob.Expect(play, "camera at (-0.0, 3.2, 12.0)");
			bob.Send("hold RightArrow 60");
			// Spikes has its crusher at column 1, so Bob meets it by running right, and the host
			// then shows the death notice.
			Peer.Until(play, () => play.Screen().Contains("texture=icon_Spiked_crusher"), "Bob's death notice");
			Assert.Contains("\"Bob\" style=label", play.Screen());
			play.Run("frames 250");
			// After 250 more host frames the notice must be gone.
			Assert.DoesNotContain("texture=icon_Spiked_crusher", play.Screen());

			// The mark is taken before either surrender, so the lobby scene line the peer prints
			// while the host waits still matches.
			int mark = bob.Mark;
			bob.Send("frames 200", Surrender);
			play.Run(Surrender);
			Peer.Until(play, () => play.output.ToString().Contains("Game completed"), "the end of the game");
			Peer.Until(play, () => Application.loadedLevelName == "NewLobby", "the lobby");
			bob.Expect(play, "scene NewLobby", mark);
			play.Run("frames 5");
			Assert.Contains("\"Bob\" style=label", play.Screen());
			Assert.DoesNotContain("icon_checker", play.Screen());
		}
	}

	[Fact]
	public void AMapThatFailsToLoadSendsEveryoneBackToTheLobby() {
		HostAsAnn();
		using (Peer bob = new Peer(play, "NewLobby")) {
			bob.Send(Play.ClickOn(Join(bob, "Bob"), "Plain"));
			AnnPicks("Broken");
			int mark = bob.Mark;
			// Run returns only the text printed by these commands, so the scene switch must appear
			// within this one frame, before the return to the lobby.
			Assert.Contains("scene NewMultiplayerLevel", play.Run("click 1300 960", "frames 1"));
			Peer.Until(play, () => Application.loadedLevelName == "NewLobby", "the lobby");
			bob.Expect(play, "scene NewLobby", mark);
			// Loading "Broken", whose piece at (5,1) has id 50, must print no exception on the
			// host.
			Assert.DoesNotContain("Exception", play.output.ToString());
		}
	}

	[Fact]
	public void AKillCountsForTheMapsAuthorAfterAPlayerJoinsAgain() {
		HostAsAnn();
		using (Peer bob = new Peer(play, "NewLobby"))
		using (Peer cid = new Peer(play, "NewLobby")) {
			Join(bob, "Bob");
			cid.Send(Play.ClickOn(Join(cid, "Cid"), "Spikes"));
			// Bob leaves and joins again, so the host holds him after Cid, where he was before.
			bob.Send("click 600 970", "frames 2", "click 900 770");
			bob.Expect(play, "\"Ann's server\"");
			bob.Send("click 700 160", "click 1350 448");
			// After rejoining, Bob picks "Plain" from the lobby screen he is shown.
			bob.Send(Play.ClickOn(bob.Expect(play, "\"Spikes\""), "Plain"));
			AnnPicks("Plain");
			play.Run("click 1300 960", "frames 3");
			// Three players picked maps, so the match has three floors.
			bob.Expect(play, "\"Floor 1 of 3\"");
			cid.Expect(play, "\"Floor 1 of 3\"");
			play.Run("click 170 25", "frames 3");
			Assert.Contains("\"Cid\" color", play.Screen());
			// Floor 2 is Cid's "Spikes", so Bob's crusher death there is counted in Cid's round.
			bob.Expect(play, "\"Floor 2 of 3\"");
			bob.Send("hold RightArrow 60");
			Peer.Until(play, () => play.Screen().Contains("texture=icon_Spiked_crusher"), "Bob's death notice");
			bob.Send(Surrender);
			cid.Send(Surrender);
			play.Run(Surrender);
			Peer.Until(play, () => play.Screen().Contains("\"Most kills: "), "the scores");
			// Cid made the map where Bob died, so Cid must lead the kills.
			Assert.Contains("\"Most kills: Cid\"", play.Screen());
		}
	}
}
