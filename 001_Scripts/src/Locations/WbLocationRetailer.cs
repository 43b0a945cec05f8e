/*
 * A location activity that sells items. init registers it with WbLocationManager. Its portfolio is
 * a list of categories, each holding priced items. The lookups search categories and then items in
 * list order and match item names exactly against cargo ids. Spawn capacity is worked out from the
 * free positions of the assigned WbSpawnArea for a given size.
 */
using UnityEngine;
using System.Collections.Generic;

public class WbLocationRetailer : WbLocationActivity
{
    public WbLocationRetailerType retailerType;
    public WbSpawnArea spawnArea;
    public List<Transform> rentalVehicleSpawnPositions = new List<Transform>();
    public string rentalVehicleId = "wbForklift";
    public WbVehicle[] rentalVehicles = new WbVehicle[2];
    private List<string> rentalVehiclesRestorableGUIDs = new List<string>();

    public List<WbLocationRetailerCategory> retailerPortfolio = new List<WbLocationRetailerCategory>();

    public override void init()
    {
        WbLocationManager.registerLocationRetailer(this);
    }

    public List<WbLocationRetailerCategory> getPortfolio()
    {
        return retailerPortfolio;
    }

    /// <summary>
    /// Counts the free positions of that size, passing false as the block flag, and depends on
    /// spawnArea being assigned.
    /// </summary>
    public int getSpawnCapacity(WbSpawnAreaSize size)
    {
        return spawnArea.getFreeSpawnPositions(size, false).Count;
    }

    /// <summary>
    /// Returns the price of the first item with exactly this name. It returns 0 when no item
    /// matches, which is indistinguishable from a listed item priced at 0.
    /// </summary>
    public int getItemPrice(string itemName)
    {
        foreach (WbLocationRetailerCategory cat in retailerPortfolio)
        {
            foreach (WbLocationRetailerItem item in cat.categoryItems)
            {
                if (item.itemName.Equals(itemName))
                    return item.itemPrice;
            }
        }
        return 0;
    }

    int getListSummary(List<WbLocationRetailerItem> shoppingList)
    {
        int finalPrice = 0;
        foreach (WbLocationRetailerItem item in shoppingList)
        {
            finalPrice += item.itemPrice;
        }
        return finalPrice;
    }

    /// <summary>
    /// Matches on the object's CargoID, so the item names must equal cargo ids exactly.
    /// </summary>
    public bool checkPortfolioForCargoObject(WbCargoObject cargoObject)
    {
        return checkPortfolioForCargoObject(cargoObject.CargoID);
    }

	/// <summary>
	/// Uses case-sensitive string Equals. The first match in category order, then item order, ends
	/// the search.
	/// </summary>
	public bool checkPortfolioForCargoObject(string cargoID)
	{
		foreach (WbLocationRetailerCategory cat in retailerPortfolio)
		{
			foreach(WbLocationRetailerItem item in cat.categoryItems)
			{
				if (item.itemName.Equals(cargoID))
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the same answer as the overload above and also hands out the matched item;
	/// retailerItem is null when nothing matches.
	/// </summary>
	public bool checkPortfolioForCargoObject(string cargoID, out WbLocationRetailerItem retailerItem)
	{
		foreach (WbLocationRetailerCategory cat in retailerPortfolio)
		{
			foreach(WbLocationRetailerItem item in cat.categoryItems)
			{
				if (item.itemName.Equals(cargoID))
                {
                    retailerItem = item;
					return true;
                }
			}
		}
        retailerItem = null;
		return false;
	}
}

[System.Serializable]
public class WbLocationRetailerCategory
{
    public int categoryLevel;
    public string categoryName = "categoryName";
    public string categoryIconName = "spriteName";

    public List<WbLocationRetailerItem> categoryItems = new List<WbLocationRetailerItem>();
}

[System.Serializable]
public class WbLocationRetailerItem 
{
    public string itemName = "itemName";
    public WbLocationRetailerItemType itemType;
    public WbSpawnAreaSize spawnSize;
    public int itemPrice = 1000;
    public int itemStock = -1;
    public string prefabPath = string.Empty;
    public WbDLCContent isContentOfDLC = WbDLCContent.None;
}
