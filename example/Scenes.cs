// The start's scene builders: each scene that the scripts load, made from the real components and the
// blank placeholder prefabs.
using System;
using UnityEngine;

namespace Example {
	/// <summary>
	/// Runner assigns Build as Scene.builder, so each Scene.Load call passes its scene name here.
	/// </summary>
	public static class Scenes {
		public static void Build(string scene) {
			switch (scene) {
				case "MainMenu": new GameObject("MainMenu").AddComponent<MainMenu>(); break;
				case "NewLobby": NewLobby(); break;
				case "LevelEditor": LevelEditor(); break;
				case "NewMultiplayerLevel": NewMultiplayerLevel(); break;
				case "Lobby": Lobby(); break;
				// This scene gets only the camera and the level; no editor or match object drives
				// them, and the returned loader is dropped.
				case "MultiplayerTest": MainCamera(); Level(); break;
				// An unknown name prints a line and builds nothing, leaving the scene empty.
				default: Console.WriteLine("no scene " + scene); break;
			}
		}

		static void NewLobby() {
			Lobby lobby = new GameObject("Lobby").AddComponent<Lobby>();
			lobby.serverPrefab = Prefabs.server;
			lobby.clientPrefab = Prefabs.client;
			lobby.networkHandlerPrefab = Prefabs.networkHandler;
			lobby.chatPrefab = Prefabs.chat;
			lobby.serverList = new GameObject("ServerList").AddComponent<ServerList>();
			lobby.menuSkin = Prefabs.menuSkin;
			// Each Pair holds the normal image at index 0 and the pressed image at index 1.
			lobby.facebookButtons = Prefabs.Pair("btn_facebook", 64, 64);
			lobby.twitterButtons = Prefabs.Pair("btn_twitter", 64, 64);
			lobby.websiteButtons = Prefabs.Pair("btn_website", 64, 64);
			lobby.helpButtons = Prefabs.Pair("btn_help", 64, 64);
			lobby.triangleLogo = Prefabs.Texture("logo_triangle", 420, 80);
			GameObject music = new GameObject("Music");
			music.AddComponent<AudioSource>().clip = new AudioClip("lobby_music");
			music.AddComponent<LevelAudio>().scenesWithGameMusic.AddRange(new string[] { "NewLobby", "NewMultiplayerLevel" });
		}

		/// <summary>The camera looks along -z at the middle of a 12x12 level, which fills the view below the menu bar.</summary>
		static void MainCamera() {
			GameObject go = new GameObject("Main Camera");
			go.tag = "MainCamera";
			go.AddComponent<Camera>();
			CameraController controller = go.AddComponent<CameraController>();
			controller.cameraDistance = 12;
			controller.cameraHeight = 3;
			controller.camOffset = 1;
			go.transform.position = new Vector3(-11, 13, 25);
			go.transform.rotation = Quaternion.Euler(0, 180, 0);
		}

		/// <summary>The object "Level" with its pieces, and "LevelLoader" beside it.</summary>
		static LevelLoader Level() {
			// Every prefab field is filled here before any load, because LevelLoader.Load calls
			// InitializeLevel and PlaceObjectAtTile on this Level.
			Level level = new GameObject("Level").AddComponent<Level>();
			level.wallPrefabs = Prefabs.wallPrefabs;
			level.floorPrefabs = Prefabs.floorPrefabs;
			level.outerWallPrefabs = Prefabs.outerWallPrefabs;
			level.topTilePrefab = Prefabs.topTile;
			level.topSidePrefab = Prefabs.topSide;
			level.startAreaPrefab = Prefabs.startArea;
			level.finishAreaPrefab = Prefabs.finishArea;
			level.floorPrefab = Prefabs.floor;
			level.wallPropPrefabs = Prefabs.wallPropPrefabs;
			level.floorPropPrefabs = Prefabs.floorPropPrefabs;
			level.playerPrefab = Prefabs.player;
			LevelLoader loader = new GameObject("LevelLoader").AddComponent<LevelLoader>();
			loader.level = level;
			// The loader shares the array that Prefabs built, so the ids in level strings follow
			// Prefabs' order.
			loader.levelObjects = Prefabs.levelObjects;
			return loader;
		}

		/// <summary>The first lobby, ConnectionGUI's own.</summary>
		static void Lobby() {
			GameObject go = new GameObject("ConnectionGUI");
			go.AddComponent<NetworkView>();
			go.AddComponent<ConnectionGUI>().skin = Prefabs.lobbySkin;
		}

		static void NewMultiplayerLevel() {
			MainCamera();
			LevelLoader loader = Level();
			GameObject go = new GameObject("MultiplayerLevel");
			MultiplayerLevel match = go.AddComponent<MultiplayerLevel>();
			go.AddComponent<NetworkView>();
			// The match and the loader drive one and the same Level object.
			match.level = loader.level;
			match.levelLoader = loader;
			match.playerPrefab = Prefabs.player;
			// Each scene makes its own menu and title textures; the editor's textures have the
			// same names but are separate objects.
			match.menuBar = Prefabs.Texture("menu_bar", 1920, 140);
			match.titleBar = Prefabs.Texture("title_bar", 460, 120);
			match.window = Prefabs.Texture("window", 1000, 700);
			match.guiSkin = Prefabs.matchSkin;
		}

		static void LevelEditor() {
			MainCamera();
			LevelLoader loader = Level();
			GameObject go = new GameObject("LevelEditor");
			LevelEditor editor = go.AddComponent<LevelEditor>();
			// The editor's object also carries the scene's audio listener.
			go.AddComponent<AudioListener>();
			editor.level = loader.level;
			editor.levelLoader = loader;
			editor.playerPrefab = Prefabs.player;
			editor.menuBar = Prefabs.Texture("menu_bar", 1920, 140);
			editor.titleBar = Prefabs.Texture("title_bar", 460, 120);
			editor.newLevel = Prefabs.Pair("btn_new", 184, 70);
			editor.saveLevel = Prefabs.Pair("btn_save", 184, 70);
			editor.loadLevel = Prefabs.Pair("btn_load", 186, 70);
			editor.playLevel = Prefabs.Pair("btn_play", 186, 70);
			editor.stopLevel = Prefabs.Pair("btn_stop", 186, 70);
			editor.exitEditor = Prefabs.Pair("btn_exit", 186, 70);
			editor.toolbox = Prefabs.Texture("toolbox", 300, 700);
			editor.closeLoadPanel = Prefabs.Pair("btn_close", 40, 40);
			editor.removeTool = Prefabs.Pair("btn_remove", 208, 42);
		}
	}
}
