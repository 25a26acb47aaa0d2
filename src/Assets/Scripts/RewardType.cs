/// <summary>
/// Names ten reward categories, with Penalty as the last entry.
/// </summary>
public enum RewardType {
	CloseCall,
	Atmospheric,
	Orbital,
	HighOrbit,
	Antipodal,
	ClearSky,
	Swarm,
	SmallTarget,
	Chase,
	Penalty
}
