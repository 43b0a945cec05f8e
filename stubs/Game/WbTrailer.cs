// Stand-in for the game's WbTrailer (a trailer of the game's vehicles, not part of this project's scripts):
// the scripts only keep references to trailers, so the stand-in is a plain behaviour.
public class WbTrailer : UnityEngine.MonoBehaviour { }
