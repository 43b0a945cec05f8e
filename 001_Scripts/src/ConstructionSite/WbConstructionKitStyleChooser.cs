using UnityEngine;

/// <summary>
/// Style of the construction kit elements below this object (materials and vertex colours), set by its inspector
/// </summary>
public class WbConstructionKitStyleChooser : MonoBehaviour
{
	public Material constructionWallMaterial;
	public Material finalWallMaterial;
	public Material roofMaterial;
	public Color elementConstructionColor = Color.white;
	public Color elementFinalColor = Color.white;
}
