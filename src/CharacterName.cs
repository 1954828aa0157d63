/*
 * Copies characterName into the TextMesh every frame and turns the label in each late update so
 * its forward matches the main camera's; the second assignment overrides LookAt.
 */
using UnityEngine;

public class CharacterName : MonoBehaviour {
  private TextMesh textMesh;
  public string characterName = string.Empty;

  private void Start() {
    textMesh = gameObject.GetComponent<TextMesh>();
  }

  private void Update() {
    textMesh.text = characterName;
  }

  private void LateUpdate() {
    transform.LookAt(Camera.mainCamera.transform);
    transform.forward = Camera.mainCamera.transform.forward;
  }
}
