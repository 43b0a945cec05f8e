/*
 * Lists the two kinds of retailer location, materials trader and nursery, valued 0 and 1.
 */
using UnityEngine;

public enum WbLocationRetailerType
{
    MaterialsTrader,
    Nursery
}
