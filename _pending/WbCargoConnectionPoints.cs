public class WbCargoConnectionPoints : UnityEngine.MonoBehaviour { } // TEMPORARY placeholder: replaced by the real class
