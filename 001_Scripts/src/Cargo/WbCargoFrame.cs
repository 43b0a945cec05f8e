/*
 * Holds one cargo area: its frame settings, the scene objects used for fixation, and two lists of
 * cargo objects and fixated cargo objects. It implements IWbCargoArea and is a WbRestorableObject.
 * Both lists are created with the component, start empty and are handed out by reference. When the
 * GameObject is destroyed, the object calls unregisterObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class WbCargoFrame : WbRestorableObject, IWbCargoArea
{
    public WbCargoObject cargoObject;
    public int cargoPriority;

    public WbCargoFrameType frameType = WbCargoFrameType.Undefined;
    public WbSpawnArea spawnArea;

    public GameObject fixateTriggerGroup;
    public GameObject fixateVisualGroup;
    public Rigidbody cargoFixationRigidbody;

    private WbCargoObject testCargoObject;

    private List<WbCargoObject> cargoObjects = new List<WbCargoObject>();
    private List<WbCargoObject> fixatedObjects = new List<WbCargoObject>();

    private bool cargoFixated = false;
    private bool initialized = false;


    /// <summary>
    /// Always returns true, whatever the frame's state or contents.
    /// </summary>
    public bool canBeFixed
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Returns the frame's own list rather than a copy, so a caller that adds or removes entries
    /// changes the frame itself. FixatedObjects below works the same way.
    /// </summary>
    public List<WbCargoObject> CargoObjects
    {
        get { return cargoObjects; }
    }

    public List<WbCargoObject> FixatedObjects
    {
        get { return fixatedObjects; }
    }

    public bool CargoFixated
    {
        get { return cargoFixated; }
        set { cargoFixated = value; }
    }

    /// <summary>
    /// Unity calls this when the GameObject is destroyed; it hands the object to the base-class
    /// unregisterObject.
    /// </summary>
    public void OnDestroy()
    {
        unregisterObject();
    }

    public void initCargoArea()
    {

    }

    public void toggleFixateCargo()
    {

    }

    public void fixateCargo(bool fixate, bool isMaster = true, Vector3 playerPosition = default(Vector3))
    {

    }

    public void addCargoObject(WbCargoObject cargo)
    {
       
    }

    public void removeCargoObject(WbCargoObject cargo)
    {
        
    }
}
