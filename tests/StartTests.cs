/*
 * Starts the lobby on its own, with no peer, and checks the screens and printed output before and
 * after single clicks.
 */
using Xunit;

public class StartTests {
	[Fact]
	public void HostButtonLeadsToTheCreateServerScreen() {
		Play play = new Play("NewLobby");
		string before = play.Run("frames 2", "screen");
		Assert.Contains("texture=btn_join", before);
		Assert.Contains("\"Build 1.0\"", before);
		Assert.DoesNotContain("textfield", before);

		string after = play.Run("click 900 660", "frames 2", "screen");
		// The host screen arrives prefilled with a player name, a server name and a port.
		Assert.Contains("textfield (924,578,356,68) \"Player\"", after);
		Assert.Contains("\"Player's server\"", after);
		Assert.Contains("\"25000\"", after);
		Assert.DoesNotContain("texture=btn_join", after);
	}

	[Fact]
	public void ALinkOpensItsAddressAndBackGoesToTheMainMenu() {
		Play play = new Play("NewLobby");
		Assert.Contains("open https://", play.Run("frames 1", "click 52 1022"));
		Assert.Contains("scene MainMenu", play.Run("click 900 860", "frames 1"));
	}
}
