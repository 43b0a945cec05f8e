/*
 * Marks a spot where a vehicle stands, along with the terrain lock points used for digging. It
 * reports which vehicle currently occupies the spot. WbCraneAreaData is a plain record of a
 * vehicle GUID, a pose and an area GUID.
 */
using UnityEngine;
using System.Collections.Generic;

public class WbCraneArea : WbRestorableObject
{
    public Transform vehiclePosition;
    public List<Transform> diggingTerrainLockPoints = new List<Transform>();

    private WbVehicle currentVehicle;

    private List<string> vehicleGUIDs;

    /// <summary>
    /// Uses Unity's == null check, so a destroyed vehicle counts as no vehicle and the area reads
    /// as free.
    /// </summary>
    public bool IsOccupied
    {
        get
        {
            return currentVehicle != null;
        }
    }

    public WbVehicle CurrentVehicle
    {
        get { return currentVehicle; }
    }
}

public class WbCraneAreaData
{
    public string vehicleGUID;
    public Vector3 position;
    public Quaternion rotation;
    public string craneAreaGUID;

    public WbCraneAreaData(string vehicleGUID, Vector3 pos, Quaternion rot, string craneAreaGUID)
    {
        this.vehicleGUID = vehicleGUID;
        position = pos;
        rotation = rot;
        this.craneAreaGUID = craneAreaGUID;
    }
}
