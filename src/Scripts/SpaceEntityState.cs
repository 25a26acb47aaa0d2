/// <summary>
/// Names four states of a space entity: alive, hit planet, hit city or outside.
/// </summary>
public enum SpaceEntityState {
	Alive, HitPlanet, HitCity, Outside
}
