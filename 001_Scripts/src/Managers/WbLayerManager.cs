/*
 * Holds layer masks as inspector fields and exposes each through a static property that reads the
 * instance set in Awake.
 */
using UnityEngine;

public class WbLayerManager : MonoBehaviour
{
	public static WbLayerManager instance;
	public LayerMask characterCollision;
	public LayerMask wheelVisualCollision;
	public LayerMask rigidCollision;
	public LayerMask earth;
	public LayerMask earthCollision;
	public LayerMask earthAndEarthCollision;
	public LayerMask earthUnload;
	public LayerMask vehicleComponentCollision;
	public LayerMask cameraCollision;
	public LayerMask concreteTargetIndicator;
	public LayerMask cargoHelper;

	/// <summary>
	/// Every static accessor dereferences instance, so calling one before this component's Awake
	/// has run throws a NullReferenceException.
	/// </summary>
	public static LayerMask CharacterCollision => instance.characterCollision;

	public static LayerMask WheelVisualCollision => instance.wheelVisualCollision;

	public static LayerMask Earth => instance.earth;

	public static LayerMask EarthCollision => instance.earthCollision;

	public static LayerMask EarthAndEarthCollision => instance.earthAndEarthCollision;

	public static LayerMask EarthUnload => instance.earthUnload;

	public static LayerMask CargoHelper => instance.cargoHelper;

	public static LayerMask RigidCollision => instance.rigidCollision;

	public static LayerMask VehicleComponentCollision => instance.vehicleComponentCollision;

	public static LayerMask CameraCollision => instance.cameraCollision;

	public static LayerMask ConcreteTargetIndicator => instance.concreteTargetIndicator;

	/// <summary>
	/// If several of these components exist, the last Awake to run sets the instance.
	/// </summary>
	private void Awake()
	{
		instance = this;
	}
}
