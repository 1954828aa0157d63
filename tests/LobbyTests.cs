/*
 * Plays the NewLobby scene from both sides: the test hosts as Ann by clicking and typing through
 * Play, and a Peer copy joins as Bob. The tests cover finding the host on the server list, a
 * refused password, chat, the master list entry, and the music that carries over from one scene to
 * the next.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The NewLobby scene between the test, which hosts, and a second copy of the game.</summary>
public class LobbyTests {
	/// <summary>
	/// HostServer and Start hit the same pixel on successive screens.
	/// </summary>
	const string Host = "click 900 660", Join = "click 900 770", Back = "click 600 970", HostServer = "click 1300 960", Start = "click 1300 960";
	const string FirstMap = "click 1100 665", FirstServer = "click 700 160", ListConnect = "click 1350 448", ManualConnect = "click 1350 970";
	static readonly string[] Clear = Enumerable.Repeat("key Backspace", 12).ToArray();

	readonly Play play = new Play("NewLobby", new LevelData("Ruins", 12, 12));

	/// <summary>Hosts as Ann, with a server name and a password typed in when they are given.</summary>
	void HostAsAnn(string password, string serverName = null) {
		// 1100 610 is the nickname field; the server name and password fields below it are filled
		// only when a value is given.
		play.Run("frames 2", Host, "click 1100 610");
		play.Run(Clear);
		play.Run("type Ann");
		if (serverName != null) { play.Run(Nickname("1100 700", serverName)); }
		if (password != null) { play.Run("click 1100 790", "type " + password); }
		play.Run(HostServer, "frames 2");
	}
	/// <summary>
	/// Clicks a text field, clears it with twelve Backspaces and types the text; it also serves the
	/// address and password fields.
	/// </summary>
	static string[] Nickname(string at, string name) {
		return new string[] { "click " + at }.Concat(Clear).Concat(new[] { "type " + name }).ToArray();
	}

	[Fact]
	public void AJoinerFoundOnTheListMeetsTheHostAndBothStartTheMatch() {
		HostAsAnn(null, "Ann's castle");
		Assert.Contains("\"Ann\" style=label color=", play.Screen());
		using (Peer bob = new Peer(play, "NewLobby")) {
			bob.Send("frames 2", Join);
			bob.Send(Nickname("950 80", "Bob"));
			bob.Expect(play, "\"Ann's castle\"");
			bob.Send(FirstServer, ListConnect);
			// Each side draws its own name in a colour starting at 0.49 and the other player's
			// name in black, so these checks find both Bob and Ann on both screens.
			string lobby = bob.Expect(play, "\"Bob\" style=label color=RGBA(0.49");
			Assert.Contains("\"Ann\" style=label color=RGBA(0.00, 0.00, 0.00", lobby.Substring(lobby.LastIndexOf("screen ")));
			Peer.Until(play, () => play.Screen().Contains("\"Bob\" style=label color=RGBA(0.00"), "Bob in Ann's lobby");
			Assert.Contains("\"Ann\" style=label color=RGBA(0.49", play.Screen());

			play.Run(FirstMap, "frames 2");
			// Start is drawn as a tinted texture until both players have picked a map, and then as
			// a button, with a checker icon for each player.
			Assert.Contains("texture (1170,920,360,100) texture=btn_start tint=", play.Screen());
			bob.Send(FirstMap);
			bob.Expect(play, "texture=icon_checker");
			Peer.Until(play, () => play.Screen().Contains("button (1170,920,360,100) texture=btn_start"), "the host's Start");
			Assert.Equal(2, play.Screen().Split('\n').Count(l => l.Contains("icon_checker")));

			int mark = bob.Mark;
			Assert.Contains("scene NewMultiplayerLevel", play.Run(Start, "frames 1"));
			bob.Expect(play, "scene NewMultiplayerLevel", mark);
		}
	}

	[Fact]
	public void AWrongPasswordIsRefusedAndChatReachesBoth() {
		HostAsAnn("secret");
		using (Peer bob = new Peer(play, "NewLobby")) {
			bob.Send("frames 2", Join);
			bob.Send(Nickname("950 640", "Bob"));
			bob.Send(Nickname("950 738", "127.0.0.1"));
			int mark = bob.Mark;
			bob.Send("click 950 846", "type wrong", ManualConnect);
			// The refusal comes before the host ever holds a connection.
			bob.Expect(play, "Failed to connect: InvalidPassword", mark);
			Assert.Empty(Network.connections);
			bob.Send(Nickname("950 846", "secret"));
			bob.Send(ManualConnect);
			bob.Expect(play, "\"Bob\" style=label");

			// Return opens Bob's chat and T opens Ann's; each message shows on both screens with
			// its sender in brackets.
			bob.Send("key Return", "type hello", "key Return");
			Peer.Until(play, () => play.Screen().Contains("\"[Bob] hello\""), "Bob's message at Ann");
			bob.Expect(play, "\"[Bob] hello\"");
			play.Run("key T", "type hi", "key Return", "frames 1");
			bob.Expect(play, "\"[Ann] hi\"");
		}
	}

	[Fact]
	public void TheMasterListShowsAHostUntilItStops() {
		HostAsAnn("secret");
		ServerList list = GameObject.Find("ServerList").GetComponent<ServerList>();
		list.Refresh();
		play.Run("frames 2");
		HostData host = list.hostData.Single(h => h.port == 25000);
		// No server name was typed, so the list shows a name built from the nickname.
		Assert.Equal("Ann's server", host.gameName);
		Assert.Equal("127.0.0.1", host.ip[0]);
		Assert.True(host.passwordProtected);
		// Back stops hosting, so the next refresh no longer lists port 25000.
		play.Run(Back, "frames 2");
		Assert.False(Network.isServer);
		list.Refresh();
		play.Run("frames 2");
		Assert.DoesNotContain(list.hostData, h => h.port == 25000);
	}

	int Music() { return Object.FindObjectsOfType(typeof(LevelAudio)).Length; }

	[Fact]
	public void TheMusicFadesInStaysAsOneCopyAndGoesOutsideTheLobbyAndMatch() {
		play.Run("frames 50");
		// After 50 frames the music is still fading in, at about half volume.
		Assert.InRange(GameObject.Find("Music").GetComponent<AudioSource>().volume, 0.4f, 0.6f);
		HostAsAnn(null);
		play.Run(FirstMap, Start, "frames 5");
		Assert.Equal("NewMultiplayerLevel", Application.loadedLevelName);
		Assert.Equal(1, Music());
		play.Run("click 1750 25", "frames 5");
		Assert.Equal("NewLobby", Application.loadedLevelName);
		Assert.Equal(1, Music());
		Assert.True(((LevelAudio)Object.FindObjectsOfType(typeof(LevelAudio))[0]).audio.volume > 0.9f);
		play.Run(Back, "frames 2", "click 900 860", "frames 50");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		float volume = 1;
		// Reads the volume each frame while the single music object lasts, for at most 100 frames;
		// the last reading must be 0, so the music has faded out fully before it goes.
		for (int i = 0; i < 100 && Music() == 1; i++) {
			volume = GameObject.Find("Music").GetComponent<AudioSource>().volume;
			play.Run("frames 1");
		}
		Assert.Equal(0, Music());
		Assert.Equal(0f, volume);
	}
}
