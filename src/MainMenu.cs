using UnityEngine;

/// <summary>
/// The main menu scene's object; the lobby shows its build version.
/// </summary>
public class MainMenu : MonoBehaviour {
	public static string buildVersion = "Build 1.0";
}
