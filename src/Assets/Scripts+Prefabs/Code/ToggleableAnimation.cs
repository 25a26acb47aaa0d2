using UnityEngine;

public class ToggleableAnimation : MonoBehaviour {

	Animator anim;

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
	}
	
	void OnEnable () {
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
