using UnityEngine;

public class ExplosionFactory : MonoBehaviour {

	private static readonly Vector3 FAR_AWAY = new Vector3 (1000, 1000, 1000);

	private const int MAX_INSTANCES = 64; 

	[System.Serializable]
	public struct VisualArchetypesDefinition {
		public GameObject Mushroom;
		public GameObject Circle;
	}
	public VisualArchetypesDefinition VisualArchetypes;

	[System.Serializable]
	public struct AudioArchetypesDefinition {
		public AudioClip SpaceNear;
		public AudioClip SpaceFar;
		public AudioClip SpaceFurther;
		public AudioClip GroundNear;
		public AudioClip GroundFar;
		public AudioClip GroundFurther;
	}
	public AudioArchetypesDefinition AudioArchetypes;
	
	private static ExplosionController [] _MushroomInstances;
	private static ExplosionController [] _CircleInstances;
	
	private static int _MI_first_on = 0;
	private static int _MI_first_off = 0;
	private static int _CI_first_on = 0;
	private static int _CI_first_off = 0;
	
	private static ExplosionFactory _Singleton;

	/// <summary>
	/// Start this instance.
	/// </summary>
	/// Usually executes once at the very beginning. Preallocates all instances.
	private void Start () {
		_Singleton = this;
		_MushroomInstances = new ExplosionController[MAX_INSTANCES];
		_CircleInstances = new ExplosionController[MAX_INSTANCES];
		for (int i=0; i<MAX_INSTANCES; i++){
			GameObject go;
			go = Instantiate(VisualArchetypes.Mushroom, FAR_AWAY, Quaternion.identity) as GameObject;
			_MushroomInstances[i] = go.GetComponent<ExplosionController>();
			_MushroomInstances[i].SetIndex(i);
			
			go = Instantiate(VisualArchetypes.Circle, FAR_AWAY, Quaternion.identity) as GameObject;
			_CircleInstances[i] = go.GetComponent<ExplosionController>();
			_CircleInstances[i].SetIndex(i);
		}
	}

	/// <summary>
	/// Booms the specified where and direction.
	/// </summary>
	/// <param name="where">Where the explosion will be.</param>
	/// <param name="direction">The Quaternion that represents the explosion's rotation. May be meaningless for certain shapes.</param>
	/// <param name="is_circle">If set to <c>true</c> is a circular shockwave (such as ground/out impact), else it's a spherical explosion (such as in-space explosion).</param>
	/// <param name="is_ground">If set to <c>true</c> is ground impact, else it isn't.</param>
	/// <param name="how_far">How far is the impact from the ground (0: very close, 1: far enough to be safe, 2: very far).</param>
	public static void Boom(Vector3 where, Quaternion direction, bool is_circle, bool is_ground, int how_far){
		ExplosionController cont;
		if (is_circle){
			if ((_CI_first_off+1)%MAX_INSTANCES == _CI_first_on){
				//No more circle explosion animators available
				return;
			}
			cont = _CircleInstances[_CI_first_off];
			_CI_first_off = (_CI_first_off+1)%MAX_INSTANCES;
		}
		else {
			if ((_MI_first_off+1)%MAX_INSTANCES == _MI_first_on){
				//No more spherical explosion animators available
				return;
			}
			cont = _MushroomInstances[_MI_first_off];
			_MI_first_off = (_MI_first_off+1)%MAX_INSTANCES;
		}
		
		if (is_ground) {
			switch (how_far) {
			case 0:
				cont.audio.PlayOneShot (_Singleton.AudioArchetypes.GroundNear);
				break;
			case 1:
				cont.audio.PlayOneShot (_Singleton.AudioArchetypes.GroundFar);
				break;
			case 2:
				cont.audio.PlayOneShot (_Singleton.AudioArchetypes.GroundFurther);
				break;
			}
		} else {
			switch (how_far) {
			case 0:
				cont.audio.PlayOneShot (_Singleton.AudioArchetypes.SpaceNear);
				break;
			case 1:
				cont.audio.PlayOneShot (_Singleton.AudioArchetypes.SpaceFar);
				break;
			case 2:
				cont.audio.PlayOneShot (_Singleton.AudioArchetypes.SpaceFurther);
				break;
			}
		}
		
		cont.transform.position = where;
		cont.transform.rotation = direction;
		
		cont.Boom();
	}
	
	public static void NotifyAnimationFinished(ExplosionController reference, int which_one){
		reference.transform.position = FAR_AWAY;		//"Recycle" instance
		
		if (_MushroomInstances[which_one] == reference){
			_MushroomInstances[which_one] = _MushroomInstances[_MI_first_on];
			_MushroomInstances[which_one].SetIndex(which_one);
			_MushroomInstances[_MI_first_on] = reference;
			_MushroomInstances[_MI_first_on].SetIndex(_MI_first_on);
			_MI_first_on = (_MI_first_on+1)%MAX_INSTANCES;
		}
		else if (_CircleInstances[which_one] == reference){
			_CircleInstances[which_one] = _CircleInstances[_CI_first_on];
			_CircleInstances[which_one].SetIndex(which_one);
			_CircleInstances[_CI_first_on] = reference;
			_CircleInstances[_CI_first_on].SetIndex(_CI_first_on);
			_CI_first_on = (_CI_first_on+1)%MAX_INSTANCES;
		}
	}
}
