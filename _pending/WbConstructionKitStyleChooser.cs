public class WbConstructionKitStyleChooser : UnityEngine.MonoBehaviour { } // TEMPORARY placeholder: replaced by the real class
