/// <summary>
/// Lists power-up kinds, with None first and each upgrade family listed in increasing steps.
/// </summary>
public enum PowerUpType {
	None,
	DoubleWarhead, TripleWarhead, QuadrupleWarhead, QuintupleWarhead,
	FastCooldown, FasterCooldown, FastestCooldown,
	FastReload, FasterReload, 
	Satellite_1, Satellite_2, Satellite_3,
	MaxRocketsGood, MaxRocketsBetter, MaxRocketsBest,
	Shield, ShieldCharge,
}
