/*
 * Base component for game objects that take part in collisions, atmosphere, screen and
 * Earth-impact checks. It records its spawn position, reacts to notifier callbacks, and keeps a
 * small list of objects whose collisions it should skip. The default collision response does not
 * destroy the object at once; it sets a flag that LateUpdate acts on at the end of the frame.
 */
using UnityEngine;

public class Entity : MonoBehaviour {

	public const int 	IGNORE_POOL = 2;
	public const float	IMPACT_RADIUS = 0.1f;
	
	protected bool 		isInAtmosphere = false;
	protected bool		isOnScreen = false;
	private int			num_Ignored = 0;
	
	public bool			OnScreen
	{
		get
		{
			return isOnScreen;
		}
	}
	
	/// <summary>
	/// Holds at most IGNORE_POOL entries, and only the first num_Ignored slots are live. IgnoreThis
	/// drops further entries once the array is full and does not check for duplicates.
	/// </summary>
	private GameObject[]	IgnoredCollisions = new GameObject[IGNORE_POOL];
	protected Vector3				_Origin;
	protected bool					_isMarkedForDelete = false;
	protected CollisionNotifier		_MyCollision = null;
	
	protected virtual void Awake()
	{
		_Origin = transform.position;
	}
	
	public virtual void CollisionNotifierHandshake(CollisionNotifier new_notifier)
	{
		_MyCollision = new_notifier;
	}
	
	public virtual bool CollisionNotify()
	{
		_isMarkedForDelete = true;
		return true;
	}
	
	public virtual bool CollisionNotify(GameObject other)
	{
		_isMarkedForDelete = true;
		return true;
	}
	
	public virtual void CollisionExitNotify(GameObject other)
	{
		if(isIgnored(other))
		{
			RemoveFromIgnoredList(other);
		}
	}
	
	public virtual void AtmosphereEnterNotify()
	{
		isInAtmosphere = true;
	}
	
	public virtual void AtmosphereExitNotify()
	{
		isInAtmosphere = false;
	}
	
	public virtual void ScreenEnterNotify()
	{
		isOnScreen = true;
	}
	
	public virtual void ScreenExitNotify()
	{
		isOnScreen = false;
	}
	
	public virtual void NotifyOutOfBounds()
	{
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Passes the current position, the object's up axis as a 2D vector and the spawn point to
	/// Earth. The result of CollisionNotify is returned only when Earth reports an impact.
	/// </summary>
	public virtual bool PossibleEarthImpactNotify()
	{
		if(GameLogic.Earth.ImpactNotify(transform.position, 
			new Vector2(transform.up.x, transform.up.y), IMPACT_RADIUS, _Origin, false))
		{
			if(CollisionNotify())
				return true;
			
		}
		return false;
	}
	
	public virtual void ProximityNotify()
	{
	}
	
	protected bool isIgnored(GameObject candidate)
	{
		for(int i = 0; i < num_Ignored; ++i)
		{
			if(candidate == IgnoredCollisions[i])
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void IgnoreThis(GameObject ignore_me)
	{
		if(num_Ignored >= IGNORE_POOL)
			return;
		
		IgnoredCollisions[num_Ignored++] = ignore_me;
	}
	
	/// <summary>
	/// Swap-removes the first match. For example, removing A from [A,B] leaves [B,null] with a
	/// count of 1, so the live entries stay packed at the front.
	/// </summary>
	protected void RemoveFromIgnoredList(GameObject remove_me)
	{
		for(int i = 0; i < num_Ignored; ++i)
		{
			if(IgnoredCollisions[i] == remove_me)
			{
				num_Ignored--;
				IgnoredCollisions[i] = IgnoredCollisions[num_Ignored];
				IgnoredCollisions[num_Ignored] = null;
				return;
			}
		}
	}
	
	/// <summary>
	/// Destruction is deferred to here, so every collision callback in the frame finishes before
	/// the object goes away.
	/// </summary>
	private void LateUpdate()
	{
		if (_isMarkedForDelete)
			Destroy(gameObject);
	}
}
