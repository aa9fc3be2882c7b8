/// <summary>
/// Scrolls a car block built by SpawnManager left with the street: a MoveEnvironment at speed 1.
/// </summary>
public class CarMovementScript : MoveEnvironment {

	void Awake () {
		speed = 1f;
	}
}
