/*
 * Simulates a player rocket from aiming to detonation. Before launch it turns toward the pointer,
 * limits the aim to 120 degrees from the outward direction and keeps the trajectory preview and
 * validity flag current. A matching mouse-up in OnGUI then sets its velocity. After launch, Update
 * steps it with the static CalculateNewState and CalculateVelocity pair, arms its collider after a
 * delay, burns it up after enough heat in the atmosphere, and splits it into fragments once it has
 * been outside the atmosphere long enough. The last launch aim is kept in static fields so Init
 * can hand it to the next rocket.
 */
using UnityEngine;

public class Rocket : SpaceEntity
{
	#region Class Constants
	/// <summary>
	/// Flight time before gravity acts; with the default FuelSupply of 0.4, the rocket thrusts for
	/// 0.4 s, coasts without gravity until 0.5 s, then falls.
	/// </summary>
	public const float GRAVITY_OFF_TIME = 0.5f;
	public const float FIRE_DELAY = 0.375f;
	/// <summary>
	/// Time the rocket must spend outside the atmosphere before it may split, because Update keeps
	/// pushing MIRV_Time forward while inside.
	/// </summary>
	public const float MIRV_DELAY = 0.125f;
	public const float MIRV_VELOCITY_RATIO = 0.8f;
	/// <summary>
	/// SplitIntoMIRV divides this by 360 before multiplying by PI, so each spread step turns
	/// fragments by 6 degrees.
	/// </summary>
	public const float MIRV_BASE_SPREAD = 12.0f;
	public const float MAX_LAUNCH_ANGLE = 120.0f;
	#endregion

	#region Class Static Fields
	/// <summary>
	/// Shared by all rockets and copied into each new one by Init.
	/// </summary>
	static Quaternion _LastRotation = Quaternion.identity;
	static Vector2 _LastDirection = new Vector2();
	#endregion
	
	#region Inspector Fields
	public GameObject CollisionObject;
	Collider2D MyCollision;
	public ActivationMode ActivatedBy;
	public float Power;
	float MyPower;
	public float HeatResistance;
	float MyHeatResistance;
	/// <summary>
	/// Accumulated in warped seconds spent in hot regions; reaching MyHeatResistance destroys the
	/// rocket.
	/// </summary>
	float MyHeatBuildUp;
	public GameObject MIRV_FragmentArchetype;
	float MIRV_Time;
	bool isLaunched;
	/// <summary>
	/// Flight time advanced in warped time by CalculateNewState; it gates gravity, thrust, the fire
	/// animation and warhead arming.
	/// </summary>
	float LocalFlightTime;
	RocketLauncher MyLauncher;
	Vector2 InitialDirection = new Vector2(0.0f, 1.0f);
	/// <summary>
	/// Distance ahead along the velocity at which Earth impacts are tested.
	/// </summary>
	float CollisionNotifierOffset;
	public AudioClip LaunchSound;
	public AudioClip SplitSound;
	public GameObject FireObject;
	Animator FireAnimator;
	bool _FireAnimOn;
	public float WarheadArmDelay = 0.25f;
	public float FuelSupply = 0.4f;
	#endregion
	
	#region Cached Private Fields
	/// <summary>
	/// False while the pointer lies outside the launch cone; OnGUI refuses to launch then.
	/// </summary>
	bool _isTrajectoryValid = true;
	#endregion

	#region Initialization
	void Start()
	{
		if (FireObject != null) {
			FireAnimator = FireObject.GetComponent<Animator>();
		}
		
		// The warhead starts harmless until Update enables the collider after WarheadArmDelay of
		// flight.
		MyCollision = CollisionObject.collider2D;
		MyCollision.enabled = false;
		MyPower = Power;
		MyHeatResistance = HeatResistance;
		MyHeatBuildUp = 0.0f;
		// Auto rockets count as launched at once; click-activated ones wait for OnGUI.
		isLaunched = (ActivatedBy == ActivationMode.Auto);
		if (isLaunched) {
			LocalFlightTime = 0.0f;
			if (MyLauncher != null) {
				MyLauncher.NotifyLaunch();
			}
		}
		MIRV_Time = Time.time + MIRV_DELAY;
		
		isInAtmosphere = GameLogic.IsInAtmosphere(new Vector2(transform.position.x, transform.position.y));
	}
	#endregion

	#region Frame
	/// <summary>
	/// The base Update is not called, so SpaceEntity motion and danger prediction do not run for
	/// rockets.
	/// </summary>
	protected override void Update()
	{
		if (GameLogic.State != GameState.InGame) {
			Destroy(gameObject);
			return;
		}
		
		// Manual target adjustment.
		if (!isLaunched && (MyLauncher == null || !MyLauncher.Paused) && Time.timeScale > 0.0f) {
			// Skipped while the launcher is paused or the game time is frozen.
			UpdatePreLaunchOrientation();
		}
		
		if (isLaunched) {
			Vector2 pos = transform.position;
			CalculateNewState(ref pos, ref Velocity, ref LocalFlightTime, this, Time.smoothDeltaTime, false);

			if (!_FireAnimOn && LocalFlightTime >= FIRE_DELAY && FireAnimator != null) {
				_FireAnimOn = true;
				FireAnimator.SetBool("Fire", true);
			}
			if (!MyCollision.enabled && LocalFlightTime >= WarheadArmDelay) {
				MyCollision.enabled = true;
			}
			
			// Payload release delay.
			if (isInAtmosphere) {
				// Because this resets every frame inside the atmosphere, a split comes no sooner
				// than MIRV_DELAY after the rocket leaves it.
				MIRV_Time = Time.time + MIRV_DELAY;
				if (GameLogic.IsHot(new Vector2(pos.x, pos.y))) {
					MyHeatBuildUp += Time.smoothDeltaTime * GameLogic.TimeWarp;
					if (MyHeatBuildUp >= MyHeatResistance) {
						GameLogic.NotifyRocketDestroyed(this, null);
						// This is how we make a higher fire explosion if we are speeding towards the planet.
						GameLogic.NotifyPlanetHit(pos, Velocity.normalized, _Origin, true);
						
						Destroy(gameObject);
					}
				} else {
					// Outside hot regions, heat decays toward zero by a fraction smoothDeltaTime
					// times TimeWarp each frame.
					MyHeatBuildUp = Mathf.Lerp(MyHeatBuildUp, 0.0f, Time.smoothDeltaTime * GameLogic.TimeWarp);
				}
			} else {
				MyHeatBuildUp = 0.0f;
				if (Time.time >= MIRV_Time && GameLogic.NumberOfWarheads > 1 && MIRV_FragmentArchetype != null && !_isMarkedForDelete) {
					SplitIntoMIRV();
				}
			}
			
			transform.position = pos;
			
			// Curve angles.
			Vector3 dir = new Vector3(Velocity.x, Velocity.y, 0.0f);
			dir.Normalize();
			// With forward fixed to +Z, the local up axis follows the velocity, so the sprite
			// points where it flies.
			transform.rotation = Quaternion.LookRotation(Vector3.forward,
				Vector3.RotateTowards(transform.forward, dir, Mathf.PI, 0.0f)
			);
		}
	}

	void UpdatePreLaunchOrientation()
	{
		Vector2 curPos = GameLogic.PointerPosition;
		Vector3 dir = new Vector3(curPos.x, curPos.y, 0.0f) - transform.position;
		dir.Normalize();
		// The angle is measured against the position vector, i.e. outward from the planet at the
		// origin.
		if (Vector3.Angle(transform.position, dir) <= MAX_LAUNCH_ANGLE) {
			transform.rotation = Quaternion.LookRotation(Vector3.forward,
				Vector3.RotateTowards(transform.forward, dir, Mathf.PI, 0.0f)
			);
			InitialDirection = new Vector2(dir.x, dir.y);
			// The preview uses the same launch speed OnGUI applies: InitialVelocity.y along the
			// aim.
			TrajectoryMarker.ManualUpdate(transform.position, InitialVelocity.y * InitialDirection, this);
			_isTrajectoryValid = true;
		} else {
			_isTrajectoryValid = false;
		}
		
		GameLogic.NotifyTrajectoryValidity(_isTrajectoryValid);
	}

	#endregion

	#region Calculations
	Vector2 CalculateEngineForce()
	{
		return Velocity.normalized * MyPower * GameLogic.TimeWarp;
	}

	/// <summary>
	/// Strength is GRAVITY/r² outside the planet and GRAVITY·r²/PLANET_RADIUS_SQUARED² inside, so
	/// both give GRAVITY/PLANET_RADIUS_SQUARED at the surface and zero at the center; e.g. r² = 16
	/// gives 2/16 = 0.125.
	/// </summary>
	protected static Vector2 CalculateGravity(Vector2 position, bool ignore_time_warp)
	{
		Vector2 grav = new Vector2(-position.x, -position.y);
		grav.Normalize();
		float squaredDist = position.x * position.x + position.y * position.y;
		if (squaredDist >= PLANET_RADIUS_SQUARED) {
			grav /= squaredDist;
		} else {
			grav /= PLANET_RADIUS_SQUARED;
			grav *= (squaredDist / PLANET_RADIUS_SQUARED);
		}
		grav *= GRAVITY;
		if (!ignore_time_warp) {
			grav *= GameLogic.TimeWarp;
		}
		return grav;
	}

	/// <summary>
	/// Thrust acts along the current velocity, so zero velocity means zero thrust.
	/// </summary>
	static Vector2 CalculateEngineForce(Rocket instance, Vector2 velocity, bool ignore_time_warp)
	{
		if (ignore_time_warp) {
			return velocity.normalized * instance.MyPower;
		}
		return velocity.normalized * instance.MyPower * GameLogic.TimeWarp;
	}
	#endregion
	
	#region Setup
	public void Init(RocketLauncher my_launcher)
	{
		transform.rotation = _LastRotation;
		InitialDirection = _LastDirection;
		MyLauncher = my_launcher;
	}

	#endregion
	
	#region Collisions
	public override void CollisionNotifierHandshake(CollisionNotifier new_notifier)
	{
		_MyCollision = new_notifier;
		if (new_notifier == null || new_notifier.transform.parent != transform) {
			return;
		}
		BoxCollider2D box_col = new_notifier.collider2D as BoxCollider2D;
		if (box_col == null) {
			return;
		}

		// Box height plus its vertical center offset; the offset is left unchanged if the notifier
		// is not a direct child or has no box collider.
		CollisionNotifierOffset = box_col.size.y + box_col.center.y;
	}
	public override bool CollisionNotify(GameObject other)
	{
		GameLogic.NotifyRocketDestroyed(this, other.gameObject);
		return base.CollisionNotify();
	}
	public override bool PossibleEarthImpactNotify()
	{
		// The test point is pushed ahead by CollisionNotifierOffset; CollisionNotify runs only if
		// Earth accepts the impact.
		if (GameLogic.Earth.ImpactNotify(
			transform.position + (Vector3)(Velocity.normalized * CollisionNotifierOffset),
			Velocity.normalized, IMPACT_RADIUS, _Origin, true) &&
			CollisionNotify()) {
			return true;
		}
		return false;
	}
	public override void ProximityNotify()
	{
	}
	
	/// <summary>
	/// One fragment keeps the full velocity and plays the split sound; the rest come in mirrored
	/// pairs at growing multiples of 6 degrees, each pair slower by MIRV_VELOCITY_RATIO. With four
	/// warheads the fragments are 0° at 1.0, +6° and -6° at 0.8, and +12° at 0.64.
	/// </summary>
	void SplitIntoMIRV()
	{
		Vector2 vel = Velocity;
		
		int i = 1;
		float sin, cos, v_ratio = 1.0f;
		Rocket current = (Instantiate(MIRV_FragmentArchetype,
			transform.position, transform.rotation) as GameObject).GetComponent<Rocket>();
		current.AddExternalVelocity(vel);
		current.MakeSplitNoise();
		
		for (; i < GameLogic.NumberOfWarheads; ++i) {
			v_ratio *= MIRV_VELOCITY_RATIO;
			// Integer division gives the pair index: 1 at i=1 and 2 at i=3; the mirrored partner
			// reuses this sine with its sign flipped.
			sin = Mathf.Sin(MIRV_BASE_SPREAD * ((i + 1) / 2) / 360.0f * Mathf.PI);
			cos = Mathf.Cos(MIRV_BASE_SPREAD * ((i + 1) / 2) / 360.0f * Mathf.PI);
			vel.x = Velocity.x * cos - Velocity.y * sin;
			vel.y = Velocity.x * sin + Velocity.y * cos;
			(Instantiate(MIRV_FragmentArchetype, 
				transform.position, transform.rotation) as GameObject
				).GetComponent<Rocket>()
				.AddExternalVelocity(vel * v_ratio);
			// Consumes the partner's index; the break handles a count that ends mid-pair.
			++i;
			if (i >= GameLogic.NumberOfWarheads) {
				break;
			}
			sin = -sin;
			vel.x = Velocity.x * cos - Velocity.y * sin;
			vel.y = Velocity.x * sin + Velocity.y * cos;
			(Instantiate(MIRV_FragmentArchetype, transform.position, transform.rotation) as GameObject).GetComponent<Rocket>().AddExternalVelocity(vel * v_ratio);
		}
		
		// Destroy takes effect after the frame, so the collider is switched off first.
		_MyCollision.collider2D.enabled = false;
		Destroy(gameObject);
	}
	
	#endregion
	
	#region Physics
	protected void AddExternalVelocity(Vector2 additive)
	{
		Velocity += additive;
	}

	/// <summary>
	/// Friction lerps each component toward zero; Mathf.Lerp clamps its factor, so a factor of 1 or
	/// more stops the rocket.
	/// </summary>
	protected static Vector2 CalculateVelocity(Vector2 position, Vector2 velocity, float time_elapsed, Rocket instance, float time_step, bool ignore_time_warp)
	{
		// Gravity.
		if (time_elapsed >= GRAVITY_OFF_TIME) {
			velocity += CalculateGravity(position, ignore_time_warp) * time_step;
		}
		
		// Engine force.
		if (time_elapsed < instance.FuelSupply) {
			velocity += CalculateEngineForce(instance, velocity, ignore_time_warp) * time_step;
		}

		// Atmospheric friction.
		if (GameLogic.IsInAtmosphere(position)) {
			if (!ignore_time_warp) {
				velocity.x = Mathf.Lerp(velocity.x, 0.0f, time_step * GameLogic.RocketFriction * GameLogic.TimeWarp);
				velocity.y = Mathf.Lerp(velocity.y, 0.0f, time_step * GameLogic.RocketFriction * GameLogic.TimeWarp);
			} else {
				velocity.x = Mathf.Lerp(velocity.x, 0.0f, time_step * GameLogic.RocketFriction);
				velocity.y = Mathf.Lerp(velocity.y, 0.0f, time_step * GameLogic.RocketFriction);
			}
		}
		
		return velocity;
	}
	
	public static SpaceEntityState CalculateNewState(ref Vector2 position, ref Vector2 velocity, ref float time_elapsed, Rocket instance, float time_step, bool ignore_time_warp)
	{
		Vector2 vel = CalculateVelocity(position, velocity, time_elapsed, instance, time_step, ignore_time_warp);
		if (!ignore_time_warp) {
			// The trapezoid rule averages old and new velocity; with warp, both position and
			// flight clock advance by time_step times TimeWarp.
			position += (velocity + vel) * 0.5f * time_step * GameLogic.TimeWarp;
			time_elapsed += time_step * GameLogic.TimeWarp;
		} else {
			position += (velocity + vel) * 0.5f * time_step;
			time_elapsed += time_step;
		}
		velocity = vel;
		
		// City hits win over planet hits, and there is no Outside result here.
		if (GameLogic.IsHittingCity(position)) {
			return SpaceEntityState.HitCity;
		}
		if (GameLogic.IsInsidePlanet(position)) {
			return SpaceEntityState.HitPlanet;
		}
		return SpaceEntityState.Alive;
	}

	#endregion

	#region GUI
	void MakeSplitNoise()
	{
		audio.PlayOneShot(SplitSound);
	}
	void OnGUI()
	{
		// Requires a time scale of exactly 1, so clicks during paused or slowed play are ignored.
		if (Event.current.type == EventType.MouseUp &&
			!isLaunched &&
			_isTrajectoryValid &&
			Time.timeScale == 1.0f) {
			if ((ActivatedBy == ActivationMode.LeftClick && Event.current.button == 0) ||
				(ActivatedBy == ActivationMode.RightClick && Event.current.button == 1)) {
				// Launch!
				isLaunched = true;
				LocalFlightTime = 0.0f;
				Velocity = InitialVelocity.y * InitialDirection;
				if (MyLauncher != null) {
					MyLauncher.NotifyLaunch();
				}
				MIRV_Time = Time.time + MIRV_DELAY;
				
				TrajectoryMarker.NotifyLaunch(this);

				_LastDirection = InitialDirection;
				_LastRotation = transform.rotation;
				
				audio.PlayOneShot(LaunchSound);
				
				// Marks the event as used so other OnGUI handlers in this pass do not also launch
				// on the same click.
				Event.current.Use();
			}
		}
	}
	#endregion
}
