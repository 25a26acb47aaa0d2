/// <summary>
/// Names two power-up conditions: none, or satellites damaged.
/// </summary>
public enum PowerUpCondition {
	None,
	SatellitesDamaged
}
