/*
 * Checks that LevelData text survives a write and a load, and that text it cannot read gives the
 * blank level.
 */
using Xunit;

public class LevelDataTests {
	[Fact]
	public void WriteAndLoadRoundTrip() {
		LevelData data = new LevelData("Tower", 3, 2);
		data.wallPieces[0, 0] = 1;
		data.corePieces[2, 1] = 7;
		data.floorTiles[1, 0] = 1;
		data.wallDecorations[2, 0] = 2;
		data.floorDecorations[0, 1] = 3;
		string text = data.WriteLevel();
		// Cells run along x within a row with five numbers each: wall first, floor third, wall
		// decoration fourth; wallPieces[0,0] = 1 makes the first cell 1,0,0,0,0.
		Assert.StartsWith("v1,Tower,3,2:1,0,0,0,0;0,0,1,0,0;0,0,0,2,0;", text);

		LevelData loaded = LevelData.LoadLevel(text);
		Assert.Equal("Tower", loaded.levelName);
		Assert.Equal(3, loaded.levelWidth);
		Assert.Equal(2, loaded.levelHeight);
		Assert.Equal(7, loaded.corePieces[2, 1]);
		Assert.Equal(3, loaded.floorDecorations[0, 1]);
		Assert.Equal(text, loaded.WriteLevel());
	}

	[Theory]
	[InlineData(null)]
	[InlineData("")]
	[InlineData("no level here")]
	[InlineData("v2,Old,1,1:0,0,0,0,0")]
	[InlineData("v1,Short,1,1")]
	[InlineData("v1,Big,2,2:0,0,0,0,0")]
	[InlineData("v1,Cells,1,1:0,0,0")]
	public void ForeignOrMisSizedTextGivesTheBlankLevel(string text) {
		// The cases fail in different ways: no text, no header, the wrong version, no cells, one
		// cell for a 2 by 2 size, or three numbers in a cell.
		LevelData loaded = LevelData.LoadLevel(text);
		Assert.Equal("New", loaded.levelName);
		Assert.Equal(12, loaded.levelWidth);
		Assert.Equal(12, loaded.levelHeight);
	}
}
