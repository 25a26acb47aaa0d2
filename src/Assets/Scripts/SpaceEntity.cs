/*
 * Moves bodies under central gravity, an optional sideways penalty force and atmospheric friction,
 * all scaled by GameLogic.TimeWarp. Update steps the real body each frame. Every
 * PREDICTION_STEP_DELAY seconds it also advances a separate predicted copy by
 * PREDICTION_STEP_SIZE, showing DangerMarker and playing a limited alarm when the prediction hits
 * a city on screen. An alarming entity registers once with DangerBuildUpTracker, which sets its
 * pitch, and unregisters when the alarm ends or the entity is destroyed.
 */
using UnityEngine;

public class SpaceEntity : Entity
{
	#region Class Constants
	public const float GRAVITY = 2.0f;
	public const float PLANET_RADIUS_SQUARED = 4.19430450f;
	public const float PREDICTION_STEP_DELAY = 0.05f;
	public const float PREDICTION_STEP_SIZE = 0.25f;
	public const float PREDICTION_RANGE_SQ = 64.0f;
	public const int PREDICTION_MAX_STEPS = 25;
	public const int MAX_ALARM_SHOTS = 4;
	#endregion

	#region Inspector Fields
	public GameObject DangerMarker;
	AudioSource DangerSoundSource;
	int Alarm_numPlayedBack;
	/// <summary>
	/// A far-future time, meaning no alarm replay is scheduled.
	/// </summary>
	float Alarm_timeClipEnd = 10000.0f;
	public float Alarm_ShotDelay = 0.1f;
	
	protected Vector2 Velocity;
	public Vector2 InitialVelocity = new Vector2(0.0f, 0.0f);
	public Vector2 CurrentVelocity { get { return Velocity; } }
	
	float NextPredictionStep;
	/// <summary>
	/// Negative means no prediction is running; otherwise it holds the simulated time the
	/// prediction has reached.
	/// </summary>
	float PredictionTimestamp = -1.0f;
	Vector2 PredictedPosition;
	Vector2 PredictedVelocity;
	SpaceEntityState PredictionResult;
	SpaceEntityState FinalResult;
	protected SpaceEntityState SpaceEntityPredictionResult { get { return FinalResult; } }
	public bool isPenalty;
	public float PenaltyForce = 0.1f;
	public GameObject MyPresentation;
	Transform _MyPresentation;
	#endregion

	#region Cached Private Fields
	/// <summary>
	/// Until the body enters play, an Outside prediction keeps stepping instead of ending.
	/// </summary>
	bool _hasEnteredPlay;
	bool _isDangerous;
	#endregion

	#region Initialization
	protected virtual void Start()
	{
		// Passed to Earth impact notifications.
		_Origin = transform.position;
		Velocity = InitialVelocity;
		NextPredictionStep = Time.time + PREDICTION_STEP_DELAY;
		if (DangerMarker != null) {
			DangerMarker.transform.rotation = Quaternion.identity;
		}
		DangerSoundSource = GetComponent<AudioSource>();
		if (MyPresentation != null) {
			_MyPresentation = MyPresentation.transform;
		}
	}
	#endregion
	
	#region Frame
	protected virtual void Update()
	{
		Vector2 pos = transform.position;
		
		// Don't autodestruct while the entity hasn't fully entered play.
		if (GameLogic.IsInPlay(pos)) {
			_hasEnteredPlay = true;
		}

		// Predict new position and velocity.
		if (isPenalty) {
			CalculateNewState(ref pos, ref Velocity, Time.smoothDeltaTime, PenaltyForce);
		} else {
			CalculateNewState(ref pos, ref Velocity, Time.smoothDeltaTime, 0.0f);
		}
		transform.position = pos;
		// Only the presentation child turns to face the velocity; the root keeps its rotation.
		if (_MyPresentation != null) {
			Vector3 dir = new Vector3(Velocity.x, Velocity.y, 0.0f);
			dir.Normalize();
			_MyPresentation.rotation = Quaternion.LookRotation(Vector3.forward,
				Vector3.RotateTowards(transform.forward, dir, Mathf.PI, 0.0f)
			);
		}
		
		// Calculate final position and velocity.
		if (DangerMarker != null && Time.time >= NextPredictionStep) {
			// A fresh prediction starts from the current position and velocity.
			if (PredictionTimestamp < 0.0f) {
				PredictionTimestamp = Time.time;
				PredictedPosition = new Vector2(pos.x, pos.y);
				PredictedVelocity = Velocity;
			}
			if (isPenalty) {
				PredictionResult = CalculateNewState(ref PredictedPosition, ref PredictedVelocity,
					PREDICTION_STEP_SIZE, PenaltyForce);
			} else {
				PredictionResult = CalculateNewState(ref PredictedPosition, ref PredictedVelocity,
					PREDICTION_STEP_SIZE, 0.0f);
			}
			// The alarm starts only if none has played yet; resetting the timestamp makes the next
			// prediction restart from the current state.
			if (PredictionResult == SpaceEntityState.HitCity && OnScreen) {
				FinalResult = PredictionResult;
				DangerMarker.renderer.enabled = true;
				if (DangerSoundSource != null && Alarm_numPlayedBack == 0) {
					if (!_isDangerous) {
						// Make this source a source of built up danger.
						_isDangerous = true;
						DangerSoundSource.pitch = DangerBuildUpTracker.AddSource();
					}
					DangerSoundSource.Play();
					Alarm_timeClipEnd = Time.time + DangerSoundSource.clip.length + Alarm_ShotDelay;
					Alarm_numPlayedBack++;
				}
				PredictionTimestamp = -1.0f;
			} else if (PredictionResult == SpaceEntityState.HitPlanet ||
				PredictionTimestamp - Time.time >= PREDICTION_MAX_STEPS * PREDICTION_STEP_SIZE ||
				(PredictionResult == SpaceEntityState.Outside && _hasEnteredPlay)) {
				// When steps are exactly 0.05 s apart, PredictionTimestamp gains 0.25 while
				// Time.time gains 0.05, so the 6.25 s limit ends the search after about 32 steps,
				// about 8 s of predicted flight.
				FinalResult = PredictionResult;
				DangerMarker.renderer.enabled = false;
				PredictionTimestamp = -1.0f;
			} else {
				// Still unresolved, so the stored predicted state is stepped further next time.
				PredictionTimestamp += PREDICTION_STEP_SIZE;
			}
			NextPredictionStep = Time.time + PREDICTION_STEP_DELAY;
		}
		
		// Handle post-collision beep absence.
		if (Time.time >= Alarm_timeClipEnd) {
			// Replays after each clip plus Alarm_ShotDelay, up to MAX_ALARM_SHOTS plays in total,
			// then parks the timer and releases the tracker registration.
			if (Alarm_numPlayedBack < MAX_ALARM_SHOTS) {
				DangerSoundSource.Play();
				Alarm_numPlayedBack++;
				Alarm_timeClipEnd = Time.time + DangerSoundSource.clip.length + Alarm_ShotDelay;
			} else {
				Alarm_timeClipEnd = Time.time + 10000.0f;
				if (_isDangerous) {
					_isDangerous = false;
					DangerBuildUpTracker.RemoveSource();
					DangerSoundSource.pitch = 1.0f;
				}
			}
		}
	}
	/// <summary>
	/// CollisionNotify runs only if Earth accepts the impact.
	/// </summary>
	public override bool PossibleEarthImpactNotify()
	{
		if (GameLogic.Earth.ImpactNotify(transform.position,
			Velocity.normalized, IMPACT_RADIUS, _Origin, false) &&
			CollisionNotify()) {
			return true;
		}
		return false;
	}
	#endregion

	#region Calculations
	/// <summary>
	/// Gravity has the same falloff as the static overload below, times TimeWarp.
	/// </summary>
	protected Vector2 CalculateGravity()
	{
		Vector2 grav = new Vector2(-transform.position.x, -transform.position.y);
		grav.Normalize();
		float squaredDist = transform.position.x * transform.position.x +
			transform.position.y * transform.position.y;
		if (squaredDist >= PLANET_RADIUS_SQUARED) {
			grav /= squaredDist;
		} else {
			grav /= PLANET_RADIUS_SQUARED;
			grav *= (squaredDist / PLANET_RADIUS_SQUARED);
		}
		grav *= GRAVITY;
		return grav * GameLogic.TimeWarp;
	}
	protected static Vector2 CalculateGravity(Vector2 position)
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
		return grav * GameLogic.TimeWarp;
	}
	
	/// <summary>
	/// The push is perpendicular to the position vector and zero inside the planet: (1,0) becomes
	/// (0,1) and (-1,0) also becomes (0,1).
	/// </summary>
	protected Vector2 CalculatePenaltyForce()
	{
		Vector2 sideways = new Vector2(transform.position.x, transform.position.y);
		if (!GameLogic.IsInsidePlanet(sideways)) {
			sideways.Normalize();
			// Make this vector perpendicular.
			float temp;
			if (sideways.x >= 0.0f) {
				temp = sideways.x;
				sideways.x = -sideways.y;
				sideways.y = temp;
			} else {
				temp = sideways.x;
				sideways.x = sideways.y;
				sideways.y = -temp;
			}
			return sideways * PenaltyForce * GameLogic.TimeWarp;
		}
		return Vector2.zero;
	}
	protected static Vector2 CalculatePenaltyForce(Vector2 position, float magnitude)
	{
		if (!GameLogic.IsInsidePlanet(position)) {
			position.Normalize();
			// Make this vector perpendicular.
			float temp;
			if (position.x >= 0.0f) {
				temp = position.x;
				position.x = -position.y;
				position.y = temp;
			} else {
				temp = position.x;
				position.x = position.y;
				position.y = -temp;
			}
			return position * magnitude * GameLogic.TimeWarp;
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Gravity and penalty each carry TimeWarp; friction lerps each component toward zero by
	/// time_step·AsteroidFriction·TimeWarp, clamped by Mathf.Lerp.
	/// </summary>
	protected static Vector2 CalculateVelocity(Vector2 position, Vector2 velocity, float time_step, float penalty)
	{
		// Gravity.
		velocity += CalculateGravity(position) * time_step;
		
		// Penalty.
		velocity += CalculatePenaltyForce(position, penalty) * time_step;

		// Atmospheric friction.
		if (GameLogic.IsInAtmosphere(position)) {
			velocity.x = Mathf.Lerp(velocity.x, 0.0f, time_step * GameLogic.AsteroidFriction * GameLogic.TimeWarp);
			velocity.y = Mathf.Lerp(velocity.y, 0.0f, time_step * GameLogic.AsteroidFriction * GameLogic.TimeWarp);
		}
		
		return velocity;
	}
	
	protected static SpaceEntityState CalculateNewState(ref Vector2 position, ref Vector2 velocity, float time_step, float penalty)
	{
		Vector2 vel = CalculateVelocity(position, velocity, time_step, penalty);
		// Trapezoid step using the average of old and new velocity, also scaled by TimeWarp.
		position += (velocity + vel) * 0.5f * time_step * GameLogic.TimeWarp;
		velocity = vel;
		
		// The checks run in the order city, planet, play area; anything else is Outside.
		if (GameLogic.IsHittingCity(position)) {
			return SpaceEntityState.HitCity;
		}
		if (GameLogic.IsInsidePlanet(position)) {
			return SpaceEntityState.HitPlanet;
		}
		if (GameLogic.IsInPlay(position)) {
			return SpaceEntityState.Alive;
		}
		return SpaceEntityState.Outside;
	}
	
	// Evaluates the final state under the presumption it hits a city or planet.
	public static SpaceEntityState CalculateFinalState(Vector2 initial_position, Vector2 initial_velocity, float precision, float penalty, float final_time)
	{
		// Steps by precision until final_time passes or the state leaves Alive; precision 0.25 and
		// final_time 1 allow at most 4 steps, and Alive returns if none hits.
		Vector2 pos = initial_position, vel = initial_velocity;
		float dist = 0.0f;
		
		SpaceEntityState state = SpaceEntityState.Alive;
		while (dist < final_time && state == SpaceEntityState.Alive) {
			state = CalculateNewState(ref pos, ref vel, precision, penalty);
			dist += precision;
		}
		
		return state;
	}
	#endregion

	#region Cleanup
	/// <summary>
	/// Keeps the tracker count balanced if the entity dies mid-alarm.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (_isDangerous) {
			_isDangerous = false;
			DangerBuildUpTracker.RemoveSource();
		}
	}
	#endregion
}
