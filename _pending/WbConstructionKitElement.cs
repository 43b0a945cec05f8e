public class WbConstructionKitElement : UnityEngine.MonoBehaviour { } // TEMPORARY placeholder: replaced by the real class
