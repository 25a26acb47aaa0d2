/// <summary>
/// Names six spawning modes, from None through Normal, Swarm, Both, SwarmAutoSwitch and Burst.
/// </summary>
public enum SpawnMode {
	None, Normal, Swarm, Both, SwarmAutoSwitch, Burst
}
