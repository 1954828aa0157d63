/*
 * Calls NewLevelLoader and MenuBarGUI.Draw directly, using hand-built objects instead of scene
 * content. MakeLoader assembles a loader from empty GameObjects whose children are named and
 * ordered to match the fields set through GetChild. The loader test builds a random level and a
 * saved one, then checks tile counts, chosen prefabs and tile lookups. The menu test hosts Draw in
 * an OnGUI component and feeds it clicks through a Play runner.
 */
using UnityEngine;
using Xunit;

/// <summary>The public calls that no scene makes: NewLevelLoader and MenuBarGUI.Draw.</summary>
public class PublicCallsTests {
	/// <summary>
	/// Children are added in the given order, so GetChild(i) returns the i-th name, and MakeLoader
	/// relies on that.
	/// </summary>
	static GameObject Prefab(string name, params string[] children) {
		GameObject go = new GameObject(name);
		foreach (string child in children) { new GameObject(child).transform.parent = go.transform; }
		return go;
	}

	NewLevelLoader MakeLoader() {
		NewLevelLoader loader = new GameObject("NewLevelLoader").AddComponent<NewLevelLoader>();
		NewLevel level = Prefab("NewLevel", "Outer Walls", "Tiles").AddComponent<NewLevel>();
		level.outerWalls = level.transform.GetChild(0).gameObject;
		level.levelTiles = level.transform.GetChild(1).gameObject;
		loader.levelPrefab = Scene.MakePrefab(level);
		LevelTile tile = Prefab("LevelTile", "Floor", "FloorDeco", "Wall", "WallDeco", "Core").AddComponent<LevelTile>();
		tile.floorTile = tile.transform.GetChild(0).gameObject;
		tile.floorDecoration = tile.transform.GetChild(1).gameObject;
		tile.wallTile = tile.transform.GetChild(2).gameObject;
		tile.wallDecoration = tile.transform.GetChild(3).gameObject;
		tile.corePiece = tile.transform.GetChild(4).gameObject;
		loader.levelTilePrefab = Scene.MakePrefab(tile);
		loader.sideWalls = new GameObject[] { Scene.MakePrefab(Prefab("Side")) };
		loader.topCenter = Scene.MakePrefab(Prefab("TopCenter"));
		loader.topSide = Scene.MakePrefab(Prefab("TopSide"));
		loader.bottomPieces = new GameObject[] { Scene.MakePrefab(Prefab("Bottom")) };
		// The two wall entries carry weights 1 and 3, and a stored wall id of 2 selects the second
		// one, WallB.
		loader.wallPieces = new RandomSelection[] { new RandomSelection { distribution = 1, prefab = Scene.MakePrefab(Prefab("WallA")) }, new RandomSelection { distribution = 3, prefab = Scene.MakePrefab(Prefab("WallB")) } };
		loader.wallDecorations = new GameObject[] { Scene.MakePrefab(Prefab("WallDeco")) };
		loader.floorPieces = new GameObject[] { Scene.MakePrefab(Prefab("FloorPiece")) };
		loader.floorDecorations = new GameObject[] { Scene.MakePrefab(Prefab("FloorDeco")) };
		LevelObject wide = new GameObject("Wide").AddComponent<LevelObject>();
		wide.objectSize = new Vector2(1, 1);
		loader.corePieces = new LevelObject[] { Scene.MakePrefab(wide) };
		return loader;
	}

	[Fact]
	public void NewLevelLoaderBuildsRandomAndSavedLevelsAndFindsRootTiles() {
		// Only the constructor's effects are needed: a running scene, HOME set to a fresh folder,
		// and console output captured.
		new Play("MainMenu");
		NewLevelLoader loader = MakeLoader();

		LevelResult fresh = loader.NewLevel("Fresh", 4, 3);
		// A 4 by 3 level yields 12 tiles.
		Assert.Equal(12, fresh.level.levelTiles.transform.childCount);
		Assert.Equal(1, fresh.levelData.floorTiles[2, 0]);
		Assert.Equal(0, fresh.levelData.floorTiles[2, 1]);
		// With two wall entries, a random wall id must fall between 1 and 2.
		Assert.InRange(fresh.levelData.wallPieces[3, 2], 1, 2);
		Assert.Equal(1, fresh.level.GetLevelTileAtCoordinate(3, 0).floorTile.transform.childCount);

		LevelData data = new LevelData("Saved", 5, 4);
		data.corePieces[1, 1] = 1;
		data.wallPieces[0, 3] = 2;
		// Writing the data out with WriteLevel and loading that text back tests the loader's
		// parsing of saved levels.
		LevelResult saved = loader.LoadLevel(data.WriteLevel());
		Assert.Equal("Saved", saved.level.levelName);
		Assert.Equal("WallB(Clone)", saved.level.GetLevelTileAtCoordinate(0, 3).wallTile.transform.GetChild(0).name);
		LevelTile root = saved.level.GetLevelTileAtCoordinate(1, 1);
		Assert.Equal(1, root.corePiece.transform.childCount);
		// Lookups at (2,2) and (1,1) both return the tile that holds the core piece at (1,1).
		// (3,1) holds none, and (5,1) lies past a width of 5, whose columns run 0 to 4.
		Assert.Same(root, loader.GetRootLevelTileForLevelObjectAtLocation(saved, 2, 2));
		Assert.Same(root, loader.GetRootLevelTileForLevelObjectAtLocation(saved, 1, 1));
		Assert.Null(loader.GetRootLevelTileForLevelObjectAtLocation(saved, 3, 1));
		Assert.Null(loader.GetRootLevelTileForLevelObjectAtLocation(saved, 5, 1));
	}

	class MenuBarHost : MonoBehaviour {
		public MenuBarGUI menu = new MenuBarGUI();
		public MenuBarGUI.MenuBarGUIButtonPressed pressed;
		void OnGUI() {
			MenuBarGUI.MenuBarGUIButtonPressed p = menu.Draw("Map", false);
			// Draw returns None on frames with no press, so only real presses overwrite the
			// recorded button.
			if (p != MenuBarGUI.MenuBarGUIButtonPressed.None) { pressed = p; }
		}
	}

	[Fact]
	public void MenuBarDrawReturnsTheButtonPressed() {
		Play play = new Play("MainMenu");
		MenuBarHost host = new GameObject("Menu").AddComponent<MenuBarHost>();
		MenuBarGUI menu = host.menu;
		menu.menuBar = Example.Prefabs.Texture("bar", 1920, 140);
		menu.titleBar = Example.Prefabs.Texture("title", 460, 120);
		menu.newButton = menu.saveButton = menu.loadButton = Example.Prefabs.Pair("b", 180, 70);
		menu.playButton = menu.stopButton = menu.exitButton = Example.Prefabs.Pair("c", 180, 70);
		// The first frame lets OnGUI draw the bar before any click arrives.
		play.Run("frames 1", "click 30 30");
		Assert.Equal(MenuBarGUI.MenuBarGUIButtonPressed.New, host.pressed);
		play.Run("click 400 50");
		Assert.Equal(MenuBarGUI.MenuBarGUIButtonPressed.Load, host.pressed);
		play.Run("click 1800 50");
		Assert.Equal(MenuBarGUI.MenuBarGUIButtonPressed.Exit, host.pressed);
		play.Run("click 1600 50");
		Assert.Equal(MenuBarGUI.MenuBarGUIButtonPressed.Play, host.pressed);
		Assert.Equal(new Rect(0, 0, 1920, 140), menu.MenuBarRect);
	}
}
