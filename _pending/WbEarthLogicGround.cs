public class WbEarthLogicGround : UnityEngine.MonoBehaviour { } // TEMPORARY placeholder: replaced by the real class
