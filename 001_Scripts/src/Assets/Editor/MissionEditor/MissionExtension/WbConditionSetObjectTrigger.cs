using UnityEngine;

public class WbConditionSetObjectTrigger : MonoBehaviour
{
	public bool completed;

	private bool initialized;

	public WbConditionSetObject condition;

	public WbCombinedCargoObject generatedCargoObject;

	private MeshRenderer[] meshRenderers;

	public float force = 0.1f;

	public float speed = 1f;

	public string cargoId = string.Empty;

	public int initalIndex = -1;

	public static int cargoLayer = -1;

	private bool cargoObjectOnSite = true;
}
