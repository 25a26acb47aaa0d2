/// <summary>
/// Names three activation modes: automatic, left mouse click or right mouse click.
/// </summary>
public enum ActivationMode {
	Auto,
	LeftClick,
	RightClick
}
