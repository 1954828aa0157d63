/*
 * Runs a chat panel that survives scene loads and keeps every message as a formatted string in
 * chatHistory. It draws those strings in an immediate-mode GUI scroll view, scaled from a
 * 1920x1080 reference layout. SendMessage appends the message locally through ReceiveMessage and
 * forwards it by RPC to the other peers. ReceiveMessage also resets the fade timer and asks OnGUI
 * to scroll to the end. Each frame, Update turns fading on only in the in-game level and computes
 * the alpha that OnGUI applies to the whole panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chat: MonoBehaviour {
  public List<string> chatHistory = new List<string>();
  private Vector2 guiScale = Vector2.one;
  /// <summary>
  /// Positions are in reference pixels and are multiplied by guiScale; on a 1280x720 screen, (660,
  /// 180) becomes (440, 120).
  /// </summary>
  private Vector2 chatPosition = new Vector2(660, 180);
  private Vector2 chatPositionIngame = new Vector2(10, 710);
  private bool enterTogglesChat = false;
  public Texture2D chatWindow;
  public Texture2D chatInput;
  public GUISkin menuSkin;
  public string chatName = "Player";
  private string typedMessage = string.Empty;
  private Vector2 scrollPosition = Vector2.zero;
  public float fadeTime = 6;
  private bool doFade = false;
  /// <summary>
  /// Seconds left before the panel disappears; during the last second the alpha ramps linearly from
  /// 1 to 0.
  /// </summary>
  private float timeTillFade = 0;
  private Color guiColor = Color.white;
  /// <summary>
  /// Set by ReceiveMessage and cleared by the next OnGUI, so the view jumps once per new message
  /// instead of being pinned to the bottom.
  /// </summary>
  private bool scrollToEnd = false;
  /// <summary>
  /// Set on each level load so the next OnGUI moves focus to the hidden "Unfocus" button and the
  /// chat input starts the new scene unfocused.
  /// </summary>
  private bool forceUnfocus = false;
  
  void Start() {
    // Keeps the panel across scene loads; Update removes it in any scene other than the two named
    // levels.
    DontDestroyOnLoad(this);
    guiScale = new Vector2(Screen.width/1920f, Screen.height/1080f);
  }

  void OnLevelWasLoaded(int level) {
    forceUnfocus = true;
  }
  
  void Update() {
    // Destroy if loaded into the wrong level.
    if (Application.loadedLevelName != "NewLobby" && Application.loadedLevelName != "NewMultiplayerLevel") {
      Network.Destroy(gameObject);
    }
    
    // Rename for consistency
    gameObject.name = "Chat";
    
    if (Application.loadedLevelName == "NewMultiplayerLevel") {
      enterTogglesChat = true;
      // Checking doFade restarts the 2-second delay only on the first in-game frame; the lobby
      // branch clears doFade, so the delay restarts on re-entering the level.
      if (!doFade) {
        doFade = true;
        timeTillFade = 2f;
      }
    } else {
      enterTogglesChat = false;
      doFade = false;
    }
    
    if (doFade) {
      // While the input has focus, the timer is held at fadeTime. With fadeTime 6, the panel stays
      // opaque for 5 seconds after focus leaves, then a timer of 0.4 gives alpha 0.4.
      if (GUI.GetNameOfFocusedControl() != "ChatInput") {
        if (timeTillFade > 0) {
          timeTillFade -= Time.deltaTime;
        }
        
        if (timeTillFade <= 1f && timeTillFade > 0f) {
          guiColor = new Color(1f, 1f, 1f, timeTillFade);
        } else if (timeTillFade <= 0f) {
          guiColor = Color.clear;
        }
      } else {
        timeTillFade = fadeTime;
        guiColor = Color.white;
      }
    } else {
      guiColor = Color.white;
    }
  }
  
  void SendMessage(string playerName, string text) {
    // Receive it on this client, then send it to the others.
    ReceiveMessage(Network.player, playerName, text);
    
    // With no connections the RPC is skipped, so the message still appears locally.
    if (Network.connections.Length > 0) {
      networkView.RPC(
        "ReceiveMessage", RPCMode.Others, Network.player, playerName, text
      );
    }
  }
  
  [RPC]
  void ReceiveMessage(NetworkPlayer player, string playerName, string text) {
    // With playerName "Player" and text "hi", the line is "[Player] hi".
    chatHistory.Add("[" + playerName + "] " + text);
    scrollToEnd = true;
    // An incoming message makes a faded panel fully visible again for fadeTime seconds.
    guiColor = Color.white;
    timeTillFade = fadeTime;
  }
  
  void OnGUI() {
    // Hacktastic.
    if( (Event.current.keyCode == KeyCode.Tab) || (Event.current.character == '\t') ) {
      Event.current.Use();
    }
    
    if (forceUnfocus) {
      GUI.FocusControl("Unfocus");
      forceUnfocus = false;
    }
    
    // Catch the enter input.
    Event e = Event.current;
    // On Return: if the input is unfocused, it gets focus; if it is focused, a non-empty message
    // is sent. In-game, focus then leaves the input; in the lobby it stays for further typing.
    if (e != null && e.type == EventType.KeyUp) {
      if (e.keyCode == KeyCode.Return) {
        if (GUI.GetNameOfFocusedControl() != "ChatInput") {
          GUI.FocusControl("ChatInput");
        } else {
          if (typedMessage.Length > 0) {
            SendMessage(chatName, typedMessage);
            typedMessage = string.Empty;
          }
          if (enterTogglesChat) {
            GUI.FocusControl("Unfocus");
          }
        }
      }
      
      // Press t to focus the chat.
      if (e.keyCode == KeyCode.T && GUI.GetNameOfFocusedControl() != "ChatInput") {
        GUI.FocusControl("ChatInput");
      }
    }
    
    // GUI.color tints everything drawn after it in this pass, so the fade alpha from Update covers
    // the whole panel.
    GUI.color = guiColor;
    
    // Recomputed on each GUI pass, so a resolution change takes effect; a 720-pixel-high screen
    // gives a font size of (int)21.33 = 21.
    guiScale = new Vector2(Screen.width/1920f, Screen.height/1080f);
    GUI.depth = -10;
    GUI.skin = menuSkin;
    GUI.skin.textField.fontSize = (int)(32*guiScale.y);
    GUI.skin.label.fontSize = (int)(32*guiScale.y);
    
    var currentChatPosition = chatPosition;

    if (Application.loadedLevelName == "NewMultiplayerLevel") {
      currentChatPosition = chatPositionIngame;
    }
    
    // The total height sizes the scroll content and also serves as the scroll target past the last
    // message.
    float heightOfChat = ComputeChatHeight();
    
    if (scrollToEnd) {
      scrollPosition.y = heightOfChat;
      scrollToEnd = false;
    }
    
    GUI.BeginGroup(new Rect(
      currentChatPosition.x * guiScale.x,
      currentChatPosition.y * guiScale.y, 
      (chatWindow.width+55) * guiScale.x, 
      358 * guiScale.y
    ));
    
    GUI.DrawTexture(new Rect(
      0,
      0, 
      chatWindow.width * guiScale.x, 
      chatWindow.height * guiScale.y
    ), chatWindow);
    
    // The content rect below is narrower than the viewport, so long messages wrap instead of
    // scrolling sideways.
    Rect scrollViewRect = new Rect(
      20 * guiScale.x,
      10 * guiScale.y, 
      (chatWindow.width+35) * guiScale.x, 
      (chatWindow.height-20) * guiScale.y
    );
    
    Rect chatMessages = new Rect(
      0,
      0, 
      (chatWindow.width-30) * guiScale.x, 
      heightOfChat
    );
    
    scrollPosition = GUI.BeginScrollView(scrollViewRect, scrollPosition, chatMessages);
    
    // Draw each chat.
    float pos = 0;
    GUI.skin.label.normal.textColor = Color.black;

    // Each label uses the same style and wrap width as ComputeChatHeight, so the stacked labels
    // fill exactly the content height computed earlier.
    foreach (string message in chatHistory) {
      GUIStyle curStyle = GUI.skin.GetStyle("label");
      float wrapWidth = (chatWindow.width-30)*guiScale.x;
      float height = curStyle.CalcHeight(new GUIContent( message ), wrapWidth);
      
      GUI.Label(new Rect(
        0,
        pos, 
        (chatWindow.width-30) * guiScale.x, 
        height
      ), message);
      
      pos += height;
    }

    GUI.EndScrollView();
    
    Rect inputPosition = new Rect(
      0,
      290*guiScale.y, 
      chatInput.width * guiScale.x, 
      chatInput.height * guiScale.y
    );
    // Draw the input box.
    GUI.DrawTexture(inputPosition, chatInput);
    // Shifts the text 5 reference pixels inside the input texture.
    inputPosition.x += 5*guiScale.x;
    inputPosition.width -= 5*guiScale.x;
    GUI.SetNextControlName("ChatInput");
    typedMessage = GUI.TextField(inputPosition, typedMessage);
    
    GUI.EndGroup();
    // The name must be set immediately before the control it labels. This zero-size off-screen
    // button exists only as a focus target for leaving the text field.
    GUI.SetNextControlName("Unfocus");
    GUI.Button(new Rect(-100, 0, 0, 0), string.Empty);
  }
  
  /// <summary>
  /// Returns 0 for an empty history. It must measure with the same style and wrap width as the
  /// drawing loop, or the scroll range will not match what is drawn.
  /// </summary>
  float ComputeChatHeight() {
    float height = 0;
    
    foreach (string message in chatHistory) {
      GUIStyle curStyle = GUI.skin.GetStyle("label");
      float wrapWidth = (chatWindow.width-30)*guiScale.x;
      height += curStyle.CalcHeight(new GUIContent( message ), wrapWidth);
    }
    
    return height;
  }
}
