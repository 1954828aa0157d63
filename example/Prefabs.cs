// The start's blank placeholder prefabs and art: objects made once, outside every scene, from the real
// components, with blank textures, silent clips and animation clips of plain lengths.
using System.Collections.Generic;
using UnityEngine;

namespace Example {
	/// <summary>
	/// Holds every placeholder as a static field once Build has run; the scene builders read these
	/// fields, so Build has to run before any scene is loaded.
	/// </summary>
	public static class Prefabs {
		/// <summary>
		/// Set by the first Build call so that later calls return at once and leave every field as
		/// it was.
		/// </summary>
		static bool built;
		public static Server server;
		public static Client client;
		public static NetworkHandler networkHandler;
		public static Chat chat;
		public static GUISkin menuSkin, matchSkin, lobbySkin;

		public static GameObject[] wallPrefabs, floorPrefabs, outerWallPrefabs, wallPropPrefabs, floorPropPrefabs;
		public static GameObject topTile, topSide;
		public static StartArea startArea;
		public static FinishArea finishArea;
		public static LevelObject floor;
		public static LevelObject[] levelObjects;
		public static Player player;

		public static Texture2D Texture(string name, int width, int height) {
			Texture2D t = new Texture2D(width, height);
			t.name = name;
			return t;
		}
		/// <summary>A button's normal and pressed images.</summary>
		public static Texture2D[] Pair(string name, int width, int height) {
			// Index 0 is the normal image and index 1 the pressed one, so "btn_save" yields
			// textures named "btn_save" and "btn_save_down".
			return new Texture2D[] { Texture(name, width, height), Texture(name + "_down", width, height) };
		}
		static T Make<T>(string name) where T : Component {
			// Returns the added component rather than the object, so callers reach the object
			// through its gameObject.
			return new GameObject(name).AddComponent<T>();
		}
		static GameObject Child(GameObject parent, string name, Vector3 localPosition) {
			GameObject child = new GameObject(name);
			// The parent is set before localPosition so that the offset is measured from the
			// parent; for example, the player's "Name" label at (0, 4.4, 0) sits 4.4 local units
			// above the root.
			child.transform.parent = parent.transform;
			child.transform.localPosition = localPosition;
			return child;
		}
		static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger) {
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = center;
			box.size = size;
			// A trigger box reports overlaps without blocking movement, while a non-trigger box is
			// solid.
			box.isTrigger = trigger;
			return box;
		}
		/// <summary>A mesh that shows nothing, with named slots for props.</summary>
		static GameObject Piece(string name, params string[] slots) {
			GameObject go = new GameObject(name);
			go.AddComponent<MeshRenderer>();
			// Every slot child gets the same local offset of one unit up, and the renderer has no
			// mesh to draw.
			foreach (string slot in slots) { Child(go, slot, new Vector3(0, 1, 0)); }
			return Scene.MakePrefab(go);
		}
		/// <summary>A floor that the player stands on: a thin solid slab at the bottom of its tile.</summary>
		static void Slab(GameObject go) { Box(go, new Vector3(0, 0.1f, 0), new Vector3(2, 0.2f, 2), false); }

		static T Placeable<T>(string name, Vector2 size, Vector2[] walls, bool floorAbove, bool removable, bool icon) where T : LevelObject {
			// The name serves both as the object's name and as levelObjectName, which LevelLoader
			// matches when saving; size goes to objectSize and walls to wallsToRemove.
			T lo = new GameObject(name).AddComponent<T>();
			lo.gameObject.AddComponent<MeshRenderer>();
			lo.levelObjectName = name;
			lo.objectSize = size;
			lo.wallsToRemove = walls;
			lo.placeFloorAbove = floorAbove;
			lo.isRemovable = removable;
			lo.icon = new LevelObjectIcon();
			// Without an icon, the LevelObjectIcon still exists but both images stay null; with
			// one, "Crushing boulder" gets 80x80 textures named "icon_Crushing_boulder" and
			// "icon_Crushing_boulder_down".
			if (icon) {
				lo.icon.upImage = Texture("icon_" + name.Replace(' ', '_'), 80, 80);
				lo.icon.downImage = Texture("icon_" + name.Replace(' ', '_') + "_down", 80, 80);
			}
			return lo;
		}
		/// <summary>A trap: its clip with an impact event, a trigger zone over its tile and, where it kills, a kill trigger.</summary>
		static T MakeTrap<T>(string name, Vector2 size, bool kills, string effect, float clipLength) where T : Trap {
			List<Vector2> walls = new List<Vector2>();
			// Both bounds are inclusive, so a size of (0,0) lists the single tile (0,0), and a
			// size of (1,0) lists (0,0) and (1,0).
			for (int x = 0; x <= size.x; x++) { for (int y = 0; y <= size.y; y++) { walls.Add(new Vector2(x, y)); } }
			// Every trap places a floor above itself, cannot be removed and has an icon; callers
			// override single fields afterwards.
			T trap = Placeable<T>(name, size, walls.ToArray(), true, false, true);
			trap.syncAnims = true;
			trap.isTriggered = true;
			trap.impactSound = new AudioClip(name.Replace(' ', '_') + "_impact");
			trap.animationClip = new AnimationClip(name.Replace(' ', '_'), clipLength, WrapMode.Once);
			// The impact event sits at half the clip length; for the boulder's 1.5 second clip, it
			// fires at 0.75 seconds.
			trap.animationClip.AddEvent(new AnimationEvent { functionName = "PlayImpactSound", time = clipLength / 2 });
			// The effect is the name of a method that receives the message on the trap's object;
			// null adds no second event.
			if (effect != null) { trap.animationClip.AddEvent(new AnimationEvent { functionName = effect, time = clipLength / 2 }); }
			trap.animationTarget = trap.gameObject.AddComponent<Animation>();
			// The clip is stored under its own name, so it can be played by clip name.
			trap.animationTarget.AddClip(trap.animationClip, trap.animationClip.name);
			// A 2x2x2 zone centered one unit up spans y 0 to 2 over the trap's first tile.
			Box(trap.gameObject, new Vector3(0, 1, 0), new Vector3(2, 2, 2), true);
			if (kills) {
				GameObject killer = Child(trap.gameObject, "Kill Trigger", Vector3.zero);
				killer.AddComponent<TrapKillTrigger>().trap = trap;
				// The kill box is centered 0.75 up with a height of 1.5, so it spans y 0 to 1.5
				// and covers only the middle 1x1 of the tile.
				Box(killer, new Vector3(0, 0.75f, 0), new Vector3(1, 1.5f, 1), true);
			}
			return trap;
		}
		static ParticleSystem Particles(GameObject parent, string name) {
			return Child(parent, name, Vector3.zero).AddComponent<ParticleSystem>();
		}

		public static void Build() {
			if (built) { return; }
			built = true;
			// The skins come first because chat.menuSkin is assigned from menuSkin further down.
			menuSkin = new GUISkin();
			menuSkin.name = "MenuSkin";
			matchSkin = new GUISkin();
			matchSkin.name = "MatchSkin";
			foreach (string button in new string[] { "SurrenderButton", "NextmapButton", "EndgameButton", "DisconnectButton" }) {
				// For example, "SurrenderButton" becomes a 100x30 texture named "btn_surrender".
				matchSkin.GetStyle(button).normal.background = Texture("btn_" + button.Replace("Button", "").ToLower(), 100, 30);
			}
			lobbySkin = new GUISkin();
			lobbySkin.name = "LobbySkin";
			foreach (string button in new string[] { "HostButton", "JoinButton", "BackButton", "LobbyBack", "ConnectButton", "StartButton", "LevelButton" }) {
				// For example, "HostButton" becomes a 300x80 texture named "hostbutton".
				lobbySkin.GetStyle(button).normal.background = Texture(button.ToLower(), 300, 80);
			}
			lobbySkin.GetStyle("lobbytextfield");

			server = Scene.MakePrefab(Make<Server>("Server"));
			client = Scene.MakePrefab(Make<Client>("Client"));
			networkHandler = Make<NetworkHandler>("NetworkHandler");
			// The NetworkView is added before MakePrefab, so the prefab carries it.
			networkHandler.gameObject.AddComponent<NetworkView>();
			Scene.MakePrefab(networkHandler);
			chat = Make<Chat>("Chat");
			chat.gameObject.AddComponent<NetworkView>();
			chat.chatWindow = Texture("chat_window", 560, 250);
			chat.chatInput = Texture("chat_input", 560, 60);
			chat.menuSkin = menuSkin;
			Scene.MakePrefab(chat);

			BuildLevelPieces();
			BuildPlayer();
		}

		static void BuildLevelPieces() {
			wallPrefabs = new GameObject[] {
				Piece("Wall Plain", "WallProp_Left", "WallProp_Right"), Piece("Wall Cracked", "WallProp_Center"), Piece("Wall Bricks"),
				Piece("Wall Window", "WallProp_Sill"), Piece("Wall Window Arched"), Piece("Wall Door")
			};
			floorPrefabs = new GameObject[] { Piece("Floor Stone", "FloorProp_Left"), Piece("Floor Cracked", "FloorProp_Center"), Piece("Floor Moss") };
			// Slab's box is centered 0.1 up with a height of 0.2 over 2x2, so every floor piece is
			// solid from y 0 to 0.2.
			foreach (GameObject f in floorPrefabs) { Slab(f); }
			GameObject outerWall = Piece("Outer Wall");
			// Of the wall pieces, only the outer wall gets a collider: a solid 2x2x2 block
			// spanning y 0 to 2.
			Box(outerWall, new Vector3(0, 1, 0), new Vector3(2, 2, 2), false);
			outerWallPrefabs = new GameObject[] { outerWall };
			topTile = Piece("Top Tile");
			topSide = Piece("Top Side");
			wallPropPrefabs = new GameObject[] { Piece("Torch"), Piece("Banner") };
			floorPropPrefabs = new GameObject[] { Piece("Skull"), Piece("Rubble") };

			// one holds (0,0), which is the objectSize of each single-tile object here, as
			// MakeTrap's inclusive loop shows.
			Vector2 one = Vector2.zero;
			startArea = Placeable<StartArea>("Start", one, new Vector2[0], false, false, false);
			// At 0.2 up, the spawn point sits on top of the start slab.
			startArea.spawnLocation = Child(startArea.gameObject, "Spawn Point", new Vector3(0, 0.2f, 0)).transform;
			Scene.MakePrefab(new GameObject("Spawn Point"));
			Slab(startArea.gameObject);
			finishArea = Placeable<FinishArea>("Finish", one, new Vector2[0], false, false, false);
			finishArea.tileCoordinateX = 11;
			Slab(finishArea.gameObject);
			// The finish trigger is centered 1.5 up with a height of 2, so it spans y 0.5 to 2.5,
			// standing on the slab.
			Box(finishArea.gameObject, new Vector3(0, 1.5f, 0), new Vector3(1.6f, 2, 2), true);
			// This is the only removable object, and its name is what LevelLoader.Save compares
			// against to fill the floor layer.
			floor = Placeable<LevelObject>("Floor Plateau", one, new Vector2[0], false, true, false);
			Slab(floor.gameObject);

			// The block removes the wall on its own tile, (0,0), and is itself a solid 2x2x2 box.
			LevelObject block = Placeable<LevelObject>("Floor Block", one, new Vector2[] { one }, false, false, true);
			Box(block.gameObject, new Vector3(0, 1, 0), new Vector3(2, 2, 2), false);
			Trap trapFloor = MakeTrap<Trap>("Trap floor", one, false, null, 1);
			Slab(trapFloor.gameObject);
			// This overrides MakeTrap's placeFloorAbove = true, since this trap carries its own
			// slab.
			trapFloor.placeFloorAbove = false;

			// With a size of (1,0), the boulder clears walls at (0,0) and (1,0), and its 1.5
			// second clip sends both PlayImpactSound and TriggerImpactParticles at 0.75 seconds.
			BoulderTrap boulder = MakeTrap<BoulderTrap>("Crushing boulder", new Vector2(1, 0), true, "TriggerImpactParticles", 1.5f);
			boulder.boulder = Child(boulder.gameObject, "Boulder", new Vector3(0, 1, 0)).AddComponent<MeshRenderer>();
			boulder.boulderSpawn = Child(boulder.gameObject, "Boulder Spawn", new Vector3(0, 1, 0)).transform;
			boulder.gameObject.AddComponent<CrushingBoulderEffects>().dustParticleSystem = Particles(boulder.gameObject, "Dust");

			// With a size of (0,1), the crusher clears walls at (0,0) and (0,1).
			Trap crusher = MakeTrap<Trap>("Spiked crusher", new Vector2(0, 1), true, "StartParticleSystem", 1);
			SpikesFloorCeilingEffect sparks = crusher.gameObject.AddComponent<SpikesFloorCeilingEffect>();
			sparks.sparksLeft = Particles(crusher.gameObject, "Sparks Left");
			sparks.sparksRight = Particles(crusher.gameObject, "Sparks Right");

			Trap axe = MakeTrap<Trap>("Swinging axe", one, true, null, 1.2f);
			// This overrides MakeTrap's isTriggered = true; the clip itself keeps WrapMode.Once.
			axe.isTriggered = false;
			axe.forceLoop = true;
			axe.animationLoopDelay = 0.5f;

			Trap ceiling = MakeTrap<Trap>("Dropping ceiling", one, true, null, 1);
			GameObject mover = Child(ceiling.gameObject, "Ceiling", new Vector3(0, 1.75f, 0));
			mover.AddComponent<MeshRenderer>();
			mover.AddComponent<TrapMover>();
			// The ceiling's trigger is centered on the mover at 1.75 with a height of 0.5, so it
			// spans y 1.5 to 2 in the trap's space.
			Box(mover, Vector3.zero, new Vector3(2, 0.5f, 2), true);

			// A level file stores each piece as 1 + its index in this array (0 for an empty tile),
			// so Start is 1, Finish 2, Floor Plateau 3 and so on through Dropping ceiling as 9;
			// reordering or inserting entries changes what saved levels mean.
			levelObjects = new LevelObject[] { startArea, finishArea, floor, block, trapFloor, boulder, crusher, axe, ceiling };
			foreach (LevelObject lo in levelObjects) { Scene.MakePrefab(lo); }
		}

		static void BuildPlayer() {
			player = Make<Player>("Player");
			GameObject root = player.gameObject;
			root.tag = "Player";
			// The CharacterController scales with the transform, so at 0.5 a height of 3.2
			// centered at 1.6 gives a capsule from the feet up to 1.6 world units, with a radius
			// of 0.4.
			root.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			CharacterController controller = root.AddComponent<CharacterController>();
			controller.height = 3.2f;
			controller.radius = 0.8f;
			controller.center = new Vector3(0, 1.6f, 0);
			root.AddComponent<NetworkView>().observed = root.transform;

			GameObject body = Child(root, "Animation", Vector3.zero);
			Animation animation = body.AddComponent<Animation>();
			string[] clips = { "Idle1", "Idle2", "Idle3", "Idle4", "Run", "Jump", "Taunt", "Victory", "Death" };
			// Lengths pair with clips by index, so both arrays must stay the same length; for
			// example, Idle2 lasts 3 seconds.
			float[] lengths = { 2, 3, 2.5f, 2.5f, 1, 0.8f, 1.5f, 2, 1.2f };
			for (int i = 0; i < clips.Length; i++) {
				// Only Idle1, Idle4 and Run loop; every other clip plays once.
				bool loop = clips[i] == "Idle1" || clips[i] == "Idle4" || clips[i] == "Run";
				animation.AddClip(new AnimationClip(clips[i], lengths[i], loop ? WrapMode.Loop : WrapMode.Once), clips[i]);
			}
			body.AddComponent<CharacterAnimationController>();
			body.AddComponent<CharacterAudioController>().walkSounds = new List<AudioClip> { new AudioClip("footstep1"), new AudioClip("footstep2") };
			player.playerMeshRenderer = Child(body, "Body", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
			player.bloodParticles = Particles(root, "Blood");

			// At the root's scale of 0.5, a local offset of 4.4 puts the label 2.2 world units
			// above the feet.
			GameObject label = Child(root, "Name", new Vector3(0, 4.4f, 0));
			label.AddComponent<TextMesh>();
			player.characterName = label.AddComponent<CharacterName>();

			player.deathSounds = new AudioClip[] { new AudioClip("death_crunch"), new AudioClip("death_splat") };
			player.deathYells = new AudioClip[] { new AudioClip("yell_aargh"), new AudioClip("yell_noo") };
			player.textures = new Texture2D[] { Texture("skin_red", 256, 256), Texture("skin_blue", 256, 256) };
			Scene.MakePrefab(player);
		}
	}
}
