/*
 * Relays 2D physics events from this object's collider to an Entity. Collisions report the other
 * object's parent GameObject. Triggers are sorted by which shared GameLogic object was touched:
 * the play area, atmosphere, screen boundary or Earth. Start copies Parent into MyParent and calls
 * the entity's CollisionNotifierHandshake with this component.
 */
using UnityEngine;

public class CollisionNotifier : MonoBehaviour {
	/// <summary>
	/// Read only once at Start, so later changes to this field are not seen.
	/// </summary>
	public Entity Parent;
	
	private Entity MyParent;

	// Use this for initialization
	void Start () {
		MyParent = Parent;
		
		MyParent.CollisionNotifierHandshake(this);
	}
	
	private void OnCollisionEnter2D(Collision2D collision)
	{
		if(collision.transform.parent != null)
		{
			MyParent.CollisionNotify(collision.transform.parent.gameObject);
		}
	}
	
	private void OnCollisionExit2D(Collision2D collision)
	{
		if(collision.transform.parent != null)
		{
			MyParent.CollisionExitNotify(collision.transform.parent.gameObject);
		}
	}
	
	private void OnTriggerEnter2D(Collider2D collider)
	{
		if(collider.gameObject == GameLogic.PlayArea)
			return;
		else if(collider.gameObject == GameLogic.Atmosphere)
			MyParent.AtmosphereEnterNotify();
		else if(collider.gameObject == GameLogic.ScreenBoundary)
			MyParent.ScreenEnterNotify();
		else if(collider.transform.parent != null && collider.transform.parent.gameObject == GameLogic.Earth.gameObject)
		{
			// If the entity accepts the impact, this collider is turned off so Earth contact is
			// not reported again.
			if(MyParent.PossibleEarthImpactNotify())
				collider2D.enabled = false;
		}
	}
	
	private void OnTriggerStay2D(Collider2D collider)
	{
		if(collider.gameObject == GameLogic.Atmosphere || collider.gameObject == GameLogic.PlayArea || collider.gameObject == GameLogic.ScreenBoundary)
		{
			return;
		}
		if(collider.transform.parent != null && collider.transform.parent.gameObject == GameLogic.Earth.gameObject)
		{
			if(MyParent.PossibleEarthImpactNotify())
				collider2D.enabled = false;
		}
	}
	
	private void OnTriggerExit2D(Collider2D collider)
	{
		if(collider.gameObject == GameLogic.Atmosphere)
			MyParent.AtmosphereExitNotify();
		else if(collider.gameObject == GameLogic.ScreenBoundary)
			MyParent.ScreenExitNotify();
		else if(collider.gameObject == GameLogic.PlayArea)
			MyParent.NotifyOutOfBounds();
	}
}
