/*
 * Exercises the level editor through clicks, drags, key holds and wheel turns, then checks the
 * Level's tiles, the saved map files and the screen text. Each test starts from a fresh
 * LevelEditor scene that has already run two frames. Toolbox and menu buttons are hit at fixed
 * pixels, and tiles through At.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The level editor as the example builds it, driven by mouse and keys.</summary>
public class EditorTests {
	readonly Play play = new Play("LevelEditor");
	Level level { get { return GameObject.Find("Level").GetComponent<Level>(); } }

	/// <summary>The pixel at the middle of a tile, with the camera where the scene puts it.</summary>
	static string At(int x, int y) { return (564 + 72 * x) + " " + (972 - 72 * y); }
	/// <summary>
	/// At puts tiles 72 pixels apart with y counted down the screen, so At(3, 0) is 780 972 and
	/// At(3, 1) is 780 900; the four tools below are pixels in the toolbox.
	/// </summary>
	const string Crusher = "click 1670 390", Block = "click 1670 300", TrapFloor = "click 1760 300", RemoveTool = "click 1734 245";

	public EditorTests() { play.Run("frames 2"); }

	string Name(int x, int y) {
		LevelObject lo = level.GetLevelObjectAtTile(x, y);
		return lo == null ? null : lo.levelObjectName;
	}

	[Fact]
	public void NewRebuildsA12By12Level() {
		// 142 65 is New: the crusher placed before it is gone, (3, 0) is bare floor again, and the
		// level is 12 by 12 with Start and Finish in the bottom corners.
		play.Run(Crusher, "click " + At(3, 0), "click 142 65", "frames 1");
		Assert.Equal(12, level.levelWidth);
		Assert.Equal(12, level.levelHeight);
		Assert.Equal("Start", Name(0, 0));
		Assert.Equal("Finish", Name(11, 0));
		Assert.Equal("Floor Plateau", Name(3, 0));
		Assert.Contains("walls 142", play.Screen());
	}

	[Fact]
	public void PlacingRemovesItsWallsAndPutsAFloorAbove() {
		// Clicking a floor tile puts the crusher on the tile above it, clears the walls behind
		// both tiles and lays a floor over the crusher.
		play.Run(Crusher, "click " + At(3, 0), "frames 1");
		Assert.Equal("Spiked crusher", Name(3, 1));
		Assert.Equal(3, level.GetLevelObjectAtTile(3, 1).tileCoordinateX);
		Assert.Null(level.wallTiles[3, 0]);
		Assert.Null(level.wallTiles[3, 1]);
		Assert.NotNull(level.wallTiles[3, 2]);
		Assert.Equal("Floor Plateau", Name(3, 2));
	}

	[Fact]
	public void ATrapFloorIsRefusedOnTheBottomRowAndOverABlock() {
		// The block lands on the clicked tile (5, 1), so a trap floor clicked at (5, 2) sits over
		// it and is refused, while (6, 2) takes one.
		play.Run(Block, "click " + At(5, 1), TrapFloor, "click " + At(2, 0), "click " + At(5, 2), "click " + At(6, 2), "frames 1");
		Assert.Equal("Floor Plateau", Name(2, 0));
		Assert.Null(Name(5, 2));
		Assert.Equal("Trap floor", Name(6, 2));
		// A refused drop ends the press: a later click on the toolbox, over tile (11,5) once the view has moved, places nothing.
		play.Run("click " + At(2, 0), "hold LeftArrow 60", "click 1700 600", "frames 1");
		Assert.Null(Name(11, 5));
	}

	[Fact]
	public void AnObjectIsPlacedOnlyWhereItFitsAndItsGhostSaysSo() {
		// The top row (3, 11) has no tile above it for the crusher, and (11, 0) holds Finish;
		// clicking (4, 1) puts the crusher at (4, 2).
		play.Run(Crusher, "click " + At(3, 0), "click " + At(3, 11), "click " + At(11, 0), "click " + At(4, 1), "frames 1");
		Assert.Null(Name(3, 11));
		Assert.Equal("Finish", Name(11, 0));
		Assert.Equal("Spiked crusher", Name(4, 2));
		Assert.Matches("ghost \"Spiked crusher\" .* blue", play.Run("move " + At(7, 5), "screen"));
		Assert.Matches("ghost \"Spiked crusher\" .* red", play.Run("move " + At(3, 0), "screen"));
	}

	[Fact]
	public void DragMovesAnObjectAndAFailedDropLeavesIt() {
		// The press lands on the floor under the crusher, and the release follows the same rule as
		// a click: the crusher ends up one tile above the release tile.
		play.Run(Crusher, "click " + At(3, 0), "down " + At(3, 0), "move " + At(6, 0), "up " + At(6, 0), "frames 1");
		Assert.Equal("Floor Plateau", Name(3, 0));
		Assert.Equal("Spiked crusher", Name(6, 1));
		play.Run("down " + At(6, 0), "move " + At(6, 11), "up " + At(6, 11), "frames 1");
		Assert.Equal("Spiked crusher", Name(6, 0));
		Assert.Null(Name(6, 11));
		play.Run("down " + At(6, 0), "move " + At(6, 1), "up " + At(6, 1), "frames 1");
		Assert.Equal("Floor Plateau", Name(6, 0));
		Assert.Equal("Spiked crusher", Name(6, 2));
	}

	[Fact]
	public void TheRemoveToolDeletesAnObjectButNotTheStartFinishOrBottomFloor() {
		// The remove tool takes away the crusher at (3, 1) together with the floor laid over it
		// and brings its wall back; Start, Finish and the bottom floor at (5, 0) survive their
		// clicks.
		play.Run(Crusher, "click " + At(3, 0), RemoveTool, "click " + At(3, 1), "click " + At(0, 0), "click " + At(11, 0), "click " + At(5, 0), "frames 1");
		Assert.Equal("Floor Plateau", Name(3, 0));
		Assert.NotNull(level.wallTiles[3, 1]);
		Assert.Null(Name(3, 2));
		Assert.Equal("Start", Name(0, 0));
		Assert.Equal("Finish", Name(11, 0));
		Assert.Equal("Floor Plateau", Name(5, 0));
	}

	void SaveAs(string name, string button) {
		// 337 65 opens the save dialog and 1000 510 is its name field; nine Backspaces clear what
		// is already there.
		play.Run("click 337 65", "click 1000 510");
		for (int i = 0; i < 9; i++) { play.Run("key Backspace"); }
		play.Run("type " + name, button, "frames 1");
	}

	[Fact]
	public void SaveAndSaveAltWriteTheMapFile() {
		play.Run(Crusher, "click " + At(3, 0));
		SaveAs("Plain", "click 820 545");
		SaveAs("Alt", "click 930 545");
		LevelData plain = LevelData.LoadLevel(File.ReadAllText(play.MapFile("Plain")));
		LevelData alt = LevelData.LoadLevel(File.ReadAllText(play.MapFile("Alt")));
		// Both files keep the crusher as core piece 7 at (3, 0) and Start as 1, but they differ in
		// wall pieces: 0 at (5, 5) in the plain save and 1 in the Alt one.
		Assert.Equal(7, plain.corePieces[3, 0]);
		Assert.Equal(1, plain.corePieces[0, 0]);
		Assert.Equal(3, plain.corePieces[3, 2]);
		Assert.Equal(0, plain.wallPieces[5, 5]);
		Assert.Equal(7, alt.corePieces[3, 0]);
		Assert.Equal(1, alt.wallPieces[5, 5]);
		Assert.Equal(0, alt.wallPieces[3, 1]);
		Assert.Equal(1, alt.floorTiles[3, 2]);
		// Save Alt is drawn only while the save dialog is open, and 1100 545 closes it.
		Assert.DoesNotContain("\"Save Alt\"", play.Screen());
		Assert.Contains("\"Save Alt\"", play.Run("click 337 65", "frames 1", "screen"));
		Assert.DoesNotContain("\"Save Alt\"", play.Run("click 1100 545", "frames 1", "screen"));
	}

	[Fact]
	public void LoadListsTheMapsAndRebuildsOne() {
		play.Run(Block, "click " + At(6, 3));
		SaveAs("Listed", "click 820 545");
		play.Run("click 142 65", "frames 1");
		Assert.Null(Name(6, 3));
		string listed = play.Run("click 523 65", "frames 1", "screen");
		Assert.Contains("\"Listed\"", listed);
		// 1080 240 closes the list without loading anything; the Listed entry is then clicked
		// using the list text captured earlier, and New had removed the block, so the block's
		// return proves the load.
		play.Run("click 1080 240", "frames 1");
		Assert.DoesNotContain("texture=btn_close", play.Screen());
		play.Run("click 523 65", "frames 1", Play.ClickOn(listed, "Listed"), "frames 2");
		Assert.Equal("Floor Block", Name(6, 3));
		Assert.Null(Name(6, 4));
		Assert.DoesNotContain("texture=btn_close", play.Screen());
	}

	[Fact]
	public void TheCameraMovesByKeysDragAndWheelWithinItsDepth() {
		Vector3 start = Camera.main.transform.position;
		play.Run("hold A 30");
		Assert.True(Camera.main.transform.position.x > start.x + 4);
		play.Run("hold UpArrow 30");
		Assert.True(Camera.main.transform.position.y > start.y + 4);
		Vector3 before = Camera.main.transform.position;
		play.Run("down 900 500 1", "move 950 500", "up 950 500 1");
		Assert.True(Camera.main.transform.position.x > before.x);
		// Each wheel step moves the camera 5 along z, to 15 and then 10; nine steps back would
		// reach 55, so 50 is the far end of its range.
		play.Run("scroll 1");
		Assert.Equal(15, Camera.main.transform.position.z, 3);
		play.Run("scroll 1");
		Assert.Equal(10, Camera.main.transform.position.z, 3);
		play.Run("scroll -9");
		Assert.Equal(50, Camera.main.transform.position.z, 3);
	}

	[Fact]
	public void PlaySpawnsThePlayerAtTheStartStopRemovesItAndExitLeaves() {
		Vector3 camera = Camera.main.transform.position;
		// 1583 65 toggles play: the first press spawns the player at the start's spawn point and
		// hides the ghost, and the second removes the player and puts the camera back; 1781 65
		// leaves for the main menu.
		play.Run(Crusher, "click 1583 65", "frames 1");
		Player player = (Player)Object.FindObjectsOfType(typeof(Player))[0];
		Assert.Equal(level.startArea.spawnLocation.position, player.transform.position);
		Assert.DoesNotContain("ghost", play.Screen());
		play.Run("frames 30", "click 1583 65", "frames 1");
		Assert.Contains("ghost \"Spiked crusher\"", play.Screen());
		Assert.Empty(Object.FindObjectsOfType(typeof(Player)));
		Assert.Equal(camera, Camera.main.transform.position);
		Assert.Contains("scene MainMenu", play.Run("click 1781 65", "frames 1"));
	}
}
