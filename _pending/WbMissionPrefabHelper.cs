public class WbMissionPrefabHelper : UnityEngine.MonoBehaviour { } // TEMPORARY placeholder: replaced by the real class
