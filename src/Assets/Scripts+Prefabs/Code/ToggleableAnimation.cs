/*
 * Mirrors this component's enabled state into the Animator's "Enabled" bool, using the Animator
 * cached in Awake.
 */
using UnityEngine;

public class ToggleableAnimation : MonoBehaviour {

	Animator anim;

	// Use this for initialization
	void Awake () {
		anim = GetComponent<Animator>();
	}
	
	void OnEnable () {
		// Without an Animator on this object, enabling or disabling does nothing.
		if (anim != null){
			anim.SetBool("Enabled", true);
		}
	}

	void OnDisable(){
		if (anim != null){
			anim.SetBool("Enabled", false);
		}
	}
}
