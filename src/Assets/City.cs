/*
 * Registers the city's position and danger radius with GameLogic on Start. When hit outside the
 * invulnerability cheat, it reports its destruction and has its collider switched off at the end
 * of that frame.
 */
using UnityEngine;

public class City : Entity {
	
	public GameObject	MainCollider = null;
	private GameObject	MyCollider = null;
	public float		DangerRadius = 0.45f;
	public float		GroundOffset = 0;
	
	
	private void Start()
	{		
		GameLogic.RegisterCity(this, new Vector2 (transform.position.x, transform.position.y), DangerRadius);
		MyCollider = MainCollider;	
	}
	
	public override bool CollisionNotify()
	{
		if (!CheatMode.isInvulnerable)
		{
			GameLogic.CityDestroyed(this);
			_isMarkedForDelete = true;
			return true;
		}
		return false;
	}
	
	public override bool CollisionNotify(GameObject other)
	{
		if (!CheatMode.isInvulnerable)
		{
			GameLogic.CityDestroyed(this);
			_isMarkedForDelete = true;
			return true;
		}
		return false;
	}
	
	public void Reset()
	{
		renderer.enabled = true;
		MyCollider.collider2D.enabled = true;
	}
	
	/// <summary>
	/// Overrides the base handling of the delete flag: it only disables the collider and clears the
	/// flag, so Reset can later turn the collider back on.
	/// </summary>
	private void LateUpdate()
	{
		if (_isMarkedForDelete)
		{	
			MyCollider.collider2D.enabled = false;
			
			_isMarkedForDelete = false;
		}
	}
}
