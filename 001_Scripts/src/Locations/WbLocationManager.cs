/*
 * Keeps static registries of named locations, their retailers and custom locations created at
 * runtime, and answers lookups against them: localized to/from descriptions, factory prices, and
 * the location type and price a cargo ID belongs to. Entries arrive through the static register
 * methods, and the first entry per name is kept. Creating custom locations and the edit-mode
 * lookups go through the static instance, so it must already be set by Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class WbLocationManager : WbRestorableObject
{
	public static WbLocationManager instance;
	public static Dictionary<WbLocationName, WbLocation> locations = new Dictionary<WbLocationName, WbLocation>();
	public static Dictionary<WbLocationName, WbLocationRetailer> locationRetailer = new Dictionary<WbLocationName, WbLocationRetailer>();
	public static Dictionary<string, WbLocation> customLocations = new Dictionary<string, WbLocation>();
	public static Dictionary<string, WbLocation> siteLocations = new Dictionary<string, WbLocation>();
	public List<WbLocation> initLocations = new List<WbLocation>();
	public BoxCollider cargoSizeSmall;
	public BoxCollider cargoSizeMedium;
	public BoxCollider cargoSizeLarge;
	public BoxCollider playerSize;

	public void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Returns null and adds nothing when the ID is already taken. The new object sits under the
	/// manager with the given local position and Euler rotation; scale is passed to
	/// initCustomLocation, not applied to the transform.
	/// </summary>
	public static WbLocation createCustomLocation(string locationId, Vector3 position, Vector3 rotation, Vector3 scale)
	{
		if (customLocations.ContainsKey(locationId))
		{
			Debug.LogError("Custom Location with this ID (" + locationId + ") already exists!");
			return null;
		}
		GameObject locationObject = new GameObject("CustomLocation - " + locationId);
		locationObject.transform.parent = instance.transform;
		locationObject.transform.localPosition = position;
		locationObject.transform.localEulerAngles = rotation;
		WbLocation wbLocation = locationObject.AddComponent<WbLocation>();
		// A kinematic Rigidbody with gravity off is not moved by the physics simulation.
		Rigidbody rigidbody = locationObject.AddComponent<Rigidbody>();
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		wbLocation.initCustomLocation(locationId, scale);
		customLocations.Add(locationId, wbLocation);
		return wbLocation;
	}

	public static void removeCustomLocation(string locationId)
	{
		if (!customLocations.ContainsKey(locationId))
		{
			Debug.LogError("Custom Location with this ID (" + locationId + ") doesn't exist!");
			return;
		}
		WbLocation customLocation = customLocations[locationId];
		// The ID is freed at once, while Destroy removes the object only at the end of the frame.
		customLocations.Remove(locationId);
		UnityEngine.Object.Destroy(customLocation.gameObject);
	}

	public static void registerLocation(WbLocation location)
	{
		// Only the first location per name is initialized and stored; later ones with the same
		// name are ignored without a log.
		if (!locations.ContainsKey(location.locationName))
		{
			location.init();
			locations.Add(location.locationName, location);
		}
	}

	public static void registerLocationRetailer(WbLocationRetailer locRetailer)
	{
		// Keyed by the retailer's location name; a second retailer for the same name is ignored.
		if (!locationRetailer.ContainsKey(locRetailer.location.locationName))
		{
			locationRetailer.Add(locRetailer.location.locationName, locRetailer);
		}
	}

	public static WbLocationRetailer getLocationRetailer(WbLocationName locationName)
	{
		if (locationRetailer.ContainsKey(locationName))
		{
			return locationRetailer[locationName];
		}
		Debug.LogError("LocationRetailer (" + locationName.ToString() + ") not found!");
		return null;
	}

	/// <summary>
	/// Picks a text key by checking locName before locType. A Custom name uses
	/// toLocationNameCustom, an Undefined name uses toLocationType plus the type's name, and a
	/// Custom type fills the toLocationNameArea pattern with the location's text. Anything else
	/// uses toLocationName plus the name. For example, Mission with type Custom fills the area
	/// pattern with the text for constructionSite.
	/// </summary>
	public static string getToLocationDescription(WbLocationName locName, WbLocationType locType)
	{
		string result = string.Empty;
		if (locName == WbLocationName.Custom)
		{
			result = WbTextManager.getText("toLocationNameCustom", use_all_characters: false);
		}
		else if (locName == WbLocationName.Undefined)
		{
			result = WbTextManager.getText("toLocationType" + locType, use_all_characters: false);
		}
		else if (locType == WbLocationType.Custom)
		{
			if (locName == WbLocationName.Mission)
			{
				result = string.Format(WbTextManager.getText("toLocationNameArea", use_all_characters: false), WbTextManager.getText("constructionSite", use_all_characters: false));
			}
			else
			{
				result = string.Format(WbTextManager.getText("toLocationNameArea", use_all_characters: false), WbTextManager.getText(locName.ToString(), use_all_characters: false));
			}
		}
		else
		{
			result = WbTextManager.getText("toLocationName" + locName, use_all_characters: false);
		}
		return result;
	}

	/// <summary>
	/// Mirrors getToLocationDescription with the from-prefixed keys.
	/// </summary>
	public static string getFromLocationDescription(WbLocationName locName, WbLocationType locType)
	{
		string result = string.Empty;
		if (locName == WbLocationName.Custom)
		{
			result = WbTextManager.getText("fromLocationNameCustom", use_all_characters: false);
		}
		else if (locName == WbLocationName.Undefined)
		{
			result = WbTextManager.getText("fromLocationType" + locType, use_all_characters: false);
		}
		else if (locType == WbLocationType.Custom)
		{
			if (locName == WbLocationName.Mission)
			{
				result = string.Format(WbTextManager.getText("fromLocationNameArea", use_all_characters: false), WbTextManager.getText("constructionSite", use_all_characters: false));
			}
			else
			{
				result = string.Format(WbTextManager.getText("fromLocationNameArea", use_all_characters: false), WbTextManager.getText(locName.ToString(), use_all_characters: false));
			}
		}
		else
		{
			result = WbTextManager.getText("fromLocationName" + locName, use_all_characters: false);
		}
		return result;
	}

	/// <summary>
	/// Price is prefab count times a per-prefab rate: 1000 for Undefined or Custom types and 200
	/// for all others, so three prefabs of a Wall cost 600.
	/// </summary>
	public static int getFactoryObjectPrice(WbCombinedCargoObject combinedCargoObject)
	{
		int pricePerPrefab = 200;
		switch (combinedCargoObject.cargoObjectType)
		{
		case WbCargoObjectType.Undefined:
			pricePerPrefab = 1000;
			break;
		default:
			pricePerPrefab = ((combinedCargoObject.cargoObjectType != WbCargoObjectType.Custom) ? 200 : 1000);
			break;
		}
		return combinedCargoObject.prefabNames.Count * pricePerPrefab;
	}

	public static WbLocationType getLocationTypeForCargoID(string cargoID)
	{
		// Play mode searches the registered retailers; edit mode scans the retailer components
		// under the manager instead. The first retailer whose portfolio holds the ID decides, and
		// Custom is the fallback.
		if (Application.isPlaying)
		{
			foreach (WbLocationRetailer retailer in locationRetailer.Values)
			{
				if (retailer.checkPortfolioForCargoObject(cargoID))
				{
					return retailer.location.locationType;
				}
			}
		}
		else
		{
			foreach (WbLocationRetailer retailer in instance.gameObject.GetComponentsInChildren<WbLocationRetailer>())
			{
				if (retailer.checkPortfolioForCargoObject(cargoID))
				{
					return retailer.location.locationType;
				}
			}
		}
		return WbLocationType.Custom;
	}

	/// <summary>
	/// Same two search paths as getLocationTypeForCargoID, returning the matching item's price, or
	/// 0 when no retailer carries the ID.
	/// </summary>
	public static int getPriceForCargoID(string cargoID)
	{
		if (Application.isPlaying)
		{
			foreach (WbLocationRetailer retailer in locationRetailer.Values)
			{
				WbLocationRetailerItem retailerItem = null;
				if (retailer.checkPortfolioForCargoObject(cargoID, out retailerItem))
				{
					return retailerItem.itemPrice;
				}
			}
		}
		else
		{
			foreach (WbLocationRetailer retailer in instance.gameObject.GetComponentsInChildren<WbLocationRetailer>())
			{
				WbLocationRetailerItem retailerItem = null;
				if (retailer.checkPortfolioForCargoObject(cargoID, out retailerItem))
				{
					return retailerItem.itemPrice;
				}
			}
		}
		return 0;
	}

	public override void onRestore()
	{
	}

	public override void onStore()
	{
	}
}
