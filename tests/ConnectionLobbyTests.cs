/*
 * Drives the lobby scene the way a user would, with clicks at fixed screen pixels, typed text and
 * key presses passed to Play, while Peer runs a second copy of the game that joins the test's
 * host. The first test checks that both sides send their levels, that a third copy is turned away,
 * and that starting builds the host's level on both. The second walks Back through the screens to
 * the main menu.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>ConnectionGUI's own lobby: the test hosts, a second copy of the game joins, and both go to MultiplayerTest.</summary>
public class ConnectionLobbyTests {
	/// <summary>
	/// Connect and Start hit the same pixel because the button sits in one spot on both screens.
	/// </summary>
	const string Host = "click 960 619", Join = "click 960 717", Connect = "click 1392 970", Start = "click 1392 970", Back = "click 528 970", Port = "click 1344 710";
	/// <summary>
	/// The two levels differ in one core piece, so the Floor Block found at tile (5,3) after the
	/// start shows that the host's level was built.
	/// </summary>
	static readonly LevelData client = new LevelData("ClientMap", 12, 12), host = new LevelData("HostMap", 12, 12);
	static ConnectionLobbyTests() {
		client.corePieces[0, 0] = 1;
		host.corePieces[5, 3] = 4;
	}
	readonly Play play = new Play("Lobby", client, host);

	/// <summary>Joins the host on port 25001, with 127.0.0.1 typed into the address field.</summary>
	static void JoinOn25001(Peer peer) {
		peer.Send("frames 2", Join, "click 931 710");
		peer.Send(Enumerable.Repeat("key Backspace", 12).ToArray());
		// A Backspace and a 1 on the port field, the same keys the host types, give port 25001,
		// matching the address the host shows.
		peer.Send("type 127.0.0.1", Port, "key Backspace", "type 1", Connect);
	}

	[Fact]
	public void HostAndClientSendTheirLevelsAndStartTheHostsLevelOnBoth() {
		play.Run("frames 2", Host, Port, "key Backspace", "type 1", Connect, "frames 2");
		Assert.Contains("\"IP Adress: 127.0.0.1:25001\"", play.Screen());
		Assert.Contains("\"-\"", play.Screen());
		using (Peer peer = new Peer(play, "Lobby")) {
			JoinOn25001(peer);
			string lobby = peer.Expect(play, "\"Host\"");
			Peer.Until(play, () => play.Screen().Contains("\"Client1(Without level)\""), "the client in the host's lobby");
			using (Peer third = new Peer(play, "Lobby")) {
				// The lobby already holds one client, so this third copy is refused.
				JoinOn25001(third);
				third.Expect(play, "Failed to connect: TooManyConnectedPlayers");
			}
			Assert.Contains("\"Client1(Without level)\"", play.Run("frames 2", "screen"));

			// The map button is found in the peer's own screen text, and Start then sends the
			// chosen level to the host.
			peer.Send(Play.ClickOn(lobby, "ClientMap.txt"), Start);
			Peer.Until(play, () => play.Screen().Contains("\"Client1(With level)\""), "the client's level");
			Assert.Equal(client.WriteLevel(), ConnectionGUI.clientLevelData);

			int mark = peer.Mark;
			play.Run(Play.ClickOn(play.Screen(), "HostMap.txt"), Start, "frames 3");
			Assert.Equal("MultiplayerTest", Application.loadedLevelName);
			Assert.Equal("Floor Block", GameObject.Find("Level").GetComponent<Level>().levelObjectTiles[5, 3].levelObjectName);
			Assert.Null(GameObject.Find("ConnectionGUI"));
			peer.Expect(play, "scene MultiplayerTest", mark);
			Peer.Until(play, () => Object.FindObjectsOfType(typeof(Player)).Length == 2, "both players");
			string screen = peer.Expect(play, "player \"Player(Clone)\" at (0.0, 0.2, 0.0)");
			Assert.Contains("player \"Player AllocatedID: 100001\" at (0.0, 0.2, 0.0)", screen);
		}
	}

	[Fact]
	public void BackGoesBackAScreenAndFromTheFirstToTheMainMenu() {
		play.Run("frames 2", Host, Connect, "frames 2");
		Assert.True(Network.isServer);
		// Four spare copies of the host's level, added to the two maps, give six entries: enough
		// that the list has to scroll.
		for (int i = 0; i < 4; i++) { File.WriteAllText(play.MapFile("HostMap").Replace("HostMap", "Spare" + i), host.WriteLevel()); }
		play.Run("move 1207 766", "scroll 10", "frames 1");
		string lastMap = play.Screen().Split('\n').Last(l => l.Contains("style=LevelButton"));
		int[] r = Play.Rect(lastMap);
		Assert.True(r[1] + r[3] <= 689 + 155, "the last of six maps scrolls into the list: " + lastMap);
		play.Run(Back, "frames 2");
		Assert.False(Network.isServer);
		Assert.Contains("style=ConnectButton", play.Screen());
		play.Run(Back, "frames 1");
		Assert.Contains("style=HostButton", play.Screen());
		Assert.Contains("scene MainMenu", play.Run("click 960 816", "frames 2"));
	}
}
