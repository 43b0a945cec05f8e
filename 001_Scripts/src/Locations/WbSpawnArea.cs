/*
 * Holds lists of spawn points grouped by size (small, medium, large, vehicle) plus a custom list.
 * It finds free points among them with WbPositionManager.checkPosition. The size-based methods
 * pick the list and take the test collider from WbLocationManager; the Vector3-based ones test the
 * custom list against a given box. The single-result helpers return the first point in list order
 * that passes, and the list helpers return every point that passes. All of them forward the
 * caller's block flag to each check they make.
 */
using UnityEngine;
using System.Collections.Generic;

public class WbSpawnArea : MonoBehaviour
{
    /// <summary>
    /// The custom list is reached only through the Vector3 overloads; the size-based switches never
    /// select it.
    /// </summary>
    public List<Transform> spawnPositionsSmall = new List<Transform>();
    public List<Transform> spawnPositionsMedium = new List<Transform>();
    public List<Transform> spawnPositionsLarge = new List<Transform>();
    public List<Transform> spawnPositionsVehicle = new List<Transform>();
    public List<Transform> spawnPositionsCustom = new List<Transform>();

    private bool initialized = false;

    /// <summary>
    /// Only sets the flag, so calls after the first do nothing.
    /// </summary>
    public void init()
    {
        if (initialized)
            return;

        initialized = true;
    }

    /// <summary>
    /// Returns the area's own list rather than a copy. Any size not listed, including custom, gets
    /// a new empty list, and changing that list has no effect on the area.
    /// </summary>
    public List<Transform> getAllSpawnPositions(WbSpawnAreaSize size)
    {
        switch (size)
        {
            case WbSpawnAreaSize.Small:
                return spawnPositionsSmall;
            case WbSpawnAreaSize.Medium:
                return spawnPositionsMedium;
            case WbSpawnAreaSize.Large:
                return spawnPositionsLarge;
            case WbSpawnAreaSize.Vehicle:
                return spawnPositionsVehicle;
            default:
                return new List<Transform>();
        }
    }

    /// <summary>
    /// Vehicle points are tested with cargoSizeLarge, the same collider used for large cargo. Any
    /// other size returns null without testing anything.
    /// </summary>
    public Transform getFreeSpawnPosition(WbSpawnAreaSize size, bool blockPosition)
    {
        switch (size)
        {
            case WbSpawnAreaSize.Small:
                return checkForFreePosition(spawnPositionsSmall, WbLocationManager.instance.cargoSizeSmall, blockPosition);
            case WbSpawnAreaSize.Medium:
                return checkForFreePosition(spawnPositionsMedium, WbLocationManager.instance.cargoSizeMedium, blockPosition);
            case WbSpawnAreaSize.Large:
                return checkForFreePosition(spawnPositionsLarge, WbLocationManager.instance.cargoSizeLarge, blockPosition);
            case WbSpawnAreaSize.Vehicle:
                return checkForFreePosition(spawnPositionsVehicle, WbLocationManager.instance.cargoSizeLarge, blockPosition);
            default:
                return null;
        }
    }

    /// <summary>
    /// Searches only the custom list, with a box described by size and center.
    /// </summary>
    public Transform getFreeSpawnPosition(Vector3 size, Vector3 center, bool blockPosition)
    {
        return checkForFreePosition(spawnPositionsCustom, size, center, blockPosition);
    }

    /// <summary>
    /// Also forwards testStartHeight and testDistance unchanged to checkPosition.
    /// </summary>
    public Transform getFreeSpawnPosition(Vector3 size, Vector3 center, float testStartHeight, float testDistance, bool blockPosition)
    {
        return checkForFreePosition(spawnPositionsCustom, size, center, testStartHeight, testDistance, blockPosition);
    }

    /// <summary>
    /// Uses the same size-to-list mapping as getFreeSpawnPosition, but an unmatched size returns an
    /// empty list instead of null.
    /// </summary>
    public List<Transform> getFreeSpawnPositions(WbSpawnAreaSize size, bool blockPositions)
    {
        switch (size)
        {
            case WbSpawnAreaSize.Small:
                return checkForFreePositions(spawnPositionsSmall, WbLocationManager.instance.cargoSizeSmall, blockPositions);
            case WbSpawnAreaSize.Medium:
                return checkForFreePositions(spawnPositionsMedium, WbLocationManager.instance.cargoSizeMedium, blockPositions);
            case WbSpawnAreaSize.Large:
                return checkForFreePositions(spawnPositionsLarge, WbLocationManager.instance.cargoSizeLarge, blockPositions);
            case WbSpawnAreaSize.Vehicle:
                return checkForFreePositions(spawnPositionsVehicle, WbLocationManager.instance.cargoSizeLarge, blockPositions);
            default:
                return new List<Transform>();
        }
    }

    public List<Transform> getFreeSpawnPositions(Vector3 size, Vector3 center, bool blockPositions)
    {
        return checkForFreePositions(spawnPositionsCustom, size, center, blockPositions);
    }

    #region single spawn pos

    /// <summary>
    /// Stops at the first point that passes, so later points are never checked and never receive
    /// the block flag. An empty list returns null.
    /// </summary>
    Transform checkForFreePosition(List<Transform> allPositions, BoxCollider testCollider, bool blockPosition)
    {
        foreach (Transform spawnPosition in allPositions)
        {
            if (WbPositionManager.instance.checkPosition(spawnPosition, testCollider, blockPosition, WbLayer.Default))
            {
                return spawnPosition;
            }
        }
        return null;
    }

    Transform checkForFreePosition(List<Transform> allPositions, Vector3 size, Vector3 center, bool blockPosition)
    {
        foreach (Transform spawnPosition in allPositions)
        {
            if (WbPositionManager.instance.checkPosition(spawnPosition, size, center, blockPosition, WbLayer.Default))
            {
                return spawnPosition;
            }
        }
        return null;
    }

    Transform checkForFreePosition(List<Transform> allPositions, Vector3 size, Vector3 center, float testStartHeight, float testDistance, bool blockPosition)
    {
        foreach (Transform spawnPosition in allPositions)
        {
            if (WbPositionManager.instance.checkPosition(spawnPosition, size, center, testStartHeight, testDistance, blockPosition, WbLayer.Default))
            {
                return spawnPosition;
            }
        }
        return null;
    }

    #endregion

    #region multiple spawn pos

    /// <summary>
    /// Checks every point and forwards the flag for each one. For example, with three medium points
    /// where only the second is occupied, this returns the first and third, while the single-result
    /// search returns just the first.
    /// </summary>
    List<Transform> checkForFreePositions(List<Transform> allPositions, BoxCollider testCollider, bool blockPositions)
    {
        List<Transform> freePositions = new List<Transform>();

        foreach (Transform spawnPosition in allPositions)
        {
            if (WbPositionManager.instance.checkPosition(spawnPosition, testCollider, blockPositions, WbLayer.Default))
            {
                freePositions.Add(spawnPosition);
            }
        }
        return freePositions;
    }

    List<Transform> checkForFreePositions(List<Transform> allPositions, Vector3 size, Vector3 center, bool blockPositions)
    {
        List<Transform> freePositions = new List<Transform>();

        foreach (Transform spawnPosition in allPositions)
        {
            if (WbPositionManager.instance.checkPosition(spawnPosition, size, center, blockPositions, WbLayer.Default))
            {
                freePositions.Add(spawnPosition);
            }
        }
        return freePositions;
    }

    #endregion
}
