public class WbVehicle : UnityEngine.MonoBehaviour { } // TEMPORARY placeholder
