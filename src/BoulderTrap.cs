/*
 * Sets off once per player entry: OnTriggerEnter rewinds the clip to play forward, runs the base
 * trigger and starts ReclaimBall. That coroutine fades the boulder out, puts it back at its spawn,
 * clears deployed and plays the clip backwards from its end.
 */
using UnityEngine;
using System.Collections;

public class BoulderTrap : Trap
{
  public Transform boulderSpawn;
  public MeshRenderer boulder;
  private bool deployed;

  private void Start()
  {
    animationTarget.animation.clip.wrapMode = WrapMode.Once;
  }

  public override void OnTriggerEnter(Collider otherObject)
  {
    if (otherObject.GetComponent<Player>() == null)
    {
      return;
    }

    if (!this.deployed)
    {
      // Speed 1 and time 0 undo the reversed state that ReclaimBall leaves behind.
      this.animationTarget.animation[this.animationClip.name].speed = 1;
      this.animationTarget.animation[this.animationClip.name].time = 0;
      base.OnTriggerEnter(otherObject);
      StartCoroutine("ReclaimBall");

      this.deployed = true;
    }
  }

  public override void OnTriggerStay(Collider otherObject)
  {
  }

  private IEnumerator ReclaimBall()
  {
    yield return new WaitForSeconds(3);
    for (int i = 0; i < 60; i += 1)
    {
      // One step per frame over 60 frames: i = 30 gives 0.5, and the last step gives 1/60 rather
      // than 0.
      float alpha = 1 - (i / 60.0f);
      this.boulder.material.color = new Color(1, 1, 1, alpha);
      yield return 0;
    }

    this.boulder.material.color = new Color(1, 1, 1, 1);
    this.boulder.transform.position = this.boulderSpawn.transform.position;
    this.deployed = false;
    this.animationTarget.animation.Play(animationClip.name);
    this.animationTarget.animation[this.animationClip.name].speed = -1;
    this.animationTarget.animation[this.animationClip.name].time = this.animationTarget.animation[this.animationClip.name].length;
  }
}
