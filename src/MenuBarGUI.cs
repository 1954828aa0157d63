/*
 * Draws the editor's menu bar from a serializable set of textures and reports which button was
 * pressed. Layout positions assume a 1920 by 1080 reference screen. Draw and MenuBarRect both set
 * GUIBox.guiScale from the current screen size before drawing or measuring. The caller acts on the
 * enum that Draw returns.
 */
using UnityEngine;

[System.Serializable]
public class MenuBarGUI {
	public Texture2D menuBar;
	public Texture2D titleBar;

	public Texture2D[] newButton = new Texture2D[2];
	public Texture2D[] saveButton = new Texture2D[2];
	public Texture2D[] loadButton = new Texture2D[2];
	
	public Texture2D[] playButton = new Texture2D[2];
	public Texture2D[] stopButton = new Texture2D[2];
	
	public Texture2D[] exitButton = new Texture2D[2];

	
	/// <summary>
	/// If more than one button reports a press in the same Draw call, the one checked last wins.
	/// </summary>
	public enum MenuBarGUIButtonPressed {
        None, New, Save, Load, Play, Stop, Exit,
    }
    
    public MenuBarGUI() {
    }
	
    public MenuBarGUIButtonPressed Draw(string mapName, bool isInPlayMode) {
        // Make sure menu bar is at the position (0, 0) (top left) of the screen
        // regardless of its scale
        GUIBox.guiScale = new Vector2(Screen.width/ 1920f, Screen.height/ 1080f);
        GUIBox.GUIDrawTexture(new Vector2(0, 0), menuBar);

        MenuBarGUIButtonPressed pressed = MenuBarGUIButtonPressed.None;
        
        // Buttons are aligned left with a distance of 10 (not scaled) pixels between the buttons
        float x = 20;
        
        if (GUIBox.GUIDrawButton(new Vector2(x, 20), newButton[0], newButton[1])) {
            pressed = MenuBarGUIButtonPressed.New;
        }
        // Buttons advance by their unscaled texture width plus 10; for example, a 184 pixel New
        // button puts Save at x = 214.
        x += newButton[0].width + 10;
        
        if (GUIBox.GUIDrawButton(new Vector2(x, 20), saveButton[0], saveButton[1])) {
            pressed = MenuBarGUIButtonPressed.Save;
        }
        x += saveButton[0].width + 10;
        
        if (GUIBox.GUIDrawButton(new Vector2(x, 20), loadButton[0], loadButton[1])) {
            pressed = MenuBarGUIButtonPressed.Load;
        }
        
        // Center title and display level name
        GUIBox.GUIDrawTexture(new Vector2((menuBar.width - titleBar.width) / 2f, 20), titleBar);
	
	GUIStyle style = new GUIStyle();
        style.alignment = TextAnchor.UpperCenter;
        // The font scales with the height ratio, so it is 40 on a 1080 pixel tall screen.
        style.fontSize = (int) (40 * GUIBox.guiScale.y);
        style.normal.textColor = Color.white;
        // GUI.Label takes screen pixels, so the reference coordinates are multiplied by guiScale
        // here.
        Rect rect = new Rect((menuBar.width - titleBar.width) / 2f * GUIBox.guiScale.x, 
                             20 * GUIBox.guiScale.y, 
                             titleBar.width * GUIBox.guiScale.x, 
                             titleBar.height * GUIBox.guiScale.y);
        rect.x += 10; rect.y += 5; rect.width -= 20; rect.height -= 15;
        GUI.Label(rect, "Tower of", style);

        // Display level name
        style.alignment = TextAnchor.LowerCenter;
        style.fontSize = (int) (50 * GUIBox.guiScale.y);
        GUI.Label(rect, mapName, style);
        
        // Exit and play buttons are aligned right with a distance of 10 (not scaled) pixels between the buttons
        x = 1910 - exitButton[0].width;
        if (GUIBox.GUIDrawButton(new Vector2(x, 20), exitButton[0], exitButton[1])) {
            pressed = MenuBarGUIButtonPressed.Exit;
        }
        // Play and stop share the slot left of exit, sized by the play button's width.
        x -= playButton[0].width;
        x -= 10;
        if (isInPlayMode) {
            if (GUIBox.GUIDrawButton(new Vector2(x, 20), stopButton[0], stopButton[1])) {
                pressed = MenuBarGUIButtonPressed.Stop;
            }
        }
        else {
            if (GUIBox.GUIDrawButton(new Vector2(x, 20), playButton[0], playButton[1])) {
                pressed = MenuBarGUIButtonPressed.Play;
            }
        }
        
        return pressed;
    }
	
	/// <summary>
	/// Gives the bar's screen-space rectangle; it updates guiScale first, so it is correct even
	/// before Draw runs.
	/// </summary>
	public Rect MenuBarRect {
        get {
            GUIBox.guiScale = new Vector2(Screen.width/ 1920f, Screen.height/ 1080f);
            return new Rect(0, 0, menuBar.width * GUIBox.guiScale.x, menuBar.height * GUIBox.guiScale.y);
        }
    }
}
