/*
 * Controls one player character. On the locally owned copy, or when offline, Update turns input
 * into movement through the CharacterController and picks a CharacterState. Every copy hands that
 * state to the animation controller each frame. State, name and skin changes are sent from the
 * owner to the other peers by RPC. A trap death plays effects and tells MultiplayerLevel; when the
 * death animation ends, FadeOut dissolves the mesh, moves the player to the spawn point, resets it
 * to Idle and fades it back in.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// These values travel as ints through the UpdateCharacterState RPC, so every peer must use the
/// same numbering.
/// </summary>
public enum CharacterState {
	Idle = 0,
	Run = 1,
	Jump = 2,
	Taunt = 3,
	Victory = 4,
	Dead = 5,
}

public class Player : MonoBehaviour {

	public CharacterState characterState = CharacterState.Idle;
	
	/// <summary>
	/// Update only reads input while in PLAYER_RUN; OnGUI draws an end box for PLAYER_WON and
	/// PLAYER_QUIT.
	/// </summary>
	public enum GameState {
		PLAYER_RUN = 0,
		PLAYER_WON = 1,
		PLAYER_FINISH = 2,
		PLAYER_QUIT = 3,		
	};	

	public GameState gameState = GameState.PLAYER_RUN;

    string leftPlayerName;
    NetworkPlayer winningPlayer;
	
	/// <summary>
	/// Smoothed horizontal input, kept between frames so that it can decay after the key is
	/// released.
	/// </summary>
	float xMove = 0.0f;
	
	CharacterController characterController = null;
	CharacterAnimationController animationController = null;
	public float speed = 5.0f;
	public float jumpSpeed = 8.0f;
	public float gravity = 20.0f;
	/// <summary>
	/// Kept between frames so that vertical speed builds up under gravity while airborne; the taunt
	/// and victory callbacks also read its x.
	/// </summary>
	Vector3 moveDirection = Vector3.zero;
	
	public CharacterName characterName = null;
	
	public AudioSource jumpAudio = null;
	public AudioSource deathAudio = null;
	public AudioSource tauntAudio = null;
	public AudioSource walkAudio = null;

	public SkinnedMeshRenderer playerMeshRenderer = null;
	public ParticleSystem bloodParticles = null;
	public GameObject bloodSplatterPrefab = null;
	
	public AudioClip[] deathSounds = null;
	public AudioClip[] deathYells = null;
	
	public Texture2D[] textures = null;
	
	void Start () {
		CameraController cameraController = Camera.mainCamera.GetComponent<CameraController>();
		
		if (cameraController != null) {
			cameraController.allPlayers.Add(this);
		}
		
		// The player that to be followed by the camera is
		// the owner (if we're not hosting) or us if we are hosting.
		if (networkView.viewID.isMine || Network.peerType == NetworkPeerType.Disconnected) {
			if (cameraController != null) {
				cameraController.target = this;
			}
		}
		
		characterController = GetComponent<CharacterController>();
		
		// A CharacterAnimationController must exist in a child, or the callback wiring below
		// fails.
		animationController = GetComponentInChildren<CharacterAnimationController>();
		animationController.OnTauntAnimationEnded = OnTauntAnimationEnded;
		animationController.OnVictoryAnimationEnded = OnVictoryAnimationEnded;
		animationController.OnDeadAnimationEnded = OnDeadAnimationEnded;
		
		gameState = GameState.PLAYER_RUN;
		
		// Only the owner's copy, or a copy with no connections, gets the listener, so the listener
		// follows the locally controlled player.
		if (networkView.owner == Network.player || Network.connections.Length == 0) {
			gameObject.AddComponent<AudioListener>();
		}
	}
	
	[RPC] 
	public void LoadSkin(NetworkPlayer source, int textureIndex) {
		// The index wraps around the texture count: with 5 textures, index 7 picks texture 2.
		textureIndex %= textures.Length;
		Texture2D newTexture = textures[textureIndex];
		
		playerMeshRenderer.material.mainTexture = newTexture;
		
		// Only the sender's machine forwards the call; on receivers source is not Network.player,
		// so the RPC is not sent again.
		if (source == Network.player) {
			networkView.RPC("LoadSkin", RPCMode.Others, source, textureIndex);
		}
	}
	
	void OnDestroy() {
		if (Camera.mainCamera == null) {
			return;
		}
		
		CameraController cameraController = Camera.mainCamera.GetComponent<CameraController>();
		
		// Remove ourselves from the camera track list
		if (cameraController != null && cameraController.allPlayers.Contains(this)) {
			cameraController.allPlayers.Remove(this);
		}
	}
	
	/// <summary>
	/// Repeated states are ignored, and once Dead no change is accepted here; FadeOut leaves Dead
	/// by calling UpdateCharacterState directly.
	/// </summary>
	public void ChangeCharacterState(CharacterState characterState) {
		if (this.characterState != characterState) {
            
            if (this.characterState != CharacterState.Dead)
                UpdateCharacterState((int)characterState);
		}
	}
	
	[RPC]
	void UpdateCharacterState(int characterState) {
		this.characterState = (CharacterState)characterState;
		
		// Only the owner forwards to others, so peers that receive the RPC do not echo it back.
		if (Network.connections.Length > 0 && networkView.owner == Network.player) {
			networkView.RPC("UpdateCharacterState", RPCMode.Others, characterState);
		}
	}
	
	public void KilledByTrap(Trap trap) {
		// Prevents a second set of effects and a second PlayerDied report while already dead.
		if (characterState == CharacterState.Dead) {
			return;
		}
		
		if (bloodParticles != null) {
			bloodParticles.Play();
		}
		
		ChangeCharacterState(CharacterState.Dead);
		
		// The integer Random.Range excludes its upper bound, so any clip can be picked; both
		// arrays must be non-empty.
		AudioSource.PlayClipAtPoint(deathSounds[Random.Range(0, deathSounds.Length)], transform.position);
		AudioSource.PlayClipAtPoint(deathYells[Random.Range(0, deathYells.Length)], transform.position);

		GameObject multiplayerLevelObject = GameObject.Find("MultiplayerLevel");
						
		if (multiplayerLevelObject != null) {
			MultiplayerLevel multiplayerLevelScript = multiplayerLevelObject.GetComponent<MultiplayerLevel>();
			multiplayerLevelScript.PlayerDied(this, trap);
		}
	}
	
	void OnTauntAnimationEnded() {
		// Return to Idle only when standing still on the ground; otherwise Update's run or jump
		// branch sets the state.
		if (moveDirection.x == 0 && characterController.isGrounded) {
			ChangeCharacterState(CharacterState.Idle);
		}
	}
	
	void OnVictoryAnimationEnded() {
		if (moveDirection.x == 0 && characterController.isGrounded) {
			ChangeCharacterState(CharacterState.Idle);
		}
	}
	
	void OnDeadAnimationEnded() {
		StartCoroutine("FadeOut");
	}
	
	IEnumerator FadeOut() {
		Material mat = playerMeshRenderer.materials[0];
		
		// Raises the alpha cutoff by 0.02 per frame up to 0.5, about 25 frames, dissolving the
		// mesh before the respawn.
		for (float f = 0f; f < 0.5f; f += 0.02f) {
			mat.SetFloat("_Cutoff", f);
			yield return null;
		}
		
		// Needs an object named "Level" with a Level component that has a start area.
		GameObject levelObject = GameObject.Find("Level");
		Level level = levelObject.GetComponent<Level>();
		transform.position = level.startArea.spawnLocation.position;
		
		yield return null;
		
		// Called directly because ChangeCharacterState refuses to leave Dead.
		UpdateCharacterState( (int) CharacterState.Idle);
		
		for (float f = 0.5f; f > 0f; f -= 0.02f) {
			mat.SetFloat("_Cutoff", f);
			yield return null;
		}
		
		// The float steps may not land exactly on zero, so the cutoff is forced to 0 to leave the
		// mesh fully visible.
		mat.SetFloat("_Cutoff", 0f);
	}
	
	void Update() {
		if (networkView.viewID.isMine || Network.peerType == NetworkPeerType.Disconnected) {
			if (gameState == GameState.PLAYER_RUN) {
				// The axis is negated, so holding right gives a negative xMove, and the character
				// then turns to -90 degrees below.
				float horizontalMove = -Input.GetAxis("Horizontal");
				
				if (horizontalMove != 0) {
					xMove = horizontalMove;
				} else {
					// Without input the value decays: 1.0 becomes 0.7, 0.49, 0.343, 0.24, 0.168
					// and then 0.118, which the check below snaps to 0, six frames after release.
					xMove *= 0.7f;
				}
				
				if (Mathf.Abs(xMove) <= 0.15f) {
					xMove = 0;
				}
				
				if (characterState == CharacterState.Dead) {
					xMove = 0f;
				}
			
				if (characterController.isGrounded) {
					// Rebuilding the vector on the ground drops any fall speed left over; the
					// gravity step below still pushes slightly down each frame.
					moveDirection = new Vector3(xMove * speed, 0, 0);
					
					// Checked in priority order: jump, then run, then taunt, then victory.
					if (Input.GetButtonDown("Jump") && characterState != CharacterState.Dead) {
						moveDirection.y = jumpSpeed;
						ChangeCharacterState(CharacterState.Jump);
					}
					else if (moveDirection != Vector3.zero) {
						ChangeCharacterState(CharacterState.Run);
					}
					else if (Input.GetButton("Fire1")) {
						ChangeCharacterState(CharacterState.Taunt);
					}
					else if (Input.GetButton("Fire2")) {
						ChangeCharacterState(CharacterState.Victory);
					}
					else if (characterState != CharacterState.Taunt && characterState != CharacterState.Victory) {
						ChangeCharacterState(CharacterState.Idle);
					}
				}
				else {
					// In the air, x keeps its last value when there is no input, so the character
					// carries its momentum.
					if (xMove != 0) {
						moveDirection.x = xMove * speed;
					}
				}
				
				moveDirection.y -= gravity * Time.deltaTime;
				
				characterController.Move(moveDirection * Time.deltaTime);

				// Facing changes only when x is non-zero, so standing still keeps the last
				// direction.
				if (moveDirection.x > 0) {
					transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
				}
				else if (moveDirection.x < 0) {
					transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
				}
			}
		}
		
		// Runs on every copy, so remote players animate from the state they receive by RPC.
		animationController.newState = characterState;
	}
	
	[RPC] 
	public void SetPlayerName(string playerName) {
		characterName.characterName = playerName;
		gameObject.name = "Player (" + playerName + ")";
		
		// Same owner-only forwarding as the other RPCs, which prevents an echo.
		if (networkView.owner == Network.player) {
			networkView.RPC("SetPlayerName", RPCMode.Others, playerName);
		}
	}

	[RPC]
	void OnPlayerLeft(string player) {
		leftPlayerName = player;
		// Stops input handling in Update and makes OnGUI show the disconnect box.
		gameState = GameState.PLAYER_QUIT;
	}

    void OnGUI() {
		if (gameState == GameState.PLAYER_WON) {
            GUI.Box(new Rect(10, 10, 100, 200), "Player: " + winningPlayer.ToString() + " won this level!!");

            if (GUI.Button(new Rect(20, 40, 80, 20), "Main menu!")) {
				// Both buttons disconnect with a 200 ms timeout before loading the main menu.
				Network.Disconnect(200);
                Application.LoadLevel("MainMenu");
            }
        }
        else if (gameState == GameState.PLAYER_QUIT) {
            GUI.Box(new Rect(10, 10, 250, 100), "Player: " + leftPlayerName + " disconnected");

            if (GUI.Button(new Rect(125, 40, 80, 20), "Main menu!")) {
				Network.Disconnect(200);
                Application.LoadLevel("MainMenu");
            }
        }
    }
}
