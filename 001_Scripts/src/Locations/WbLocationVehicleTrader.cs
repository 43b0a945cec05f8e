/*
 * A location activity that finds a free spot for a vehicle. It tests its spawn locations in list
 * order through WbPositionManager and returns the first one that passes, or null if none does. It
 * has nothing to set up, store or restore.
 */
using UnityEngine;
using System.Collections.Generic;

public class WbLocationVehicleTrader : WbLocationActivity
{
    public List<Transform> spawnLocations;

    public override void init()
    {

    }

    /// <summary>
    /// Passes true as the block flag and WbLayer.Default to each check; a null result means the
    /// list is empty or every location failed.
    /// </summary>
    public Transform getFreeSpawnLocation(BoxCollider vehicleSize)
    {
        foreach (Transform spawnLocation in spawnLocations)
        {
            if (WbPositionManager.instance.checkPosition(spawnLocation, vehicleSize, true, WbLayer.Default))
            {
                return spawnLocation;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search, described by a box size and center instead of a collider.
    /// </summary>
    public Transform getFreeSpawnLocation(Vector3 size, Vector3 center)
    {
        foreach (Transform spawnLocation in spawnLocations)
        {
            if (WbPositionManager.instance.checkPosition(spawnLocation, size, center, true, WbLayer.Default))
            {
                return spawnLocation;
            }
        }
        return null;
    }

    public override void onStore()
    {

    }

    public override void onRestore()
    {

    }
}
