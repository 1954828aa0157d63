/*
 * Carries living Player-tagged objects with the trap by reparenting them under this object's
 * parent while they stay in the trigger, and detaches them on exit or once dead.
 */
using UnityEngine;

public class TrapMover : MonoBehaviour {

	void OnTriggerStay(Collider other)
	{
		//Move with object
		if(other.gameObject.CompareTag("Player"))
		{
			Player player = other.gameObject.GetComponent<Player>();
			if(player.characterState != CharacterState.Dead)
			{
				Debug.Log("Omhoog!");
				other.transform.parent=this.transform.parent;
				other.transform.localScale=new Vector3(0.5f, 0.5f, 0.5f);
			}
			else
			{
				other.transform.parent=null;
			}
			
		}
		
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.gameObject.CompareTag("Player"))
		{
			other.transform.parent=null;
		}
		
	}
}
