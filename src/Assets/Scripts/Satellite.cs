/*
 * Orbiting target that reports its destruction when hit and is hidden and made non-colliding in
 * the next LateUpdate; ResetEnabled and ResetVelocity restore it.
 */
using UnityEngine;

public class Satellite : SpaceEntity
{
	Collider2D MyTrueCollider;
	bool Enabled = true;
	public bool isEnabled { get { return Enabled; } }
	bool _isMarkedForDisable = false;

	protected override void Start()
	{
		base.Start();
		MyTrueCollider = gameObject.GetComponentInChildren<CollisionNotifier>().collider2D;
		Enabled = true;
	}

	public void ResetEnabled()
	{
		renderer.enabled = true;
		MyTrueCollider.enabled = true;
		Enabled = true;
	}
	
	public void ResetVelocity()
	{
		Velocity = InitialVelocity;
	}

	public override bool CollisionNotify()
	{
		GameLogic.NotifySatelliteDestroyed(gameObject, null);
		// Disabling waits for LateUpdate, after this frame's updates.
		_isMarkedForDisable = true;
		return false;
	}
	public override bool CollisionNotify(GameObject other)
	{
		GameLogic.NotifySatelliteDestroyed(gameObject, other);
		_isMarkedForDisable = true;
		return false;
	}
	public override void NotifyOutOfBounds()
	{
	}

	public bool isVisibleFrom(Vector3 observer, Vector3 center)
	{
		// True when the angle between center-to-observer and observer-to-satellite is at most 100
		// degrees.
		return Vector3.Angle(observer - center, transform.position - observer) <= 100.0f;
	}

	void LateUpdate()
	{
		if (_isMarkedForDisable) {
			renderer.enabled = false;
			MyTrueCollider.enabled = false;
			Enabled = false;
			_isMarkedForDisable = false;
		}
	}
}
