/*
 * Runs a charge-based shield as a state machine that Update advances only while the game is in
 * play. A hit in CollisionNotify computes a quadratic in time; while Discharging, Update plays it
 * as a brief shrink and then a growth until the scale limit is reached. At that limit the shield
 * loses one charge and hides. After RechargeDelay it reappears and eases toward the size for its
 * remaining charge. AddCharge and Reset change the charge from outside. elapsedChangeTime is the
 * timer shared by these states, and a, b and c pass the curve from the hit to Update.
 */
using UnityEngine;

public class Shield : Entity
{
	public const float OSCILLATION_AMPLITUDE = 0.25f;
	public const float OSCILLATION_FREQUENCY = 15.0f;
	public const float CLOSE_ENOUGH = 0.05f;
	
	public float ScaleIncrement = 0.2f;
	public float minScaleRatioOnHit = 0.8f;
	public float maxScaleRatioOnHit = 20.0f;
	public GameObject MainCollider;
	GameObject MyCollider;
	
	public float DischargeTime = 0.5f;
	public float RechargeTime = 0.75f;
	public float RechargeDelay = 3.0f;

	public int InitialCharge;
	int CurrentCharge;
	public int Charge { get { return CurrentCharge; } }
	
	ShieldState MyState;
	public ShieldState State { get { return MyState; } }
	
	Vector3 TargetScale;
	float elapsedChangeTime;
	
	// Cache this.
	float a, b, c;

	protected override void Awake()
	{
		CurrentCharge = InitialCharge;
		MyCollider = MainCollider;
		if (CurrentCharge == 0) {
			MyCollider.collider2D.enabled = false;
			renderer.enabled = false;
			MyState = ShieldState.None;
			transform.localScale = Vector3.zero;
		} else {
			MyCollider.collider2D.enabled = true;
			renderer.enabled = true;
			// Size grows linearly with charge, so with ScaleIncrement 0.2 a charge of 3 gives
			// scale 1 + 0.2 * 2 = 1.4.
			transform.localScale = Vector3.one
				* (1.0f + ScaleIncrement * (CurrentCharge - 1));
			MyState = ShieldState.Stable;
		}
		
		GameLogic.RegisterShield(this);
	}
	
	// Use this for initialization
	void Start()
	{}
	
	// Update is called once per frame
	void Update()
	{
		if (GameLogic.State == GameState.InGame) {
			if (MyState == ShieldState.Recharging) {
				elapsedChangeTime += Time.smoothDeltaTime * GameLogic.TimeWarp;
				// The state ends once RechargeTime has passed and the scale is within CLOSE_ENOUGH
				// of the target, or after twice RechargeTime in any case.
				if ((elapsedChangeTime >= RechargeTime &&
					Vector3.Distance(transform.localScale, TargetScale) <= CLOSE_ENOUGH) ||
					elapsedChangeTime >= RechargeTime * 2.0f) {
					transform.localScale = TargetScale;
					MyState = ShieldState.Stable;
				} else {
					// Lerp takes RechargeTime as its factor on every frame, and a sine wobble is
					// added whose amplitude shrinks as the timer grows.
					transform.localScale = Vector3.Lerp(transform.localScale,
						TargetScale, RechargeTime)
						+ Vector3.one * (Mathf.Sin(elapsedChangeTime * OSCILLATION_FREQUENCY) *
						OSCILLATION_AMPLITUDE / (1.0f + elapsedChangeTime * 3.0f));
				}
			} else if (MyState == ShieldState.Discharging) {
				elapsedChangeTime += Time.smoothDeltaTime * GameLogic.TimeWarp;
				transform.localScale = Vector3.one
					* (elapsedChangeTime * elapsedChangeTime * a
					+ elapsedChangeTime * b + c);
				// This is the length of a uniform vector, which is sqrt(3) times each axis, so the
				// default limit of 20 is reached near a per-axis scale of 11.55.
				if (transform.localScale.magnitude >= maxScaleRatioOnHit) {
					// Discharged!
					CurrentCharge--;
					MyState = ShieldState.Discharged;
					elapsedChangeTime = 0.0f;
					
					renderer.enabled = false;
					MyCollider.collider2D.enabled = false;
					transform.localScale = Vector3.zero;

					GameLogic.NotifyShieldDischarged();
				}
			} else if (MyState == ShieldState.Discharged) {
				elapsedChangeTime += Time.smoothDeltaTime * GameLogic.TimeWarp;
				if (elapsedChangeTime >= RechargeDelay) {
					if (CurrentCharge == 0) {
						MyState = ShieldState.None;
					} else {
						MyState = ShieldState.Recharging;
						elapsedChangeTime = 0.0f;
						
						renderer.enabled = true;
						MyCollider.collider2D.enabled = true;
						TargetScale = Vector3.one * (1.0f + ScaleIncrement * (CurrentCharge - 1));
					}
				}
			}
		}
	}
	
	public void AddCharge()
	{
		// In the other states only the charge and target change, and the target is recomputed from
		// the charge when the Discharged delay ends.
		if (MyState == ShieldState.None || MyState == ShieldState.Stable) {
			if (CurrentCharge == 0) {
				renderer.enabled = true;
				MyCollider.collider2D.enabled = true;
			}
			// The charge before the increment gives the size for the new charge, so going from 1
			// to 2 targets 1.2.
			TargetScale = Vector3.one * (1.0f + ScaleIncrement * CurrentCharge);
			CurrentCharge++;
			elapsedChangeTime = 0.0f;
			MyState = ShieldState.Recharging;
		} else {
			TargetScale = Vector3.one * (1.0f + ScaleIncrement * CurrentCharge);
			CurrentCharge++;
		}
	}
	
	public void Reset(int new_charge)
	{
		CurrentCharge = new_charge;
		if (CurrentCharge == 0) {
			transform.localScale = Vector3.zero;
			MyCollider.collider2D.enabled = false;
			renderer.enabled = false;
			MyState = ShieldState.None;
		} else {
			transform.localScale = Vector3.one
				* (1.0f + ScaleIncrement
				* (CurrentCharge - 1));
			MyCollider.collider2D.enabled = true;
			renderer.enabled = true;
			MyState = ShieldState.Stable;
		}
	}
	
	public override bool CollisionNotify()
	{
		return false;
	}
	public override bool CollisionNotify(GameObject other)
	{
		// The hit is reported in every state, even when no discharge starts.
		GameLogic.NotifyShieldHit(other);
		if (MyState == ShieldState.Stable || MyState == ShieldState.Recharging) {
			
			MyState = ShieldState.Discharging;
			elapsedChangeTime = 0.0f;
			
			// This adjusts the discharge animation to the compensate for reduced shield size.
			c = transform.localScale.x;
			// The scale follows c + a(t - r)^2 - a r^2. It starts at c, dips by endOfFirstStep to
			// c * minScaleRatioOnHit at t = r, and then grows. For example, with c = 1 and the
			// defaults, it dips to 0.8 at about r = 0.0975.
			float endOfFirstStep = c * (1.0f - minScaleRatioOnHit);
			
			b = 2.0f * DischargeTime * endOfFirstStep;
			a = maxScaleRatioOnHit - c;
			
			// -b (+-) sqrt(b^2 - 4 * a * c) / (2 * a)
			float result = Mathf.Sqrt(b * b + 4.0f * a * endOfFirstStep);
			// This is the positive root r of a x^2 + b x - endOfFirstStep = 0.
			result = (-b + result) / (2.0f * a); // We want to use the larger value.
			// 1 / s^2 == k
			a = endOfFirstStep / (result * result);
			b = -2.0f * a * result;
		}
		return false;
	}
	public override bool PossibleEarthImpactNotify()
	{
		return false;
	}
}
