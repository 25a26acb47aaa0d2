using UnityEngine;

/// <summary>
/// Satelite manager. Instantiates satelites, positions, orients, and manages their enabled state. Useful for <see cref="Visibilizer"/>.
/// </summary>
[System.Serializable]
public class SatelliteManager {
	/// <summary>
	/// How far away (in the Y axis) will the satellites be from the center of the planet, in distance units.
	/// </summary>
	public float DistanceFromCenter;
	/// <summary>
	/// How fast (in the X axis) will each instance move, in distance units/frame (tentative).
	/// </summary>
	public float OrbitSpeed;
	/// <summary>
	/// How many satellites will be created. All will start enabled except if there are more instances than <see cref="NumberOfSatellites"/> when this is called, and positioned around the planet equidistantly.
	/// </summary>
	public int NumberOfSatellites;
	/// <summary>
	/// The satellite archetype. All satellites will be instances of this prefab.
	/// </summary>
	public GameObject SatelliteArchetype;
	/// <summary>
	/// Usually executes at the beggining, and every time the level resets.
	/// </summary>
	/// Creates the satellites and gets them initial positioned. Doesn't create instances if done more than once.
	/// <seealso cref="SatelliteArchetype">
	/// Archetype of the satellites.
	/// </seealso>
	public void Reset (){
		// Instances are created only when the array is missing or the count changed. Otherwise the
		// existing ones are re-enabled.
		if (Sats == null || Sats.Length != NumberOfSatellites){
			Sats = new Satellite[NumberOfSatellites];
			for (int i=0; i<NumberOfSatellites; i++){
				Sats[i] = ((GameObject)Object.Instantiate(SatelliteArchetype)).GetComponent<Satellite>();
			}
		} else {
			for (int i=0; i<NumberOfSatellites; i++){
				Sats[i].ResetEnabled();
			}
		}
		// After a reset every instance counts as valid.
		numSatellites = Sats.Length;
		for (int i=0; i<Sats.Length; i++){
			ResetPositionAndVelocity (Sats[i], i);
		}
	}
	
	/// <summary>
	/// Resets the position, orientation, and velocity of the instance at the specified slot.
	/// </summary>
	/// <param name="instance">The satellite instance.</param>
	/// <param name="slot">The slot index (in case of multiple instances).</param>
	private void ResetPositionAndVelocity(Satellite instance, int slot){
		Vector2 vec;
		vec.x = 0;
		vec.y = DistanceFromCenter;
		Vector2 vel;
		vel.x = OrbitSpeed;
		vel.y = 0;
	
		Vector2 rotated;
		// Slot angle is 2π/N*slot. E.g. N 4, slot 1: 90°, position (-D, 0), velocity (0,
		// OrbitSpeed).
		float s = Mathf.Sin (Mathf.PI*2/NumberOfSatellites*slot);
		float c = Mathf.Cos (Mathf.PI*2/NumberOfSatellites*slot);
		
		rotated.x = vec.x*c-vec.y*s;
		rotated.y = vec.x*s+vec.y*c;
		instance.transform.position = new Vector3 (rotated.x, rotated.y, 0);
		
		// The velocity is rotated by the same angle, so it stays perpendicular to the radius.
		rotated.x = vel.x*c-vel.y*s;
		rotated.y = vel.x*s+vel.y*c;
		instance.InitialVelocity = rotated;
		instance.ResetVelocity();
	}
	
	/// <summary>
	/// Notify the satellite manager that a satellite was destroyed. I.e., decrease the number of valid satellites.
	/// This method should be called every time a satellite is disabled.
	/// </summary>
	/// <returns>The new number of satellites.</returns>
	public int NotifySatelliteDestroyed(){
		// No lower bound; call it exactly once per disabled satellite.
		return --numSatellites;
	}
	
	/// <summary>
	/// Adds a satellite (resets an invalid one).
	/// </summary>
	/// <returns>The new number of satellites.</returns>
	/// Will not add if there are no invalid satellites to reset.
	public int AddSatellite(){
		// Returning early guarantees the search below finds a disabled instance.
		if (numSatellites >= Sats.Length){
			return numSatellites;
		}
		int i=0;
		while (Sats[i].isEnabled){
			i++;
		}
		// With none alive, every slot is re-phased and slot 0 is the one enabled.
		if (numSatellites==0){		// We want to resume the orbit with an even angle, not with the current one. So, we have to reset positions and velocities of all to fix its phase.
			for (i=0; i<Sats.Length; i++){
				ResetPositionAndVelocity (Sats[i], i);
			}
			Sats[0].ResetEnabled();
		}
		else {
			Sats[i].ResetEnabled();
		}
		return ++numSatellites;
	}
	
	/// <summary>
	/// Restores a satellite. I.e., resets a disabled instance.
	/// </summary>
	/// <returns> true If the satellite instance was restored, false if it wasn't done (maximum of satellites or instances).</returns>
	 public bool RestoreSatellite(){
		int valid = 0;
		for (int i=0; i<Sats.Length; i++){
			if (Sats[i].isEnabled){
				valid++;
			}
		}
		// numSatellites acts as the cap here, so enabled instances can't exceed it.
		if (valid >= numSatellites){
			return false;
		}
		if (valid == 0){		// We want to resume the orbit with an even angle, not with the current one. So, we have to reset positions and velocities of all to fix its phase.
			for (int i=0; i<Sats.Length; i++){
				ResetPositionAndVelocity (Sats[i], i);
			}
		}
		int j=0;
		while (Sats[j].isEnabled){		// There is at least one disabled already checked.
			j++;
		}
		Sats[j].ResetEnabled();
		valid++;
		// True when another restore could still succeed.
		return valid < Sats.Length && valid<numSatellites;		// If extra instances were created during the game, or if this is the last satellite.
	}


	/// <summary>
	/// Restores all satellites, including resetting positions and velocities.
	/// </summary>
	/// <returns>The new number of satellites.</returns>
	public int MaximiseSatellites(){
		// Re-phase only when none are alive, so surviving satellites keep their current orbit.
		if (numSatellites == 0){
			for (int i=0; i<Sats.Length; i++){
				ResetPositionAndVelocity (Sats[i], i);
			}
		}
		for (int i=0; i<Sats.Length; i++){
			Sats[i].ResetEnabled();
		}
		numSatellites = Sats.Length;
		return numSatellites;
	}

	/// <summary>
	/// Determines whether this instance has cover relative to the specified observer (among its satellite instances).
	/// </summary>
	/// <returns><c>true</c> if at least one satellite instance has cover from the observer relative to the path these projectiles are going to follow; otherwise, <c>false</c>.</returns>
	/// <param name="observer">The observer's position in the scene.</param>
	public bool hasCover(Vector3 observer){
		for (int i=0; i<Sats.Length; i++){
			// Checked against the origin, which ResetPositionAndVelocity uses as the orbit center.
			if (Sats[i].isEnabled && Sats[i].isVisibleFrom (observer, Vector3.zero)){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Whether the satellite instance count is full.
	/// </summary>
	/// <value><c>true</c> If the number of satelite instances posterior from the last reset is equal to the stablished value; otherwise, <c>false</c>.</value>
	public bool SatellitesFull{
		get{
			return numSatellites >= NumberOfSatellites;
		}
	}

	/// <summary>
	/// The instances array.
	/// </summary>
	private Satellite[] Sats;
	/// <summary>
	/// The number of valid satelites among the array <see cref="Sats"/>.
	/// </summary>
	private int numSatellites;
}
