/*
 * A serializable record for a cargo object built from several prefabs. It keeps the object's ids,
 * cargo, buy-location and transport types, and its compatible hooks. It also keeps lists of prefab
 * names, ids, connection points, positions, rotations and materials, plus the frame pose, bounds
 * and a target position and rotation. Several fields hold live scene objects rather than plain
 * data. spawn turns the record back into a cargo object through WbCargoCombine.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class WbCombinedCargoObject
{
    public string cargoUID = string.Empty;
    public string uID = string.Empty;
    public WbCargoObjectType cargoObjectType = WbCargoObjectType.Undefined;
    public WbLocationType buyLocationType = WbLocationType.Undefined;
    public WbCargoTransportType transportType = WbCargoTransportType.Undefined;
    public List<string> prefabNames = new List<string>();
    public string firstPrefabName = string.Empty;
    public List<string> uIDs = new List<string>();
    public Vector3 framePosition = Vector3.zero;
    public Quaternion frameRotation = Quaternion.identity;
    public List<WbVehicleFunctionSubCategory> compatibleHooks = new List<WbVehicleFunctionSubCategory>();
    public List<Vector3> connectionPoints = new List<Vector3>();
    public float startBoundsZExtent;
    public bool issymmetric;
    public int frameGroupIndex = -1;
    [HideInMissionEditorInspector]
    [NotSerializedInMission]
    public Transform startObjectTransform;
    public List<Vector3> positions = new List<Vector3>();
    public List<Quaternion> rotations = new List<Quaternion>();
    public Vector3 boundsCenter = Vector3.zero;
    public Vector3 boundsSize = Vector3.zero;
    public Vector3 position = Vector3.zero;
    public Quaternion rotation = Quaternion.identity;
    public List<string> materials = new List<string>();
    public List<bool> includedInFinalStage = new List<bool>();
    [NotSerializedInMission]
    public GameObject construction;
    [NotSerializedInMission]
    public GameObject finalStage;

    [NotSerializedInMission]
    public List<GameObject> loadedObjects = new List<GameObject>();


    /// <summary>
    /// Passes the stored position and rotation, false for the fourth argument, and the caller's
    /// skipMultiplayer flag to WbCargoCombine.instantiateGeneratedCargoObject, then returns
    /// whatever that call gives back.
    /// </summary>
    public WbCargoObject spawn(bool skipMultiplayer = false)
    {
        return WbCargoCombine.instantiateGeneratedCargoObject(this, position, rotation, false, skipMultiplayer);
    }
}
