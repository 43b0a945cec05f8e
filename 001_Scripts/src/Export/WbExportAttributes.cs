using UnityEngine;

/// <summary>
/// Just for tagging MonoBehaviours for Export.
/// </summary>
public class WbExportAttributes : MonoBehaviour
{
}
