/// <summary>
/// Names five phases of play: default, clear sky, power-up, swarm and post-power-up.
/// </summary>
public enum InGameState {
	Default,
	ClearSky,
	PowerUp,
	Swarm,
	PostPowerUp
}
