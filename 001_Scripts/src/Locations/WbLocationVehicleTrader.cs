using UnityEngine;
using System.Collections.Generic;

public class WbLocationVehicleTrader : WbLocationActivity
{
    public List<Transform> spawnLocations;

    public override void init()
    {

    }

    public Transform getFreeSpawnLocation(BoxCollider vehicleSize)
    {
        foreach (Transform transform in spawnLocations)
        {
            if (WbPositionManager.instance.checkPosition(transform, vehicleSize, true, WbLayer.Default))
            {
                return transform;
            }
        }
        return null;
    }

    public Transform getFreeSpawnLocation(Vector3 size, Vector3 center)
    {
        foreach (Transform transform in spawnLocations)
        {
            if (WbPositionManager.instance.checkPosition(transform, size, center, true, WbLayer.Default))
            {
                return transform;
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
