/*
 * Marks a player entering this trigger as finished, with the taunt state, moves the local owner's
 * camera to an observer view, and reports the player to the MultiplayerLevel found by name in
 * Start.
 */
using UnityEngine;

public class FinishArea : LevelObject {
	public MultiplayerLevel multiplayerLevel;

	void Start () {
		GameObject multiplayerLevelObject = GameObject.Find( "MultiplayerLevel" );
		if ( multiplayerLevelObject != null ) {
			multiplayerLevel = multiplayerLevelObject.GetComponent<MultiplayerLevel>();
		}
	}

	void OnTriggerEnter ( Collider other ) {
		// Entries are ignored if Start found none.
		if ( multiplayerLevel == null ) { return; }
		
		Player player = other.GetComponent<Player>();
		if ( player == null ) { return; }
		
		if ( player.networkView.owner == Network.player ) {
			CameraController cam = Camera.mainCamera.GetComponent<CameraController>();
			cam.SwitchToObserverView( new Vector3( -11, 19, 42 ) );
		}
		
		player.gameState = Player.GameState.PLAYER_FINISH;
		player.ChangeCharacterState( CharacterState.Taunt );
		
		multiplayerLevel.OnPlayerFinished( player );
	}

}
