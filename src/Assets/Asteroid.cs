/*
 * Counts live asteroids and those predicted to escape, and hands each asteroid's end of life to
 * its generator and to GameLogic once. Awake and OnDestroy keep the live count, while Update
 * watches the inherited prediction result and moves the escaping count on each change into or out
 * of Outside. The _isMarkedForDelete flag stops any later notification from reporting the same
 * asteroid again. RegisterGenerator has to run before any destruction path, because those paths
 * call into MyGenerator.
 */
using UnityEngine;

public class Asteroid : SpaceEntity {
	
	private static int	_numAsteroids = 0;
	/// <summary>
	/// Rises when an asteroid's prediction changes to Outside and falls when it changes away or
	/// when it is destroyed while Outside.
	/// </summary>
	private static int	_numEscaping = 0;
	
	public static int	Count
	{
		get
		{
			return _numAsteroids;
		}
	}
	
	public static int	EscapingCount
	{
		get
		{
			return _numEscaping;
		}
	}
	
	public GameObject		FragmentArchetype;
	public bool				isSmall = false;
	[System.NonSerialized]
	public bool				isSwarm = false;
	public bool				isSplitting = false;
	
	private AsteroidGenerator	MyGenerator = null;
	private int					MyIndex;
	
	/// <summary>
	/// Last result seen, so Update acts only on changes rather than on every frame.
	/// </summary>
	private SpaceEntityState	_prevSpaceEntityPredictionResult = SpaceEntityState.Alive;
	
	protected override void Awake ()
	{
		_numAsteroids++;
		base.Awake ();
	}
	
	protected override void Update ()
	{
		base.Update();
		// Once an asteroid is marked, changes are ignored, so OnDestroy undoes exactly the last
		// counted state.
		if (!_isMarkedForDelete && SpaceEntityPredictionResult != _prevSpaceEntityPredictionResult)
		{
			if (SpaceEntityPredictionResult == SpaceEntityState.Outside)
			{
				_numEscaping++;
			}
			else if (_prevSpaceEntityPredictionResult == SpaceEntityState.Outside)
			{
				_numEscaping--;
			}
			_prevSpaceEntityPredictionResult = SpaceEntityPredictionResult;
		}
	}
	
	public void RegisterGenerator(AsteroidGenerator my_generator, int my_index)
	{
		// The first generator wins; only that same generator can later change the index.
		if (MyGenerator == null || MyGenerator == my_generator)
		{
			MyGenerator = my_generator;
			MyIndex = my_index;
		}
	}
	
	public override bool CollisionNotify()
	{
		if (_isMarkedForDelete)
			return false;
		MyGenerator.NotifyAsteroidDestroyed(this, MyIndex);
		// With no other object involved, an on-screen asteroid is reported as leaving the screen,
		// not as destroyed.
		if (isOnScreen)
		{
			GameLogic.ScreenExitNotify(this);
		}
		
		_isMarkedForDelete = true;
		return true;
	}
	
	public override bool CollisionNotify(GameObject other)
	{	
		if (isIgnored(other) || _isMarkedForDelete)
		{
			return false;
		}
		
		if (isOnScreen)
			GameLogic.NotifyAsteroidDestroyed(this, other.gameObject);
		MyGenerator.NotifyAsteroidDestroyed(this, MyIndex);
		
		_isMarkedForDelete = true;
		return true;
	}
	
	public override void NotifyOutOfBounds()
	{
		if (_isMarkedForDelete)
			return;
		MyGenerator.NotifyAsteroidDestroyed(this, MyIndex);
		_isMarkedForDelete = true;
	}
	
	public override void ScreenEnterNotify()
	{
		// This is set before the delete check so SplitIntoFragments still sees the real
		// visibility.
		isOnScreen = true;
		if (_isMarkedForDelete)
			return;
		GameLogic.ScreenEnterNotify(this);
	}
	
	public override void ScreenExitNotify()
	{
		isOnScreen = false;
		if (_isMarkedForDelete)
			return;
		GameLogic.ScreenExitNotify(this);
	}
	
	public int SplitIntoFragments(Vector3 impact_vector)
	{
		if (FragmentArchetype == null || !isOnScreen)
			return 0;
		
		// Off-screen asteroids or those without an archetype return 0 and keep their collider.
		_MyCollision.collider2D.enabled = false;
		return MyGenerator.SplitIntoFragments(this, impact_vector, FragmentArchetype);
	}
	
	protected override void OnDestroy()
	{
		_numAsteroids--;
		// Balances the increment made in Update.
		if (_prevSpaceEntityPredictionResult == SpaceEntityState.Outside)
			_numEscaping--;
		base.OnDestroy();
	}
}
