using UnityEngine;

public class ExplosionController : MonoBehaviour {

	/// <summary>
	/// The animator.
	/// </summary>
	private Animator _MyAnimator;

	[System.NonSerialized]
	private int _MyIndex;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake(){
		_MyAnimator = gameObject.GetComponent<Animator>();  
	}
	
	/// <summary>
	/// Sets the index of this instance (the only instance to set it).
	/// </summary>
	/// <param name="i">The index value.</param>
	public void SetIndex(int i){
		_MyIndex = i;
	}
	
	/// <summary>
	/// Starts the explosion/shockwave animation.
	/// </summary>
	public void Boom(){
		_MyAnimator.SetBool("PlayMe", true);
	}
	
	/// <summary>
	/// Called by the animator when the animation is finished.
	/// </summary>
	 public void AnimationFinished(){
		_MyAnimator.SetBool("PlayMe", false);
		ExplosionFactory.NotifyAnimationFinished(this, _MyIndex);
	}
}
