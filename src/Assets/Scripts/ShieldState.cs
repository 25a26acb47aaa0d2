/// <summary>
/// Names five shield states: none, stable, recharging, discharging and discharged.
/// </summary>
public enum ShieldState {
	None,
	Stable,
	Recharging,
	Discharging,
	Discharged
}
