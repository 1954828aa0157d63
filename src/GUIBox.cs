/*
 * Static IMGUI helpers that take positions in layout units and multiply them by guiScale. Each box
 * is sized from its texture's pixel size. guiScale starts at zero, so it must be assigned before
 * any drawing.
 */
using UnityEngine;

public class GUIBox : MonoBehaviour {
	public static Vector2 guiScale;

	public static Vector2 ScaleVector2(Vector2 vectorToScale) {
		return new Vector2(vectorToScale.x * guiScale.x, vectorToScale.y * guiScale.y);
	}
	
	public static Vector2 GUIBeginScrollView(Vector2 position, Vector2 scrollPosition, Texture2D texture, float contentHeight) {
		GUIDrawTexture(position, texture);
		
		// Inset 10 units across and 12 down, and 50 units wider than the texture.
		Rect inner = new Rect((position.x + 10) * guiScale.x, (position.y + 12) * guiScale.y, (texture.width - 10 + 60) * guiScale.x, (texture.height) * guiScale.y);
		Rect innerSize = new Rect(0,0, inner.width, contentHeight * guiScale.y);

		// Short content is stretched to the view height less 23: e.g. a texture 150 high at scale
		// 1 with content 100 gives 127, so nothing scrolls. The caller must close the view with
		// GUI.EndScrollView.
		if (innerSize.height < inner.height) {
			innerSize.height = inner.height - 23 * guiScale.y;
		}
		
		return GUI.BeginScrollView(inner, scrollPosition, innerSize);
	}
	
	public static string GUITextField(Vector2 position, string text, Texture2D texture) {
		GUIDrawTexture(position, texture);
		
		// Inset 10 from the left and 6 from the top, with 24 and 12 taken off width and height.
		Rect inner = new Rect((position.x + 10) * guiScale.x, (position.y + 6) * guiScale.y, (texture.width - 24) * guiScale.x, (texture.height - 12) * guiScale.y);
		return GUI.TextField(inner, text);
	}
	
	public static Rect GUIDrawTexture(Vector2 position, Texture2D texture) {
		Rect rectPosition = new Rect(position.x * guiScale.x, position.y * guiScale.y, texture.width * guiScale.x, texture.height * guiScale.y);
		GUI.DrawTexture(rectPosition, texture);
		return rectPosition;
	}
	
	public static bool GUIDrawButton(Vector2 position, Texture2D normalTexture, Texture2D activeTexture) {
		Rect rectPosition = new Rect(position.x * guiScale.x, position.y * guiScale.y, normalTexture.width * guiScale.x, normalTexture.height * guiScale.y);
		// A new style is built on each call; the active texture shows while the button is held
		// down.
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.normal.background = normalTexture;
		guiStyle.active.background = activeTexture;
		return GUI.Button(rectPosition, string.Empty, guiStyle);
	}
	
	public static void GUIListLabel(Vector2 position, string text) {
		Rect rectPosition = new Rect(position.x * guiScale.x, position.y * guiScale.y, 323 * guiScale.x, 54 * guiScale.y);
		GUI.Label(rectPosition, text);
	}
}
