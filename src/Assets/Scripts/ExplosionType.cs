/// <summary>
/// Names three explosion kinds: circle, mushroom and a ground circle.
/// </summary>
public enum ExplosionType {
	Circle, 
	Mushroom, 
	Circle_Ground
}
