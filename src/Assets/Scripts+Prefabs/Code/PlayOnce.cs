using UnityEngine;

public class PlayOnce : MonoBehaviour {

	/// <summary>
	/// The explosion (factory) instance.
	/// </summary>
	[System.NonSerialized]
	public ExplosionFactory MyFactory;

	public void AnimationFinished(){
		GameObject.Destroy (gameObject);
	}
}
