/// <summary>
/// Names two rocket kinds: regular and MIRV.
/// </summary>
public enum RocketType {
	Regular, MIRV
}
