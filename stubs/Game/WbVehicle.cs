// Stand-in for the game's WbVehicle (a drivable vehicle of the game, not part of this project's scripts):
// the scripts only keep references to vehicles, so the stand-in is a plain behaviour.
public class WbVehicle : UnityEngine.MonoBehaviour { }
