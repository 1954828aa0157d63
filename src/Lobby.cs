/*
 * Runs the multiplayer lobby menu as an immediate-mode GUI. Start reuses or creates the Server,
 * Client and NetworkHandler objects by name, links them to each other, restores the player name
 * and loads every menu texture into a name-keyed dictionary. Each OnGUI computes a scale from the
 * screen and background sizes, hands it to GUIBox, draws the shared elements, then draws the
 * screen chosen by lobbyMode. Buttons change lobbyMode directly, while OnGUI moves to the Lobby
 * screen once either endpoint reports a connection and back to Main when neither does. In the
 * Lobby screen each player picks a map file, whose text becomes their level data, and the host can
 * start once all players have picked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class Lobby : MonoBehaviour
{
	
	/// <summary>
	/// Prefabs are instantiated by Start only when no object with the matching name is found in the
	/// scene.
	/// </summary>
	public Server serverPrefab = null;
	public Client clientPrefab = null; 
	public NetworkHandler networkHandlerPrefab = null;
	public Chat chatPrefab = null;
	
	/// <summary>
	/// Set in Start; every draw method and IsConnected dereference serverObject and clientObject
	/// without null checks.
	/// </summary>
	public Server serverObject = null;
	public Client clientObject = null;
	public Chat chatObject = null;
	
	public ServerList serverList;
	
	/// <summary>
	/// Main shows the host and join buttons, CreateServer and ConnectToServer show forms, and Lobby
	/// shows the player and map lists.
	/// </summary>
	private enum LobbyMode {Main, CreateServer, ConnectToServer, Lobby}
	private LobbyMode lobbyMode = LobbyMode.Main;

	public GUISkin menuSkin;
	
	public string playerName = "Player";
	public string serverName = "Player's server";
	
	/// <summary>
	/// Filled only in Start; indexing with a key not added there throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
	
	/// <summary>
	/// Ratio of screen size to background texture size, recomputed in every OnGUI; for example, a
	/// 960x540 screen over a 1920x1080 background gives (0.5, 0.5).
	/// </summary>
	private Vector2 guiScale = Vector2.one;
	
	// Main (lobby list) screen variables
	private Vector2 playerScrollPosition = Vector2.zero;
	private Vector2 levelScrollPosition = Vector2.zero;
	/// <summary>
	/// Holds the map name without its extension; comparing against it lets a click on an already
	/// selected map skip re-reading the file.
	/// </summary>
	private string selectedLevel = String.Empty;
	
	public Texture2D[] facebookButtons;
	public Texture2D[] twitterButtons;
	public Texture2D[] websiteButtons;
	public Texture2D[] helpButtons;
	public Texture2D triangleLogo;
	
	/// <summary>
	/// Layout coordinates in the same space as the other GUIBox calls; buildStringPosition is
	/// scaled explicitly through GUIBox.ScaleVector2.
	/// </summary>
	public Vector2 facebookButtonPosition = new Vector2(20, 990);
	public Vector2 twitterButtonPosition = new Vector2(94, 990);
	public Vector2 websiteButtonPosition = new Vector2(168, 990);
	public Vector2 helpButtonPosition = new Vector2(242, 990);
	public Vector2 triangleLogoPosition = new Vector2(750, 977);
	public Vector2 buildStringPosition = new Vector2(1700, 1000);
	
	// Server browser variables
	private string selectedServerIP = String.Empty;
	/// <summary>
	/// selectedServerIP holds the first IP of the clicked host row and stays empty until a row is
	/// clicked.
	/// </summary>
	private Vector2 serverScrollPosition = Vector2.zero;
	
	void Start() {
		
		// Saved name first; replaced below when an existing Server or Client is already connected.
		playerName = PlayerPrefs.GetString("playerName", "Player");
		
		// Lookup by name reuses an object already in the scene instead of creating a second one;
		// new instances are renamed so later Find calls match them.
		GameObject serverInScene = GameObject.Find("Server");
		if(serverInScene == null) {
			serverObject = (Server)Instantiate(serverPrefab);
			serverObject.name = "Server";
		} else {
			serverObject = serverInScene.GetComponent<Server>();
			if(serverObject.IsConnected) {
				// Takes our own name from the connected server's player table entry for
				// Network.player.
				playerName = serverObject.playerData[Network.player].playerName;
			}
		}
		
		GameObject clientInScene = GameObject.Find("Client");
		if(clientInScene == null) {
			clientObject = (Client)Instantiate(clientPrefab);
			clientObject.name = "Client";
		} else {
			clientObject = clientInScene.GetComponent<Client>();
			if(clientObject.IsConnected) {
				playerName = clientObject.playerData[Network.player].playerName;
			}
		}
		
		// Handler and both endpoints hold references to each other, wired after all three are
		// found.
		NetworkHandler handlerInScene = null;
		GameObject networkHandlerObject = GameObject.Find("NetworkHandler");
		if(networkHandlerObject == null) {
			handlerInScene = (NetworkHandler)Instantiate(networkHandlerPrefab);
			handlerInScene.name = "NetworkHandler";
		} else {
			handlerInScene = networkHandlerObject.GetComponent<NetworkHandler>();
			
		}
		
		// Chat is never created here, only picked up if present; hosting creates it over the
		// network in OnGUI.
		GameObject chatInScene = GameObject.Find("Chat");
		if(chatInScene != null) {
			chatObject = chatInScene.GetComponent<Chat>();
		}
		
		serverObject.networkHandler = handlerInScene;
		clientObject.networkHandler = handlerInScene;
		
		handlerInScene.serverObject = serverObject;
		handlerInScene.clientObject = clientObject;
		
		// Entering while already connected skips the menus and clears this player's level data, so
		// everyone must pick a map again before the host's Start button is enabled.
		if(serverObject.IsConnected || clientObject.IsConnected) {
			
			this.lobbyMode = LobbyMode.Lobby;
			
			
			if(serverObject.IsConnected) {
				serverObject.SetPlayerLevelData(Network.player, String.Empty);
			}
			if(clientObject.IsConnected) {
				clientObject.SetLevelData(String.Empty);
			}
			
		}
		
		// Resources.Load returns null for a missing path, and the as-cast keeps it null, so that
		// entry would hold null.
		this.textures["background"] = Resources.Load("Menus/Shared/background") as Texture2D;
		this.textures["logo"] = Resources.Load("Menus/Shared/logo_towermaster") as Texture2D;
		
		this.textures["window"] = Resources.Load("Menus/Shared/window") as Texture2D;
		this.textures["list"] = Resources.Load("Menus/Shared/list") as Texture2D;
		
		this.textures["scrollbarBackground"] = Resources.Load("Menus/Shared/scrollbar_bg") as Texture2D;
		this.textures["scrollbarBar"] = Resources.Load("Menus/Shared/scrollbar_bar") as Texture2D;
		
		this.textures["textFieldSmall"] = Resources.Load("Menus/Shared/inputfield_small") as Texture2D;
		this.textures["textFieldLarge"] = Resources.Load("Menus/Shared/inputfield_large") as Texture2D;
		
		this.textures["serverName"] = Resources.Load("Menus/Lobby/text_server_name") as Texture2D;
		this.textures["nickname"] = Resources.Load("Menus/Lobby/text_nickname") as Texture2D;
		this.textures["password"] = Resources.Load("Menus/Lobby/text_server_password") as Texture2D;
		
		this.textures["btnHost"] = Resources.Load("GUI/btn_host") as Texture2D;
		this.textures["btnHostActive"] = Resources.Load("GUI/btn_host_over") as Texture2D;
		this.textures["btnJoin"] = Resources.Load("GUI/btn_join") as Texture2D;
		this.textures["btnJoinActive"] = Resources.Load("GUI/btn_join_over") as Texture2D;
		this.textures["btnBack"] = Resources.Load("GUI/btn_back") as Texture2D;
		this.textures["btnBackActive"] = Resources.Load("GUI/btn_back_over") as Texture2D;
		
		this.textures["remoteIP"] = Resources.Load("Menus/Lobby/text_server") as Texture2D;
		this.textures["remotePort"] = Resources.Load("Menus/Lobby/text_port") as Texture2D;
		
		this.textures["btnConnect"] = Resources.Load("GUI/btn_connect5") as Texture2D;
		this.textures["btnConnectActive"] = Resources.Load("GUI/btn_connect_over") as Texture2D;
		this.textures["chatWindow"] = Resources.Load("Menus/Chat/chat_window") as Texture2D;
		
		this.textures["btnStart"] = Resources.Load("GUI/btn_start") as Texture2D;
		this.textures["btnStartActive"] = Resources.Load("GUI/btn_start_over") as Texture2D;
		
		this.textures["players"] = Resources.Load("Menus/Lobby/text_players") as Texture2D;
		this.textures["levels"] = Resources.Load("Menus/Lobby/text_levels") as Texture2D;
		
		this.textures["check"] = Resources.Load("Menus/Lobby/icon_checker") as Texture2D;
	}
	
	/// <summary>
	/// Maps each .txt file in Documents/TowerMaster/Maps to its full path, keyed by file name
	/// without extension. A missing or unreadable folder is swallowed and yields an empty
	/// dictionary. DrawLobby calls this every frame, so files added while the lobby is open show
	/// up.
	/// </summary>
	private Dictionary<String, String> GetStoredMaps() {
		
		Dictionary<String, String> levels = new Dictionary<String, String>();
		try {
			
			String path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/TowerMaster/Maps/";
			DirectoryInfo dir = new DirectoryInfo(path);
			FileInfo[] info = dir.GetFiles("*.txt");
			foreach (FileInfo f in info) {
				
				// Remove the extension
				String mapName = f.Name.Substring(0, f.Name.Length - 4);				
				String mapPath = path + f.Name;
				// Keys are unique, so a later file with the same trimmed name replaces an earlier
				// one.
				levels[mapName] = mapPath;
			}
		} catch {}
		
		return levels;
	}
	
	void DrawMain() {
		// Do not center buttons, since all button widths must be uniform across
		// screen sizes (i.e. laid out for 1920x1080.)
		if(GUIBox.GUIDrawButton(new Vector2(785, 623), textures["btnHost"], textures["btnHostActive"])) {
			this.lobbyMode = LobbyMode.CreateServer;
		}
		
		if(GUIBox.GUIDrawButton(new Vector2(781, 738), textures["btnJoin"], textures["btnJoinActive"])) {
			this.lobbyMode = LobbyMode.ConnectToServer;
		}
		
		if(GUIBox.GUIDrawButton(new Vector2(797, 828), textures["btnBack"], textures["btnBackActive"])) {
			ExitLobby();
		}
	}
	
	void DrawCreateServer() {
		GUIBox.GUIDrawTexture(new Vector2(450, 542), textures["window"]);
		// The group pushes the labels and fields down by 10 layout pixels, scaled, and everything
		// inside uses coordinates relative to the group.
		GUI.BeginGroup(new Rect(0f, 10*GUIBox.guiScale.y, Screen.width, Screen.height));
		GUIBox.GUIDrawTexture(new Vector2(684, 580), textures["nickname"]);
		GUIBox.GUIDrawTexture(new Vector2(624, 667), textures["serverName"]);
		GUIBox.GUIDrawTexture(new Vector2(664, 729), textures["password"]);
		GUIBox.GUIDrawTexture(new Vector2(778, 838), textures["remotePort"]);
		
		// Keeps the name from before this frame's edit; when the edit changed the player name the
		// server name is rebuilt from it, e.g. "Ann" gives "Ann's server", else it keeps what was typed.
		String original = playerName;
		
		playerName = GUIBox.GUITextField (new Vector2(914, 562), playerName, textures["textFieldLarge"]);
		
		if(original != playerName) {
			serverName = playerName + "'s server";
		}
		// The server name is drawn after the player name so that a rebuilt name shows in the same
		// frame.
		serverName = GUIBox.GUITextField (new Vector2(914, 649), serverName, textures["textFieldLarge"]);
		serverObject.requiredPassword = GUIBox.GUITextField (new Vector2(914, 736), serverObject.requiredPassword, textures["textFieldLarge"]);
		int listenPort;
		// The field is regenerated from listenPort every frame, so text that fails TryParse, such
		// as "80a", is discarded and the old port reappears next frame.
		if(int.TryParse(GUIBox.GUITextField (new Vector2(914, 823), serverObject.listenPort.ToString(), textures["textFieldLarge"]), out listenPort)) {
			serverObject.listenPort = listenPort;
		}
		
		GUI.EndGroup();
		
		if(GUIBox.GUIDrawButton(new Vector2(438, 933), textures["btnBack"], textures["btnBackActive"])) {
			this.lobbyMode = LobbyMode.Main;
		}
		
		if(GUIBox.GUIDrawButton(new Vector2(1170, 920), textures["btnHost"], textures["btnHostActive"])) {
			// The name is registered only if StartServer succeeds, but it is saved to PlayerPrefs
			// either way; OnGUI switches to Lobby once IsConnected turns true.
			if(serverObject.StartServer(this.serverName)) {
				serverObject.SetPlayerName(Network.player, this.playerName);
			}
			PlayerPrefs.SetString("playerName", this.playerName);
			PlayerPrefs.Save();
		}
	}
	
	void DrawConnectToServer() {
		GUIBox.GUIDrawTexture(new Vector2(450, 20), textures["window"]);
		
		GUIBox.GUIDrawTexture(new Vector2(540, 58), textures["nickname"]);
		this.playerName = GUIBox.GUITextField (new Vector2(770, 40), this.playerName, textures["textFieldLarge"]);
		
		// Rows are 56 layout pixels tall, so the scroll content height is count times 56.
		List<HostData> validHosts = serverList.hostData;
		
		serverScrollPosition = GUIBox.GUIBeginScrollView(new Vector2(540, 120), serverScrollPosition, textures["chatWindow"], validHosts.Count*56);
		for(int i = 0; i < validHosts.Count; i++) {
			HostData hostData = validHosts[i];
			String displayString = hostData.gameName;
			// Hosts are identified by their first IP, so two entries sharing that IP highlight
			// together.
			String ipToConnectTo = hostData.ip[0];
			
			if(hostData.passwordProtected) {
				displayString = "[P] " + displayString;
			}
			
			menuSkin.label.normal.textColor = Color.black;
			float yOffset = 56*i;
			Rect toggleRect = new Rect(0, yOffset*guiScale.y, 357*guiScale.x, 56*guiScale.y);
			// The selected row's toggle reports true every frame, so only a change is stored, and
			// clicking the selected row again leaves it selected.
			if(GUI.Toggle(toggleRect, selectedServerIP == ipToConnectTo, displayString)) {
				if (selectedServerIP != ipToConnectTo) {
					selectedServerIP = ipToConnectTo;
				}
			}
		}
		GUI.EndScrollView();
		
		if(GUIBox.GUIDrawButton(new Vector2(1170, 398), textures["btnConnect"], textures["btnConnectActive"])) {
			
			// Copies the chosen host's IP and port into the client before connecting, which also
			// updates the manual fields below because they edit the same client fields.
			HostData hostData = serverList.GetServerDataWithIP(this.selectedServerIP);
			
			clientObject.remoteIP = hostData.ip[0];
			clientObject.remotePort = hostData.port;
			
			clientObject.ConnectToServer();
			PlayerPrefs.SetString("playerName", this.playerName);
			PlayerPrefs.Save();
		}
		
		
		
		// Second window: a manual connect form editing clientObject's IP, password and port
		// directly.
		GUIBox.GUIDrawTexture(new Vector2(450, 542), textures["window"]);
		
		GUIBox.GUIDrawTexture(new Vector2(540, 617), textures["nickname"]);
		GUIBox.GUIDrawTexture(new Vector2(588, 718), textures["remoteIP"]);
		GUIBox.GUIDrawTexture(new Vector2(520, 799), textures["password"]);
		GUIBox.GUIDrawTexture(new Vector2(1163, 718), textures["remotePort"]);
		
		this.playerName = GUIBox.GUITextField (new Vector2(770, 599), this.playerName, textures["textFieldLarge"]);
		clientObject.remoteIP = GUIBox.GUITextField (new Vector2(770, 698), clientObject.remoteIP, textures["textFieldLarge"]);
		clientObject.remotePassword = GUIBox.GUITextField (new Vector2(770, 806), clientObject.remotePassword, textures["textFieldLarge"]);
		int remotePort;
		// Same per-frame parse as the listen port: invalid text reverts to the current remotePort.
		if(int.TryParse(GUIBox.GUITextField (new Vector2(1291, 701), clientObject.remotePort.ToString(), textures["textFieldSmall"]), out remotePort)) {
			clientObject.remotePort = remotePort;
		}
		
		if(GUIBox.GUIDrawButton(new Vector2(438, 933), textures["btnBack"], textures["btnBackActive"])) {
			this.lobbyMode = LobbyMode.Main;
		}
		
		if(GUIBox.GUIDrawButton(new Vector2(1170, 920), textures["btnConnect"], textures["btnConnectActive"])) {
			// Connects with whatever was typed, without consulting the server list.
			clientObject.ConnectToServer();
			PlayerPrefs.SetString("playerName", this.playerName);
			PlayerPrefs.Save();
		}
	}
	
	void DrawLobby() {
		GUIBox.GUIDrawTexture(new Vector2(450, 542), textures["window"]);
		GUIBox.GUIDrawTexture(new Vector2(511, 587), textures["players"]);
		GUIBox.GUIDrawTexture(new Vector2(988, 586), textures["levels"]);
		
		// Hosting returns the server's table and joining returns the client's; the null case is
		// unreachable because OnGUI calls DrawLobby only while connected.
		Dictionary<NetworkPlayer, PlayerData> allPlayerData = GetPlayerData();
		
		playerScrollPosition = GUIBox.GUIBeginScrollView(new Vector2(500, 629), playerScrollPosition, textures["list"], allPlayerData.Keys.Count*54);
		
		List<PlayerData> playerDataObjects = new List<PlayerData>(allPlayerData.Values);
		
		// List.Sort uses PlayerData's own comparison, so row order follows it rather than
		// dictionary order.
		playerDataObjects.Sort();
		
		foreach(PlayerData data in playerDataObjects) {
			NetworkPlayer networkPlayer = data.networkPlayer;
			String displayName = data.playerName;
			
			// Make our name stand out
			if(networkPlayer == Network.player) {
				menuSkin.label.normal.textColor = new Color(126f/255, 25f/255, 31f/255, 1.0f);
			} else {
				menuSkin.label.normal.textColor = Color.black;
			}
			
			// Each row sits at its sorted index times 54 layout pixels, matching the content
			// height above.
			float yOffset = 54 * playerDataObjects.IndexOf(data);
			
			// Draw the checkmark if they've already selected their map
			if(data.levelData != null && data.levelData.Length > 0) {
				GUIBox.GUIDrawTexture(new Vector2(0, yOffset+17), textures["check"]);
			}
			
			GUIBox.GUIListLabel (new Vector2(34, yOffset), displayName);
		}
		
		GUI.EndScrollView();		
		
		// Rebuilt from disk each frame; enumeration order of the dictionary decides row order,
		// with currentIndex tracking the row.
		Dictionary<String, String> storedMaps = GetStoredMaps();
		
		int currentIndex = 0;
		levelScrollPosition = GUIBox.GUIBeginScrollView(new Vector2(984, 629), levelScrollPosition, textures["list"], storedMaps.Keys.Count * 56);
		foreach(String mapName in storedMaps.Keys) {
			
			String pathToFile = storedMaps[mapName];
			
			menuSkin.label.normal.textColor = Color.black;
			
			float yOffset = 56 * currentIndex;
			Rect toggleRect = new Rect(0, yOffset*guiScale.y, 357*guiScale.x, 56*guiScale.y);
			// The file is read and sent only when the selection changes, not on every frame that
			// the row stays selected.
			if(GUI.Toggle(toggleRect, this.selectedLevel == mapName, mapName)) {
				if (this.selectedLevel != mapName) {
					this.selectedLevel = mapName;
					
					String levelData = File.ReadAllText(pathToFile);
					
					// The host writes its own entry in the server table, while a client goes
					// through SetLevelData.
					if(serverObject.IsConnected) {
						serverObject.SetPlayerLevelData(Network.player, levelData);
					}
					if(clientObject.IsConnected) {
						clientObject.SetLevelData(levelData);
					}
				}
			}
			
			currentIndex++;
		}
		GUI.EndScrollView();
		
		// After stopping or disconnecting, the next OnGUI sees IsConnected false and returns to
		// Main; clearing the selection prevents a stale highlight on re-entry.
		if(GUIBox.GUIDrawButton(new Vector2(438, 933), textures["btnBack"], textures["btnBackActive"])) {
			if(serverObject.IsConnected) {
				serverObject.StopServer();
			}
			if(clientObject.IsConnected) {
				clientObject.Disconnect();
			}
			this.selectedLevel = String.Empty;
		}
		
		// Only the host sees Start, drawn greyed and unclickable until AllPlayersSelectedMap is
		// true.
		if(serverObject.IsConnected) {
			if(!serverObject.AllPlayersSelectedMap) {
				GUI.color = new Color(0.8f, 0.8f, 0.8f, 1.0f);
				GUIBox.GUIDrawTexture(new Vector2(1170, 920), textures["btnStart"]);
				GUI.color = Color.white;
			} else if(GUIBox.GUIDrawButton(new Vector2(1170, 920), textures["btnStart"], textures["btnStartActive"])) {
				serverObject.StartGame();
			}
		}
	}
	
	/// <summary>
	/// Scales skin metrics by guiScale; OnGUI calls this before recomputing guiScale, so it uses
	/// the previous frame's scale, and Vector2.one on the first frame.
	/// </summary>
	void UpdateGUISkin() {
		Texture2D verticalBar = this.textures["scrollbarBackground"];
		menuSkin.verticalScrollbar.fixedWidth = verticalBar.width * guiScale.x;
		
		Texture2D verticalBarThumb = this.textures["scrollbarBar"];
		menuSkin.verticalScrollbarThumb.fixedWidth = (verticalBarThumb.width + 3) * guiScale.x;
		
		menuSkin.verticalScrollbarUpButton.fixedHeight = -12 * guiScale.y;
		menuSkin.verticalScrollbarDownButton.fixedHeight = -11 * guiScale.y;
		
		// Fonts are 32 at layout scale; for example, a y scale of 0.5 gives 16.
		menuSkin.textField.fontSize = (int)(32*guiScale.y);
		menuSkin.label.fontSize = (int)(32*guiScale.y);
		menuSkin.toggle.fontSize = (int)(32*guiScale.y);
		menuSkin.button.fontSize = (int)(32*guiScale.y);
	}
	
	void DrawLogoAndWebsite() {
		
		// Logos
		if(GUIBox.GUIDrawButton(this.facebookButtonPosition, this.facebookButtons[0], this.facebookButtons[1])) {
			Application.OpenURL("https://social.example/pages/tower-master");
		}
		
		if(GUIBox.GUIDrawButton(this.twitterButtonPosition, this.twitterButtons[0], this.twitterButtons[1])) {
			Application.OpenURL("https://microblog.example/studio");
		}
		
		if(GUIBox.GUIDrawButton(this.websiteButtonPosition, this.websiteButtons[0], this.websiteButtons[1])) {
			Application.OpenURL("http://studio.example/games/tower-master/");
		}
		
		if(GUIBox.GUIDrawButton(this.helpButtonPosition, this.helpButtons[0], this.helpButtons[1])) {
			Application.OpenURL("http://studio.example/games/tower-master/#faq");
		}
		
		GUIBox.GUIDrawTexture(this.triangleLogoPosition, this.triangleLogo);
		
		// Build label
		Color currentColor = GUI.skin.label.normal.textColor;
		GUI.skin.label.normal.textColor = Color.white;
		Vector2 scaledPosition = GUIBox.ScaleVector2(this.buildStringPosition);
		Rect rect = new Rect(scaledPosition.x, scaledPosition.y, 300f * GUIBox.guiScale.x, 80f * GUIBox.guiScale.y);
		GUI.Label(rect, MainMenu.buildVersion);
		GUI.skin.label.normal.textColor = currentColor;
	}
	
	void OnGUI() {
		
		GUI.depth = 0;
		
		UpdateGUISkin();
		
		// menuSkin is installed for this pass only and the previous skin is restored at the end,
		// so other GUI code keeps its own skin.
		GUISkin originalSkin = GUI.skin;
		GUI.skin = menuSkin;
		
		// Find GUI scale (how much do we need to scale textures given current screen dimensions)
		Texture2D background = this.textures["background"];
		// Example: a 1280x720 screen over a 1920x1080 background gives about (0.667, 0.667).
		guiScale.x = (float)Screen.width / background.width;
		guiScale.y = (float)Screen.height / background.height;
		
		// Let GUIBox know what it can assume the scale is
		GUIBox.guiScale = guiScale;
		
		GUIBox.GUIDrawTexture(new Vector2(0, 0), this.textures["background"]);
		
		DrawLogoAndWebsite();
		
		// Main and CreateServer show the logo, and any Chat left from an earlier lobby is
		// destroyed across the network.
		if(lobbyMode != LobbyMode.Lobby && lobbyMode != LobbyMode.ConnectToServer) {
			GUIBox.GUIDrawTexture (new Vector2(568, 45), this.textures["logo"]);
			
			if(chatObject != null) {
				Network.Destroy(chatObject.gameObject);
				chatObject = null;
			}
		}
		
		switch(lobbyMode) {
		case LobbyMode.Main:
			DrawMain();
			break;
		case LobbyMode.CreateServer:		
			DrawCreateServer();
			
			// The chat is network-instantiated in group 0 only on this CreateServer-to-Lobby
			// transition, so a host gets one chat per connection.
			if(IsConnected) {
				this.lobbyMode = LobbyMode.Lobby;
				this.chatObject = (Chat)Network.Instantiate(chatPrefab, Vector3.zero, Quaternion.identity, 0);
				this.chatObject.name = "Chat";
				this.chatObject.chatName = this.playerName;
			}
			
			break;
		case LobbyMode.ConnectToServer:	
			DrawConnectToServer();
			
			if(IsConnected) {
				this.lobbyMode = LobbyMode.Lobby;
			}
			break;
		case LobbyMode.Lobby: 
			// Found by name each frame because a joining client receives the chat through network
			// instantiation; its display name follows playerName.
			GameObject chatObjectInScene = GameObject.Find("Chat");
			if(chatObjectInScene != null) {
				this.chatObject = chatObjectInScene.GetComponent<Chat>();
				this.chatObject.chatName = this.playerName;
			}
			
			// Losing the connection for any reason drops back to Main.
			if(!IsConnected) {
				this.lobbyMode = LobbyMode.Main;
			} else {
				DrawLobby();
			}
			
			break;
		}
		
		GUI.skin = originalSkin;
	}
	
	/// <summary>
	/// Destroys the handler, server and client so the next lobby Start creates fresh ones, then
	/// loads the MainMenu scene.
	/// </summary>
	void ExitLobby() {
		Destroy(this.serverObject.networkHandler.gameObject);
		Destroy(this.serverObject.gameObject);
		Destroy(this.clientObject.gameObject);
		
		if(this.chatObject != null) {
			Network.Destroy(this.chatObject.gameObject);
		}	
		
		Application.LoadLevel("MainMenu");
	}
	
	/// <summary>
	/// True when either endpoint is connected; drives every screen transition in OnGUI.
	/// </summary>
	bool IsConnected {
		get {
			return clientObject.IsConnected || serverObject.IsConnected;
		}
	}
	
	/// <summary>
	/// The server table takes priority when both endpoints report a connection.
	/// </summary>
	Dictionary<NetworkPlayer, PlayerData> GetPlayerData() {
		if(serverObject.IsConnected) {
			return serverObject.playerData;
		} else if(clientObject.IsConnected) {
			return clientObject.playerData;
		} else {
			return null;
		}
	}
	
}
