/*
 * Plays a trap's animation when a Player enters or stays in its trigger, can replay it on a timer,
 * and applies kills reported by separate kill triggers.
 */
using UnityEngine;

public class Trap : LevelObject {
	/// <summary>
	/// These trap-named properties alias LevelObject's fields, so both names read and write the
	/// same values.
	/// </summary>
	public string trapName { get { return levelObjectName; } set { levelObjectName = value; } }
	public Vector2 trapOrigin { get { return objectOrigin; } set { objectOrigin = value; } }
	public Vector2 trapSize { get { return objectSize; } set { objectSize = value;} }
	
	public AnimationClip animationClip;
	public float impactTiming = 0.5f;
	
	public bool isTriggered;
	
	public AudioClip impactSound;
	public Animation animationTarget;
	
	public bool forceLoop;
	public float animationLoopDelay;
	private float animationDelay;

	// Use this for initialization
	void Start () {
		if (animationTarget == null) {
			animationTarget = gameObject.GetComponent<Animation>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (animationTarget != null) {
			if (animationTarget.isPlaying == false && forceLoop == true) {
				animationDelay-= Time.deltaTime;
				// animationDelay starts at 0, so the first forced replay happens as soon as the
				// clip stops; later replays wait animationLoopDelay seconds.
				if (animationDelay <= 0) {
					animationTarget.animation.Play(animationClip.name);
					animationDelay = animationLoopDelay;
				}
			}
		}
	}
	
	public virtual void OnTriggerEnter(Collider otherObject) {
		Player otherPlayer = otherObject.GetComponent<Player>();
		
		if (otherPlayer == null) {
			return;
		}
		
		Animation animation = animationTarget.animation; 
		if (isTriggered) {
			animation.Play(animationClip.name);
		}
	}
	
	public virtual void OnTriggerStay(Collider otherObject) {
		Player otherPlayer = otherObject.GetComponent<Player>();
		
		if (otherPlayer == null) {
			return;
		}
		
		Animation animation = animationTarget.animation; 
		// Unlike OnTriggerEnter, which restarts the clip, this replays it only once it has
		// finished.
		if (isTriggered && !animation.IsPlaying(animationClip.name)) {
			animation.Play(animationClip.name);
		}
	}
	
	void PlayImpactSound() {
		AudioSource.PlayClipAtPoint(impactSound, this.transform.position);
	}
	
	public void KillPlayer(Player player) {
		// Only the peer owning the player's network view, or a game with no connections, applies
		// the kill, so other peers ignore it.
		if (player.networkView.owner == Network.player || Network.connections.Length == 0) {
			player.KilledByTrap(this);
		}
	}
}
