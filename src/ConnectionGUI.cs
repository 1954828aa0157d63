/*
 * Draws a networked lobby in OnGUI, where the static ScreenId chooses the page: 0 main, 1 host
 * setup, 2 client setup, 3 host lobby, 4 client lobby. screenBgs is indexed the same way. Setup
 * pages move to their lobby once the peer is no longer disconnected, and lobbies fall back when it
 * is. A client can send a map's text to the server with SendClientLevel. The host starts the game
 * by sending LoadLevel with its own selected file to every peer, which loads the scene, hands the
 * text to LevelLoader and destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConnectionGUI : MonoBehaviour {
  /// <summary>
  /// Static, so the page index and the received level text outlive this instance; Start resets
  /// both.
  /// </summary>
  public static int ScreenId;
  public static string clientLevelData;

  public List<Texture2D> screenBgs;
  public GUISkin skin;

  /// <summary>
  /// Not reset in Start, so prefixes keep rising across sessions within one run.
  /// </summary>
  private static int lastLevelPrefix = 0;

  private bool useNAT;
  private string selectedFilename;

  private string remoteIP = "192.168.0.58";
  private int remotePort = 25000;
  private int listenPort = 25000;
  private Vector2 scrollPosition = Vector2.zero;
  private string nickname = string.Empty;

  public float scaleFactorX;
  public float scaleFactorY;

  private void Start() {
    // Keeps this object across scene loads, so LoadLevel can carry on after Application.LoadLevel.
    DontDestroyOnLoad(this);
    Network.maxConnections = 1;
    selectedFilename = string.Empty;
    ScreenId = 0;
    clientLevelData = string.Empty;
    screenBgs = new List<Texture2D>();
    // Five entries, one per ScreenId; pages 1 and 2 share a background, as do pages 3 and 4.
    screenBgs.Add(Resources.Load("GUI/start_bg") as Texture2D);
    screenBgs.Add(Resources.Load("GUI/lobby2_bg") as Texture2D);
    screenBgs.Add(Resources.Load("GUI/lobby2_bg") as Texture2D);
    screenBgs.Add(Resources.Load("GUI/lobby3_bg") as Texture2D);
    screenBgs.Add(Resources.Load("GUI/lobby3_bg") as Texture2D);
  }

  private void OnGUI() {
    GUI.skin = skin;
    // Layout is written for a 1000 by 768 screen; e.g. 1920x1080 gives factors 1.92 and about
    // 1.41.
    scaleFactorX = Screen.width / 1000.0f;
    scaleFactorY = Screen.height / 768.0f;
    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), screenBgs[ScreenId]);

    switch (ScreenId) {
      case 0:
        DrawLobbyMain();
        break;
      case 1:
        DrawHostConnectScreen();
        break;
      case 2:
        DrawClientConnectScreen();
        break;
      case 3:
        DrawHostLobby();
        break;
      case 4:
        DrawClientLobby();
        break;
    }
  }

  /// <summary>
  /// The yield lets the load happen first. Destroy(this) then removes only this component, not the
  /// GameObject kept by DontDestroyOnLoad.
  /// </summary>
  public IEnumerator ToMain() {
	  Application.LoadLevel("MainMenu");
	  yield return 1;
	  Destroy(this);
	}

  private void DrawLobbyMain() {
    if (GUI.Button(new Rect(350 * scaleFactorX, 400 * scaleFactorY, 300 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("HostButton"))) {
      nickname = "Host";
      ScreenId = 1;
      // Clears level text that a previous session may have left, so the host lobby starts at
      // "(Without level)".
      clientLevelData = string.Empty;
    }

    if (GUI.Button(new Rect(350 * scaleFactorX, 470 * scaleFactorY, 300 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("JoinButton"))) {
      nickname = "Client";
      ScreenId = 2;
    }

    if (GUI.Button(new Rect(350 * scaleFactorX, 540 * scaleFactorY, 300 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("BackButton"))) {
			StartCoroutine("ToMain");
    }
  }

  private void DrawHostConnectScreen() {
    if (Network.peerType == NetworkPeerType.Disconnected) {
      if (GUI.Button(new Rect(200 * scaleFactorX, 650 * scaleFactorY, 150 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("LobbyBack") )) {
        ScreenId = 0;
      }

      if (GUI.Button(new Rect(650 * scaleFactorX, 650 * scaleFactorY, 150 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("ConnectButton"))) {
        // The 1 passed here is the connection limit for this server start: one client, as Start needs.
        Network.InitializeServer(1, listenPort, useNAT);
        // SendMessage with DontRequireReceiver reaches every GameObject and skips those without an
        // OnNetworkLoadedLevel method.
        Object[] objects = FindObjectsOfType(typeof(GameObject));
        foreach (GameObject go in objects) {
          go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
        }
      }

      // Shares remoteIP with the client page; only listenPort is used when hosting.
      remoteIP = GUI.TextField(new Rect(410 * scaleFactorX, 480 * scaleFactorY, 150 * scaleFactorX, 50 * scaleFactorY), remoteIP, skin.GetStyle("lobbytextfield"));
      int parsedPort;
      // The field is redrawn from listenPort on each pass. Text that fails to parse, such as "25a"
      // or an empty box, is dropped and the old port stays.
      if (int.TryParse(GUI.TextField(new Rect(675 * scaleFactorX, 480 * scaleFactorY, 50 * scaleFactorX, 50 * scaleFactorY), listenPort.ToString(), skin.GetStyle("lobbytextfield") ), out parsedPort)) {
        listenPort = parsedPort;
      }
      nickname = GUI.TextField(new Rect(410 * scaleFactorX, 550 * scaleFactorY, 150 * scaleFactorX, 50 * scaleFactorY), nickname, skin.GetStyle("lobbytextfield"));
    } else {
      // InitializeServer changes peerType, so the next GUI pass lands in the host lobby.
      ScreenId = 3;
    }
  }

  private void DrawClientConnectScreen() {
    if (Network.peerType == NetworkPeerType.Disconnected) {
      if (GUI.Button(new Rect(200 * scaleFactorX, 650 * scaleFactorY, 150 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("LobbyBack"))) {
        ScreenId = 0;
      }

      if (GUI.Button(new Rect(650 * scaleFactorX, 650 * scaleFactorY, 150 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("ConnectButton"))) {
        // The returned error is only logged; on success Unity calls OnConnectedToServer.
        NetworkConnectionError error = Network.Connect(remoteIP, remotePort);
        Debug.Log(error);
      }

      remoteIP = GUI.TextField(new Rect(410 * scaleFactorX, 480 * scaleFactorY, 150 * scaleFactorX, 50 * scaleFactorY), remoteIP, skin.GetStyle("lobbytextfield"));
      int parsedPort;
      if (int.TryParse(GUI.TextField(new Rect(675 * scaleFactorX, 480 * scaleFactorY, 50 * scaleFactorX, 50 * scaleFactorY), remotePort.ToString(), skin.GetStyle("lobbytextfield") ), out parsedPort)) {
        remotePort = parsedPort;
      }
      nickname = GUI.TextField(new Rect(410 * scaleFactorX, 550 * scaleFactorY, 150 * scaleFactorX, 50 * scaleFactorY), nickname, skin.GetStyle("lobbytextfield"));
    } else {
      // Any state but Disconnected, Connecting included, moves the client to its lobby.
      ScreenId = 4;
    }
  }

  private void DrawHostLobby() {
    if (Network.peerType == NetworkPeerType.Disconnected) {
      // A finished Disconnect sends the host back to its setup page.
      ScreenId = 1;
    } else {
      string ipAddress = Network.player.ipAddress;
      string port = Network.player.port.ToString();
      GUI.Label(new Rect(450*scaleFactorX, 420*scaleFactorY, 250*scaleFactorX, 40*scaleFactorY), "IP Adress: " + ipAddress + ":" + port, skin.GetStyle("lobbytextfield"));
      if (GUI.Button(new Rect(200 * scaleFactorX, 650 * scaleFactorY, 150 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("LobbyBack") )) {
        // 200 is the timeout in milliseconds for notifying peers.
        Network.Disconnect(200);
      }

      if (Network.peerType == NetworkPeerType.Server) {
        if (Network.connections.Length > 0) {
          for (int i = 0; i < Network.connections.Length; i++) {
            // The label only shows whether a client map has arrived; the host's own selected file
            // is what gets loaded.
            string levelState = string.IsNullOrEmpty(clientLevelData) ? "(Without level)" : "(With level)";
            // Rows step 40 unscaled pixels down per connection, and text appears only when there
            // is exactly one connection.
            GUI.Label(new Rect((280 * scaleFactorX), ((500 * scaleFactorY) + i * 40), 250 * scaleFactorX, 80 * scaleFactorY), (Network.connections.Length == 1) ? "Client" + (i + 1) + levelState: "-" ,skin.GetStyle("lobbytextfield"));
          }
        } else {
          // There are no connections on this branch, so this always shows "-".
          GUI.Label(new Rect((280 * scaleFactorX), 500 * scaleFactorY, 250 * scaleFactorX, 80 * scaleFactorY), (Network.connections.Length == 1) ? "Client1" : "-" ,skin.GetStyle("lobbytextfield"));
        }
        if (Network.connections.Length == 1 && !string.IsNullOrEmpty(selectedFilename)) {
          if (GUI.Button(new Rect(650 * scaleFactorX, 650 * scaleFactorY, 150 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("StartButton"))) {
            string levelData = System.IO.File.ReadAllText(selectedFilename);
            Debug.Log(levelData);
            // Clears RPCs buffered in groups 0 and 1 so they are not replayed to peers along with
            // the new LoadLevel.
            Network.RemoveRPCsInGroup(0);
            Network.RemoveRPCsInGroup(1);
            // AllBuffered also runs LoadLevel on the host itself. The pre-increment advances the
            // prefix and sends the new one, which LoadLevel keeps as the last.
            networkView.RPC("LoadLevel", RPCMode.AllBuffered, levelData, ++lastLevelPrefix);
          }
        }
      }

      DrawLevelList();
    }
  }

  private void DrawClientLobby() {
    if (Network.peerType == NetworkPeerType.Disconnected) {
      ScreenId = 2;
    } else {
      GUI.Label(new Rect(280 * scaleFactorX, 500 * scaleFactorY, 250 * scaleFactorX, 80 * scaleFactorY), "Host",skin.GetStyle("lobbytextfield"));

      if (GUI.Button(new Rect(200 * scaleFactorX, 650 * scaleFactorY, 150 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("LobbyBack"))) {
        Network.Disconnect(200);
      }

      if (!string.IsNullOrEmpty(selectedFilename)) {
        if (GUI.Button(new Rect(650 * scaleFactorX, 650 * scaleFactorY, 150 * scaleFactorX, 80 * scaleFactorY), string.Empty, skin.GetStyle("StartButton"))) {
          string levelData = System.IO.File.ReadAllText(selectedFilename);
          // Kept locally as well, so the client holds the same text it sent; the host still loads
          // its own file.
          clientLevelData = levelData;
          Debug.Log("Sending: " + levelData);
          networkView.RPC("SendClientLevel", RPCMode.Server, levelData);
        }
      }

      DrawLevelList();
    }
  }

  [RPC]
  private void SendClientLevel(string levelData) {
    clientLevelData = levelData;
    Debug.Log("Received level data:" + clientLevelData);
  }

  private void DrawLevelList() {
    // The folder is scanned again on every GUI event, so files added while the lobby is open show
    // up at once.
    string myDocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
    string fullDirPath = myDocumentsPath + "/TowerMaster/Maps/";
    string[] filePaths = null;
    try {
      filePaths = System.IO.Directory.GetFiles(fullDirPath);
    } catch (System.Exception) {
    }

    // A failed listing, such as a missing folder, leaves filePaths null and the list empty.
    int fileCount = (filePaths != null) ? filePaths.Length : 0;

    // The content height uses the same scaled spacing as the buttons.
    scrollPosition = GUI.BeginScrollView(new Rect(530 * scaleFactorX, 490 * scaleFactorY, 198 * scaleFactorX, 110 * scaleFactorY), scrollPosition, new Rect(0, 0, 180, fileCount * scaleFactorY * 40));
    // E.g. five files at scale 1 give 200 units of content in a view 110 high, so the list
    // scrolls.
    for (int i = 0; i < fileCount; i++) {
      if (GUI.Button(new Rect(0, i * scaleFactorY * 40, 180 * scaleFactorX, 40 * scaleFactorY), System.IO.Path.GetFileName(filePaths[i]), skin.GetStyle("LevelButton"))) {
        // Keeps the full path; the button shows only the file name.
        selectedFilename = filePaths[i];
      }
    }

    GUI.EndScrollView();
  }

  private void OnConnectedToServer() {
    // Unity calls this on the client once it connects. It sends the same broadcast the host sends
    // after starting its server.
    Object[] objects = FindObjectsOfType(typeof(GameObject));
    foreach (GameObject go in objects) {
      go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
    }
  }

  [RPC]
  public IEnumerator LoadLevel(string userData, int levelPrefix) {
    // A peer that later hosts then advances from this prefix, e.g. 3 becomes 4.
    lastLevelPrefix = levelPrefix;

    // There is no reason to send any more data over the network on the default channel,
    // because we are about to load the level, thus all those objects will get deleted anyway.
    Network.SetSendingEnabled(0, false);

    // We need to stop receiving because first the level must be loaded.
    // Once the level is loaded, RPC's and other state update attached to objects in the level are allowed to fire.
    Network.isMessageQueueRunning = false;

    // All network views loaded from a level will get a prefix into their NetworkViewID.
    // This will prevent old updates from clients leaking into a newly created scene.
    Network.SetLevelPrefix(levelPrefix);
    Application.LoadLevel("MultiplayerTest");
    yield return 1;

    // Allow receiving data again
    Network.isMessageQueueRunning = true;

    // Enable sending data again now that loading is complete. Sending commands like instantiate before
    // the destination scene is fully loaded would be pointless.
    Network.SetSendingEnabled(0, true);
    // Needs a GameObject named LevelLoader with a LevelLoader component in the loaded scene.
    GameObject levelLoaderObject = GameObject.Find("LevelLoader");
    LevelLoader levelLoader = levelLoaderObject.GetComponent<LevelLoader>();
    levelLoader.Load(userData);
    
    // Sent after Load so that handlers see the built level.
    Object[] objects = FindObjectsOfType(typeof(GameObject));
    foreach (GameObject go in objects) {
      go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
    }

    // Removes the object that DontDestroyOnLoad kept, so the lobby GUI no longer draws over the
    // game.
    Destroy(this.gameObject);
  }
}
