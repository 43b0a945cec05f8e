/*
 * Lists what a location retailer can offer: cargo, trailers or vehicles, valued 0 to 2.
 */
using UnityEngine;

public enum WbLocationRetailerItemType
{
    Cargo,
    Trailer,
    Vehicle
}
