/*
 * Tells its Entity when a collider enters this trigger, ignoring the shared play area, atmosphere,
 * screen boundary and anything parented to Earth. Parent is cached at Start.
 */
using UnityEngine;

public class ProximityNotifier : MonoBehaviour
{
	public Entity Parent;
	
	private Entity MyParent;
	
	void Start()
	{
		MyParent = Parent;
	}
	
	private void OnTriggerEnter2D(Collider2D collider)
	{
		if(collider.gameObject == GameLogic.PlayArea || collider.gameObject == GameLogic.Atmosphere || collider.gameObject == GameLogic.ScreenBoundary)
			return;
		
		if(collider.transform.parent != null && collider.transform.parent.gameObject == GameLogic.Earth.gameObject)
			return;
		
		MyParent.ProximityNotify();
	}
}
