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

	// the object of this trigger's cargo id is set when it enters the trigger, and unset when it leaves it again
	public void OnTriggerEnter(Collider other)
	{
		setCompleted(other, true);
	}

	public void OnTriggerExit(Collider other)
	{
		setCompleted(other, false);
	}

	/// <summary>
	/// Only a collider whose cargo object's CargoID equals cargoId changes state. The flag is
	/// mirrored into condition.alreadySet at initalIndex, so that index must be assigned before any
	/// trigger event.
	/// </summary>
	private void setCompleted(Collider other, bool set)
	{
		WbCargoObject cargoObject = WbLocation.cargoObjectOf(other);
		if (cargoObject != null && cargoObject.CargoID == cargoId)
		{
			completed = set;
			condition.alreadySet[initalIndex] = set;
		}
	}
}
