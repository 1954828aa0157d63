/*
 * Turns the state that other code writes into newState into animation. Update notices each change,
 * records it in lastState and starts the matching coroutine. Each coroutine loops only while
 * lastState still matches, so the old one ends at its next check. Leaving Run after more than
 * tiredInterval seconds sets isTired, which IdleRoutine turns into Idle4. Taunt, Victory and Dead
 * crossfade their clip and invoke their delegate once it ends or the state changes.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animation))]
public class CharacterAnimationController : MonoBehaviour {
  private const float tiredInterval = 2.5f;
  private const float tiredDuration = 2.5f;

  public delegate void TauntAnimationEndedDelegate();
  public delegate void VictoryAnimationEndedDelegate();
	public delegate void DeadAnimationEndedDelegate();

	public TauntAnimationEndedDelegate OnTauntAnimationEnded;
	public VictoryAnimationEndedDelegate OnVictoryAnimationEnded;
	public DeadAnimationEndedDelegate OnDeadAnimationEnded;

  public CharacterState newState;
  private CharacterState lastState;
  private float stateDuration;
  private bool isTired;

  public void Start() {
    animation["Idle1"].layer = 0;
    animation["Idle2"].layer = 0;
    animation["Idle3"].layer = 0;
    animation["Idle4"].layer = 0;
    animation["Run"].layer = 0;
    animation["Run"].normalizedSpeed = 1.4f;
    animation["Taunt"].layer = 0;
    animation["Victory"].layer = 0;

    // Idle is started directly because Update only starts a routine when the state changes.
    StartCoroutine("IdleRoutine");
  }

  public void Update() {
    if (lastState != newState) {
      // stateDuration still holds the run's length here: e.g. 3 s of running sets isTired, while 2
      // s does not.
      if (lastState == CharacterState.Run && stateDuration > tiredInterval) {
        isTired = true;
      }

      stateDuration = 0f;
      lastState = newState;

      switch (lastState) {
        case CharacterState.Idle:
          StartCoroutine("IdleRoutine");
          break;
        case CharacterState.Run:
          StartCoroutine("RunRoutine");
          break;
        case CharacterState.Jump:
          StartCoroutine("JumpRoutine");
          break;
        case CharacterState.Taunt:
          StartCoroutine("TauntRoutine");
          break;
        case CharacterState.Victory:
          StartCoroutine("VictoryRoutine");
          break;
        case CharacterState.Dead:
          StartCoroutine("DeadRoutine");
          break;
      }
    }

    stateDuration += Time.deltaTime;
  }

	public IEnumerator DeadRoutine() {
		animation.CrossFade("Death");

		while (lastState == CharacterState.Dead && animation.IsPlaying("Death")) {
			yield return null;
		}
		if (OnDeadAnimationEnded != null) {
			OnDeadAnimationEnded();
		}
    yield return null;
  }

  public IEnumerator VictoryRoutine() {
    animation.CrossFade("Victory");

    // The time check ends the wait at the clip's end even if the clip wraps. A state change also
    // ends the wait, and the callback still fires.
    while (lastState == CharacterState.Victory && animation.IsPlaying("Victory") && animation["Victory"].time < animation["Victory"].length) {
      yield return null;
    }

    animation.CrossFade("Idle1");

    if (OnVictoryAnimationEnded != null) {
      OnVictoryAnimationEnded();
    }

    yield return null;
  }

  public IEnumerator TauntRoutine() {
    animation.CrossFade("Taunt");

    while (lastState == CharacterState.Taunt && animation.IsPlaying("Taunt") && animation["Taunt"].time < animation["Taunt"].length) {
      yield return null;
    }

    animation.CrossFade("Idle1");

    if (OnTauntAnimationEnded != null) {
      OnTauntAnimationEnded();
    }

    yield return null;
  }

  public IEnumerator JumpRoutine() {
    while (lastState == CharacterState.Jump) {
      animation.CrossFade("Jump", 0.2f);
      yield return null;
    }
  }

  public IEnumerator RunRoutine() {
    while (lastState == CharacterState.Run) {
      animation.CrossFade("Run", 0.15f);
      yield return null;
    }
  }

  public IEnumerator IdleRoutine() {
    // The int overload gives whole seconds from 4 to 9.
    float randomLookAroundTime = Random.Range(4, 10);

    if (isTired) {
      // E.g. tired with a roll of 6: Idle4 plays for the first 2.5 s, then Idle1 until 8.5 s
      // before a look-around.
      randomLookAroundTime += tiredDuration;
    }

    float time = 0f;

    while (lastState == CharacterState.Idle) {
      if (time > tiredDuration) {
        isTired = false;
      }

      if (isTired) {
        animation.CrossFade("Idle4");
      } else if (time > randomLookAroundTime) {
        // 0 or 1, picking Idle2 or Idle3 with even odds.
        float randomLook = Random.Range(0, 2);
        time = 0f;
        randomLookAroundTime = Random.Range(4, 10);

        if (randomLook == 0f) {
          animation.CrossFade("Idle2");
          // Waits half a second less than the clip so the next crossfade overlaps its end; time
          // stays 0 during the wait.
          yield return new WaitForSeconds(animation["Idle2"].length - 0.5f);
        } else {
          animation.CrossFade("Idle3");
          yield return new WaitForSeconds(animation["Idle3"].length - 0.5f);
        }
      } else {
        animation.CrossFade("Idle1", 0.15f);
      }

      time += Time.deltaTime;
      yield return null;
    }

    yield return null;
  }
}
