/*
 * Runs one multiplayer match scene. On start it finds the Server and Client objects, sends the
 * game back to the lobby if no match is connected, loads the first floor and gives every known
 * player an empty score. Each floor is one player's level data, chosen by sorting the shared
 * player data by playerIndex. That same position also picks the round's architect, who is credited
 * with kills. Deaths and surrenders are replayed on every peer through RPCs, while only the host
 * tracks loading and finishing, broadcasts the round's awards and moves to the next floor after a
 * delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerLevel : MonoBehaviour {

	/// <summary>
	/// Players the host has heard finish loading the current floor. Cleared on each load and
	/// compared with the player count before any finish is counted.
	/// </summary>
	public List<NetworkPlayer> playersFinishedLoading = new List<NetworkPlayer>();
	/// <summary>
	/// Owners of players who reached the finish on this floor, without duplicates. Its count is the
	/// finish place passed to the scoreboard, so the first arrival gets 1.
	/// </summary>
	public List<NetworkPlayer> finishedPlayers = new List<NetworkPlayer>();
	public Server serverObject;
	public Client clientObject;

	/// <summary>
	/// Read for the start spawn point and the finish tile. This class never assigns it.
	/// </summary>
	public Level level = null;
	public LevelLoader levelLoader = null;
	/// <summary>
	/// Shown in the title bar, and replaced by the name of the player whose level data is loaded.
	/// </summary>
	public string levelName = "LEVELNAME";
	public Player playerPrefab = null;
	public Player localPlayer = null;

	/// <summary>
	/// Newest entry last and capped at three. Each entry fades over its last second and is dropped
	/// when its time runs out or its player or trap index is no longer valid.
	/// </summary>
	public List<DeathNotification> deathNotifications = new List<DeathNotification>();

	public ScoreBoardData scoreBoardData = new ScoreBoardData();

	/// <summary>
	/// Zero-based floor number and also the position in the playerIndex-sorted player list, so
	/// valid values run from 0 to one less than the player count.
	/// </summary>
	public int levelIndex;

	/// <summary>
	/// Recomputed on each menu bar draw and reused by the death notices drawn later in the same
	/// OnGUI call.
	/// </summary>
	public float scaleFactor;
	public Texture2D menuBar;
	public Texture2D titleBar;
	public Texture2D window;
	public GUISkin guiSkin;

	/// <summary>
	/// Set when scores arrive and cleared on each floor load. Holding Tab also shows the board.
	/// </summary>
	public bool displayScores;
	/// <summary>
	/// Award winners sent by the host. They are only meaningful once scoresReceived is set.
	/// </summary>
	private NetworkPlayer scoreFastestPlayer;
	private NetworkPlayer scoreMostDeathsPlayer;
	private NetworkPlayer scoreMostKillsPlayer;
	private bool scoresReceived;
	
	// Use this for initialization
	void Start () {

		GameObject serverGameObject = GameObject.Find("Server");
		GameObject clientGameObject = GameObject.Find("Client");

		// If either named object is missing, or neither is connected, there is no match to run and
		// the lobby scene is loaded instead.
		if(serverGameObject == null || clientGameObject == null) {
			Application.LoadLevel("NewLobby");
			return;
		}

		serverObject = serverGameObject.GetComponent<Server>();
		clientObject = clientGameObject.GetComponent<Client>();

		if(!serverObject.IsConnected && !clientObject.IsConnected) {
			Application.LoadLevel("NewLobby");
			return;
		}

		// Always begins at floor 0. This also spawns the local player and reports that loading is
		// done.
		LoadLevelWithIndex(0);

		Dictionary<NetworkPlayer, PlayerData> data = GetPlayerData();
		// A level that failed to load has ended the connection.
		if(data == null) {
			return;
		}

		// Every player known at start gets an empty score entry, which the scoreboard's direct
		// lookups depend on.
		List<NetworkPlayer> players = new List<NetworkPlayer>(data.Keys);
		scoreBoardData.InitializeScore(players);
	}


	private void DrawMenuBar() {
		// Scales the bar to the screen: a 1920-pixel screen and a 1280-pixel texture give 1.5, so
		// the bar is 210 pixels tall and the title font is 60.
		scaleFactor = Screen.width / (float)menuBar.width;
		Rect menuBarPosition = new Rect(0, 0, Screen.width, 140 * scaleFactor);
		GUI.DrawTexture(menuBarPosition, menuBar);
		
		Rect titleBarPosition = new Rect(Screen.width * 0.375f, 10 * scaleFactor, titleBar.width * scaleFactor, titleBar.height * scaleFactor);
		GUI.DrawTexture(titleBarPosition, titleBar);
		
		GUIStyle titleLabelStyle = new GUIStyle();
		titleLabelStyle.alignment = TextAnchor.UpperCenter;
		titleLabelStyle.fontSize = (int)(40.0f * scaleFactor);
		titleLabelStyle.normal.textColor = Color.white;
		
		// The label rect is the title bar inset by 10 on the left and right, 5 at the top and 10
		// at the bottom.
		Rect titleLabelPosition = titleBarPosition;
		titleLabelPosition.x += 10;
		titleLabelPosition.y += 5;
		titleLabelPosition.width -= 20;
		titleLabelPosition.height -= 15;
		GUI.Label(titleLabelPosition, "Tower of", titleLabelStyle);

		// The style is reused with a larger font, anchored to the lower left of the same rect,
		// below the centered first line.
		titleLabelStyle.alignment = TextAnchor.LowerLeft;
		titleLabelStyle.fontSize = (int)(50.0f * scaleFactor);
		GUI.Label(titleLabelPosition, levelName, titleLabelStyle);

		Dictionary<NetworkPlayer, PlayerData> data = GetPlayerData();
		if(data != null) {
			// The floor count equals the player count, one floor per player. The label is shifted
			// up 20 and left by the rect width minus 30.
			Rect floorPosition = titleLabelPosition;
			floorPosition.y -= 20;
			floorPosition.x -= titleLabelPosition.width - 30;
			GUI.Label(floorPosition, "Floor " + (levelIndex + 1) + " of " + data.Count, titleLabelStyle);
		}
	}


	private void DrawDeathNotifications() {
		Dictionary<NetworkPlayer, PlayerData> data = GetPlayerData();
		if(data == null) {
			return;
		}
		
		// Entries are collected and removed after the loop so the list is not changed while it is
		// being indexed.
		List<DeathNotification> deathNotificationsToRemove = new List<DeathNotification>();
		
		float yOffset = 0;
		for(int i = 0; i < deathNotifications.Count; i++) {
			DeathNotification deathNotification = deathNotifications[i];
			
			NetworkPlayer player = deathNotification.player;
			// Entries whose trap index is outside the loaded level objects, or whose player has
			// left, are discarded without being drawn.
			if(!IsValidTrapIndex(deathNotification.trapIndex) || !data.ContainsKey(player)) {
				deathNotificationsToRemove.Add(deathNotification);
				continue;
			}
			PlayerData playerData = data[player];
			
			LevelObject levelObject = levelLoader.levelObjects[deathNotification.trapIndex]; 
				
			Texture2D iconTexture = levelObject.icon.upImage;
			
			// Icons stack downward from 150 scaled pixels, just below the menu bar, each one 5
			// pixels below the previous.
			Rect iconPosition = new Rect(10, yOffset + 150 * scaleFactor, iconTexture.width * scaleFactor, iconTexture.height * scaleFactor);
			
			// In the last second the remaining time doubles as alpha, so 0.25 seconds left draws
			// the icon and name at quarter opacity.
			if(deathNotification.timeRemaining <= 1.0f) {
				GUI.color = new Color(1,1,1,deathNotification.timeRemaining);
			} else {
				GUI.color = Color.white;
			}
			GUI.DrawTexture(iconPosition, iconTexture);
				
			Rect labelPosition = new Rect(iconPosition.x + iconPosition.width + 10, iconPosition.y + iconPosition.height / 2.0f - 10, 100, 20);
			GUI.Label(labelPosition, playerData.playerName);
			
			yOffset += iconPosition.height + 5;
			
			// OnGUI runs for several events a frame; the time counts down once, on the repaint.
			if(Event.current.type == EventType.Repaint) {
				deathNotification.timeRemaining -= Time.deltaTime;
			}
			if(deathNotification.timeRemaining <= 0.0f) {
				deathNotificationsToRemove.Add(deathNotification);
			}
		}
		
		foreach(DeathNotification notification in deathNotificationsToRemove) {
			deathNotifications.Remove(notification);
		}
	}

	/// <summary>
	/// PlayerDied stores whatever index the lookup returns, so any out-of-range index, including a
	/// negative one, is filtered here before levelObjects is indexed.
	/// </summary>
	private bool IsValidTrapIndex(int trapIndex) {
		return levelLoader.levelObjects != null && trapIndex >= 0 && trapIndex < levelLoader.levelObjects.Length;
	}

	private void DrawScoreBoard() {
		// Lays out a 1000 by 700 window in guiScale units, centered horizontally and 200 scaled
		// units from the top.
		Vector2 guiScale = GUIBox.guiScale;

		float windowWidth = 1000 * guiScale.x;
		float windowHeight = 700 * guiScale.y;

		Rect windowRect = new Rect(0, 0, windowWidth, windowHeight);

		Rect windowPosition = new Rect((Screen.width - windowRect.width) / 2, 200 * guiScale.y, windowRect.width, windowRect.height);

		GUI.BeginGroup(windowPosition);
		GUI.Box(windowRect, string.Empty);
		GUI.Label(new Rect(50 * guiScale.x, 50 * guiScale.y, 900 * guiScale.x, 40 * guiScale.y), "Fastest: " + GetPlayerName(scoreFastestPlayer));
		GUI.Label(new Rect(50 * guiScale.x, 100 * guiScale.y, 900 * guiScale.x, 40 * guiScale.y), "Most deaths: " + GetPlayerName(scoreMostDeathsPlayer));
		GUI.Label(new Rect(50 * guiScale.x, 150 * guiScale.y, 900 * guiScale.x, 40 * guiScale.y), "Most kills: " + GetPlayerName(scoreMostKillsPlayer));
		GUI.EndGroup();
	}

	private string GetPlayerName(NetworkPlayer player) {
		Dictionary<NetworkPlayer, PlayerData> data = GetPlayerData();
		// Shows a dash until the host's scores arrive, or when that player is no longer in the
		// player data.
		return scoresReceived && data != null && data.ContainsKey(player) ? data[player].playerName : "-";
	}
	
	void OnGUI () {
		// Start found no server or client and is loading the lobby.
		if(serverObject == null) {
			return;
		}

		// Tab key and tab character events are consumed so the GUI does not act on them. Holding
		// Tab is still read through Input below to show the scoreboard.
		if(Event.current.keyCode == KeyCode.Tab || Event.current.character == '\t') {
			Event.current.Use();
		}

		DrawMenuBar();

		// Only the host sees the end-game and next-map buttons.
		if(serverObject.IsConnected) {
			// HOST CONTROLS
			if(GUI.Button(new Rect(Screen.width - 220, 10, 100, 30), string.Empty, guiSkin.GetStyle("EndgameButton"))) {
				// Leave the game
				serverObject.ReturnToLobby();
			}
			
			// The next-map button shows only while a later floor remains: with 4 players it
			// appears on floors 0 to 2.
			if(levelIndex < serverObject.playerData.Count - 1) {
				if(GUI.Button(new Rect(120, 10, 100, 30), string.Empty, guiSkin.GetStyle("NextmapButton"))) {
					// Next map
					levelIndex++;
					serverObject.networkHandler.STC_LoadLevelWithIndex(levelIndex);
				}
			}
		}

		if(GUI.Button(new Rect(10, 10, 100, 30), string.Empty, guiSkin.GetStyle("SurrenderButton"))) {
			// Every peer records the surrender through the RPC, then the local player is moved
			// straight onto the finish tile.
			AddSurrender(Network.player);
			localPlayer.transform.position = level.TileToWorldCoordinates(level.finishArea.tileCoordinateX, level.finishArea.tileCoordinateY);
		}
	
		// Shared controls
		if(GUI.Button(new Rect(Screen.width - 110, 10, 100, 30), string.Empty, guiSkin.GetStyle("DisconnectButton"))) {
			// Leave the game
			if(serverObject.IsConnected) {
				serverObject.StopServer();
				Application.LoadLevel("NewLobby");
			}
			if(clientObject.IsConnected) {
				clientObject.Disconnect();
				Application.LoadLevel("NewLobby");
			}
		}

		// Set after the buttons, which take their styles from guiSkin directly. It applies to the
		// scoreboard and notices drawn next.
		GUI.skin = guiSkin;

		if(displayScores || Input.GetKey(KeyCode.Tab)) {
			DrawScoreBoard();	
		}



		DrawDeathNotifications();
	}

	/// <summary>
	/// Host data wins when both report connected. Returns null when neither is, which Start and the
	/// draw methods treat as nothing to show.
	/// </summary>
	private Dictionary<NetworkPlayer, PlayerData> GetPlayerData() {
		if(serverObject.IsConnected) {
			return serverObject.playerData;
		} else if(clientObject.IsConnected) {
			return clientObject.playerData;
		}

		return null;
	}
	
	/// <summary>
	/// Every floor change goes through here, from Start and from the host's LoadLevelWithIndex RPC.
	/// It resets the loading and score display state, recenters the camera, then loads the level of
	/// the player at that position.
	/// </summary>
	public void LoadLevelWithIndex(int index) {
		levelIndex = index;
		playersFinishedLoading.Clear();
		displayScores = false;
		
		CameraController camController = Camera.mainCamera.GetComponent<CameraController>();
		camController.ReturnToTarget();
		
		Dictionary<NetworkPlayer, PlayerData> data = null;
		if(serverObject.IsConnected) {
			data = serverObject.playerData;
		}
		if(clientObject.IsConnected) {
			data = clientObject.playerData;
		}
		
		// Sorts by PlayerData.CompareTo, ascending playerIndex, so dictionary order does not
		// matter. For example, indices 3, 0, 1 sort to 0, 1, 3, and floor 2 is the player with
		// index 3.
		List<PlayerData> playerData = new List<PlayerData>(data.Values);
		playerData.Sort();

		LoadLevel(playerData[index].levelData);
		levelName = playerData[index].playerName;
	}

	/// <summary>
	/// Uses the same playerIndex ordering as LoadLevelWithIndex, so the result is the owner of the
	/// level on the current floor.
	/// </summary>
	private NetworkPlayer GetRoundArchitect() {
		Dictionary<NetworkPlayer, PlayerData> data = GetPlayerData();
		
		List<PlayerData> playerData = new List<PlayerData>(data.Values);
		playerData.Sort();

		return playerData[levelIndex].networkPlayer;
	}

	/// <summary>
	/// Passes the local peer as source, so AddDeathNotification forwards the death to the others.
	/// </summary>
	public void PlayerDied(Player player, Trap trap) {
		int trapIndex = levelLoader.GetIndexOfTrapWithName(trap.levelObjectName);

		AddDeathNotification(Network.player, player.networkView.owner, trapIndex);
	}

	[RPC]
	private void AddDeathNotification(NetworkPlayer source, NetworkPlayer player, int trapIndex) {
		if(source == Network.player) {
			networkView.RPC("AddDeathNotification", RPCMode.Others, source, player, trapIndex);
		}

		DeathNotification deathNotification = new DeathNotification();
		deathNotification.player = player;
		deathNotification.trapIndex = trapIndex;

		deathNotifications.Add(deathNotification);
		// Keeps the three newest entries, so a fourth death drops the oldest.
		if(deathNotifications.Count > 3) {
			deathNotifications.RemoveAt(0);
		}

		// Counts the death against source, the reporting peer, and the kill for the current
		// floor's architect.
		scoreBoardData.AddDeath(source, GetRoundArchitect(), trapIndex);
	}

	[RPC]
	private void AddSurrender(NetworkPlayer source) {
		if(source == Network.player) {
			networkView.RPC("AddSurrender", RPCMode.Others, source);
		}

		scoreBoardData.PlayerSurrendered(source, GetRoundArchitect());
	}

	/// <summary>
	/// Loads the level string, replaces the local networked player with a fresh one at the start
	/// spawn point, clears the finish list and reports loading done. The host records itself
	/// directly, while a client notifies through its Client object.
	/// </summary>
	private void LoadLevel(string levelData) {
		if(!levelLoader.Load(levelData)) {
			// Something went wrong and the level was not loaded. Disconnect and return.
			if(serverObject.IsConnected) {
				serverObject.StopServer();
			}
			if(clientObject.IsConnected) {
				clientObject.Disconnect();
			}
			return;
		}

		Dictionary<NetworkPlayer, PlayerData> data = null;
		if(serverObject.IsConnected) {
			data = serverObject.playerData;
		}
		if(clientObject.IsConnected) {
			data = clientObject.playerData;
		}

		// Network.Destroy removes the previous floor's player from the other peers too before a
		// new one is network-instantiated.
		if(localPlayer != null) {
			Network.Destroy(localPlayer.gameObject);
			localPlayer = null;
		}

		if(localPlayer == null) {
			localPlayer = (Player)Network.Instantiate(playerPrefab, level.startArea.spawnLocation.transform.position, level.startArea.spawnLocation.transform.rotation, 0);
			// The name and skin come from the local peer's own entry, so that entry must already
			// be in the player data.
			localPlayer.SetPlayerName(data[Network.player].playerName);
			localPlayer.LoadSkin(Network.player, data[Network.player].playerIndex);
		} else {
			localPlayer.transform.position = level.startArea.spawnLocation.transform.position;
			localPlayer.transform.rotation = level.startArea.spawnLocation.transform.rotation;
		}

		// Cleared after the spawn so finish places restart at 1 on this floor.
		finishedPlayers.Clear();

		if(serverObject.IsConnected) {
			PlayerFinishedLoading(Network.player);
		}

		if(clientObject.IsConnected) {
			clientObject.OnFinishedLoading();
		}
	}

	public void PlayerFinishedLoading(NetworkPlayer finishedPlayer) {
		// Duplicate reports are ignored so the count can be compared with the player count.
		if(!playersFinishedLoading.Contains(finishedPlayer)) {
			playersFinishedLoading.Add(finishedPlayer);	
		}
	}

	public void OnPlayerFinished(Player finishedPlayer) {
		if(!serverObject.IsConnected)
			return;
	
		// Host only. Finishes are ignored until every player has reported loading: with 3 players
		// and 2 loaded, nothing is recorded.
		if(playersFinishedLoading.Count != serverObject.playerData.Count) {
			return;
		}

		NetworkPlayer finishedNetworkPlayer = finishedPlayer.networkView.owner;

		if(!finishedPlayers.Contains(finishedNetworkPlayer)) {
			finishedPlayers.Add(finishedNetworkPlayer);
		}

		Debug.Log("Player finished: " + serverObject.playerData[finishedNetworkPlayer].playerName);

		// The place is the arrival order. A surrendered player keeps -1 because PlayerFinished
		// does not overwrite it.
		scoreBoardData.PlayerFinished(finishedNetworkPlayer, finishedPlayers.Count, GetRoundArchitect());

		if(finishedPlayers.Count == serverObject.playerData.Count) {
			Debug.Log("Everyone finished, load next level");
			NetworkPlayer architect = GetRoundArchitect();
			// The lists are sorted ascending, so the award winners are the first for finish place
			// and the last for deaths and kills.
			List<NetworkPlayer> fastest = scoreBoardData.GetPlayers(ScoreBoardData.ScoreSortOrder.FinishOrderRound, architect);
			List<NetworkPlayer> mostDeaths = scoreBoardData.GetPlayers(ScoreBoardData.ScoreSortOrder.MostDeathsRound, architect);
			List<NetworkPlayer> mostKills = scoreBoardData.GetPlayers(ScoreBoardData.ScoreSortOrder.MostKills, architect);
			serverObject.networkHandler.STC_BroadcastScore(fastest[0], mostDeaths[mostDeaths.Count - 1], mostKills[mostKills.Count - 1]);
			// The scores stay on screen during the coroutine's ten-second wait.
			StartCoroutine("LoadNextLevel");
		}
	}

	/// <summary>
	/// After ten seconds it moves to the next floor, or returns everyone to the lobby after the
	/// last one; with 3 players, floor index 2 is the last.
	/// </summary>
	private IEnumerator LoadNextLevel() {
		yield return new WaitForSeconds(10);
		levelIndex++;
		if(levelIndex >= serverObject.playerData.Count) {
			Debug.Log("Game completed");
			serverObject.ReturnToLobby();
		} else {
			serverObject.LoadLevelWithIndex(levelIndex);
		}
	}

	/// <summary>
	/// Runs on every peer when the host broadcasts scores. Stores the three winners and shows the
	/// scoreboard until the next floor loads.
	/// </summary>
	public void ReceiveScores(NetworkPlayer fastestPlayer, NetworkPlayer mostDeathsPlayer, NetworkPlayer mostKillsPlayer ) {
		scoreFastestPlayer = fastestPlayer;
		scoreMostDeathsPlayer = mostDeathsPlayer;
		scoreMostKillsPlayer = mostKillsPlayer;
		scoresReceived = true;

		displayScores = true;
	}
}
