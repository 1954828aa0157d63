/*
 * Drives LevelLoader directly in the editor scene: objects placed by name are saved in both
 * formats and loaded back, and a core piece that matches no type makes Load fail.
 */
using UnityEngine;
using Xunit;

public class LevelLoaderTests {
	readonly Play play = new Play("LevelEditor");
	LevelLoader loader { get { return GameObject.Find("LevelLoader").GetComponent<LevelLoader>(); } }
	Level level { get { return loader.level; } }

	public LevelLoaderTests() { play.Run("frames 2"); }

	void Place(string type, int x, int y) {
		LevelObject prefab = loader.levelObjects[loader.GetIndexOfTrapWithName(type)];
		// A fresh clone of the named prefab is placed, so the loader's own prefab is never put on
		// a tile.
		level.PlaceObjectAtTile(x, y, ((GameObject)Object.Instantiate(prefab.gameObject)).GetComponent<LevelObject>());
	}

	[Fact]
	public void SaveAndSaveAltLoadBackAlike() {
		Place("Crushing boulder", 3, 0);
		Place("Floor Block", 7, 4);
		play.Run("frames 1");
		string saved = loader.Save(false);
		string alt = loader.Save(true);
		// The two formats give different text, yet loading either one and then saving plainly
		// gives the same text.
		Assert.NotEqual(saved, alt);

		Assert.True(loader.Load(saved));
		play.Run("frames 1");
		Assert.Equal("Crushing boulder", level.levelObjectTiles[3, 0].levelObjectName);
		Assert.Equal("Floor Block", level.levelObjectTiles[7, 4].levelObjectName);
		Assert.Equal(saved, loader.Save(false));

		Assert.True(loader.Load(alt));
		play.Run("frames 1");
		Assert.Equal(saved, loader.Save(false));
	}

	[Fact]
	public void ACorePieceThatNoTypeHasFailsTheLoad() {
		LevelData data = new LevelData("Odd", 12, 12);
		// A value above the number of types names none of them.
		data.corePieces[4, 4] = loader.levelObjects.Length + 1;
		Assert.False(loader.Load(data.WriteLevel()));
		Assert.Equal(-1, loader.GetIndexOfTrapWithName("Lava moat"));
		Assert.Equal(6, loader.GetIndexOfTrapWithName("Spiked crusher"));
	}
}
