/*
 * Start and Update are both empty, so this component does nothing.
 */
using UnityEngine;

public class CharacterControls : MonoBehaviour {
  public void Start() {

  }

  public void Update() {
  }
}
