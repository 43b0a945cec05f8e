/*
 * Builds one physical cargo object out of several cargo GameObjects, and converts such groups to
 * and from WbCombinedCargoObject records. getGeneratedCargoObject reads a selection into a record
 * of prefab paths, materials, poses relative to a start part, bounds and hook compatibility.
 * instantiateGeneratedCargoObject loads those prefabs, lays them out around the first one and
 * hands them to combineCargoObjects, which builds a CombinedCargo root holding the shared
 * rigidbody, triggers, collider, snap point and connection points while stripping them from each
 * piece. detachGeneratedCargoObject spawns the pieces as separate objects again. Relative poses
 * are read and written by briefly parenting a piece under the start part and then restoring its
 * old parent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Defines Methods for combining and splitting Cargo Objects of the Game.
/// </summary>
public class WbCargoCombine : MonoBehaviour
{
    /// <summary>
    /// Returns if a GameObject is supported by the Combining Feature
    /// </summary>
    public static bool isCombinable(WbCargoObjectType cargoObjectType)
    {
        // Only Wall, SteelRoof and WoodRoof return true; every other value, Undefined included,
        // returns false. getGeneratedCargoObject applies this check only when the selection holds
        // more than one cargo object, so a single object of any type can still be turned into a
        // record.
        if (cargoObjectType == WbCargoObjectType.Wall)
        {
            return true;
        }
        if (cargoObjectType == WbCargoObjectType.SteelRoof)
        {
            return true;
        }
        if (cargoObjectType == WbCargoObjectType.WoodRoof)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Merges the given pieces under a new root named CombinedCargo placed at the world origin, and
    /// returns the WbCargoObject added to that root. Each piece's construction and final state
    /// objects are moved under the returned constructionNode and finalNode, and startTransform
    /// reports the piece used as the layout reference. The input must contain at least one object
    /// with a WbCargoObject, because the start transform is used without a null check. Every piece
    /// also needs a Rigidbody, since mass and drag are read from it.
    /// </summary>
    public static WbCargoObject combineCargoObjects(GameObject[] cargoObjects, out GameObject constructionNode, out GameObject finalNode, out Transform startTransform, bool isStatic = false)
    {
        Transform startTransformL = null;

        // Z extent of the first mesh counted into the combined bounds. Together with the combined
        // extent it decides how far the start piece is pushed back along z so that the whole row
        // ends up centred on the root.
        float startBoundsExtentsZ = 0.0f;


        // Parallel lists with one entry per non-start piece, all sharing one index: the transform,
        // and its position and rotation local to the start piece.
        List<Transform> cargoTransforms = new List<Transform>();
        List<Vector3> cargoPositions = new List<Vector3>();
        List<Quaternion> cargoRotations = new List<Quaternion>();


        // The piece with the smallest world z becomes the start piece. When two pieces tie, the
        // one seen first keeps the role, because the comparison is strict.
        float minZValue = float.MaxValue;
        foreach (GameObject cargoGameobject in cargoObjects)
        {
            WbCargoObject cargoObject = cargoGameobject.GetComponent<WbCargoObject>();

            if (cargoObject != null)
            {
                //check for startObject

                if (cargoGameobject.transform.position.z < minZValue)
                {
                    minZValue = cargoGameobject.transform.position.z;
                    startTransformL = cargoObject.transform;
                }

            }
        }

        // Stays true only while none of the pieces has its hasSpecialCollider flag set. When it is
        // true, the root gets one box collider and each piece's own collider is destroyed. When it
        // is false, pieces keep their colliders and their group colliders are moved under the
        // shared Collider object.
        bool hasSpecialCollider = true;

        foreach (GameObject cargoGameobject in cargoObjects)
        {
            WbCargoObject cargoObject = cargoGameobject.GetComponent<WbCargoObject>();
            if (cargoObject != null)
            {
                if (cargoObject.hasSpecialCollider)
                {
                    hasSpecialCollider = false;
                }

                // The start piece is the reference frame, so it has no relative pose of its own to
                // store.
                if (cargoGameobject.transform == startTransformL)
                {
                    continue;
                }

                //store the local transform regarding the start object
                Transform oldParent = cargoGameobject.transform.parent;

                // Assigning a parent in Unity keeps the world pose, so the local values read here
                // are the pose relative to the start piece. Restoring the old parent right after
                // leaves the hierarchy unchanged.
                cargoGameobject.transform.parent = startTransformL;
                cargoRotations.Add(cargoGameobject.transform.localRotation);
                cargoTransforms.Add(cargoGameobject.transform);
                cargoPositions.Add(cargoGameobject.transform.localPosition);

                cargoGameobject.transform.parent = oldParent;
            }
        }

        //set parent and store transforms
        startTransformL.rotation = Quaternion.identity;
        startTransformL.localPosition = Vector3.zero;

        int index = 0;
        foreach (Transform cargo in cargoTransforms)
        {
            Transform oldParent = cargo.parent;
            cargo.parent = startTransformL;

            // Setting the local pose while the start piece is the parent, then unparenting, fixes
            // the piece's world pose at the same offset from the moved start piece.
            cargo.localPosition = cargoPositions[index];
            cargo.localRotation = cargoRotations[index];


            cargo.parent = oldParent;

            index++;

        }


        startTransform = startTransformL;


        //get combined size
        Bounds combinedBounds = new Bounds();
        bool valueset = false;

        Transform parentTransform = null;
        foreach (GameObject cargoobject in cargoObjects)
        {
            // Meshes are skipped when the object's own name, its parent's name or its
            // grandparent's name contains "final" in any letter case. This keeps finished-state
            // geometry out of the bounds, but only to that depth.
            MeshFilter[] meshFilters = cargoobject.GetComponentsInChildren<MeshFilter>();
            foreach (MeshFilter mf in meshFilters)
            {

                //skip final parts
                if (mf.transform.name.IndexOf("final", 0, StringComparison.OrdinalIgnoreCase) != -1)
                {
                    continue;
                }

                if (mf.transform.parent != null)
                {
                    if (mf.transform.parent.name.IndexOf("final", 0, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        continue;
                    }

                    if (mf.transform.parent.parent != null)
                    {
                        if (mf.transform.parent.parent.name.IndexOf("final", 0, StringComparison.OrdinalIgnoreCase) != -1)
                        {
                            continue;
                        }
                    }
                }


                // sharedMesh bounds are in mesh space. The first counted mesh is centred at zero
                // and becomes the frame. Each later mesh is centred at its pivot expressed in that
                // frame, with its extents taken unrotated and unscaled. Example: two walls 2 long
                // in z, the second pivot 2 further along, give z from -1 to 3, so extents.z is 2.
                var meshBounds = mf.sharedMesh.bounds;

                if (!valueset)
                {
                    //adapt extents.z for all objects
                    parentTransform = mf.transform;
                    startBoundsExtentsZ = meshBounds.extents.z;
                    meshBounds.center = Vector3.zero;
                    combinedBounds = meshBounds;
                    valueset = true;

                }
                else
                {
                    // InverseTransformPoint also divides by the first mesh transform's scale, so
                    // the centres are in that object's scaled local space.
                    meshBounds.center = parentTransform.InverseTransformPoint(mf.transform.position);
                    combinedBounds.Encapsulate(meshBounds);
                }
            }
        }

        GameObject go = new GameObject("CombinedCargo");
        go.transform.position = new Vector3(0, 0, 0);

        //adapt local size of start object
        startTransformL.localPosition = new Vector3(0.0f, 0.0f, -combinedBounds.extents.z + startBoundsExtentsZ);

        startTransformL.parent = go.transform;

        //reset local position of all other transforms

        index = 0;
        // The pieces are placed again relative to the moved start piece and then become direct
        // children of the root. After this loop the start piece and all other pieces are siblings
        // under CombinedCargo.
        foreach (Transform cargo in cargoTransforms)
        {
            cargo.parent = startTransformL;

            cargo.localPosition = cargoPositions[index];
            cargo.localRotation = cargoRotations[index];


            cargo.parent = go.transform;

            index++;

        }


        // The root's components are created once, on the first piece that has a WbCargoObject. The
        // combined cargoObjectType is copied from that piece alone.
        bool cargoObjectCreated = false;
        WbCargoObject combinedCargoObject = null;

        //rigidbody of combined object
        Rigidbody combinedRigidbody = null;

        //local nodes
        GameObject snapGameObject = new GameObject("SnapPoint");


        // These two nodes collect every piece's construction and final state objects. They are
        // returned so that callers can link them to a WbConstructionKitElement.
        constructionNode = new GameObject("Construction");
        finalNode = new GameObject("Final");

        constructionNode.transform.parent = go.transform;
        finalNode.transform.parent = go.transform;

        //variables for detecting the values for a new property cargo script
        float massValueSum = 0.0f;
        float dragValueSum = 0.0f;
        float angularDragValueSum = 0.0f;
        Vector3 hooksTriggerValueSum = Vector3.zero;
        //hook trigger of the combined item
        GameObject hookTrigger = null;

        //collider of the hook trigger
        BoxCollider hookCollider = null;

        //Collider of the combined Item
        GameObject colliderObject = null;


        int cargoObjectsCount = 0;
        //flagging that combined object is incompatible with rank 2 and 3 hooks

        bool incompatibleWithRank2 = false;
        bool incompatibleWithRank3 = false;

        // Connection points of all pieces, expressed in the root's local space. A point within 0.2
        // of one already stored is dropped.
        List<Vector3> positions = new List<Vector3>();

        foreach (GameObject cargoObject in cargoObjects)
        {
            WbCargoObject cargoScript = cargoObject.GetComponent<WbCargoObject>();

            if (cargoScript.isCompatible(WbVehicleFunctionSubCategory.Hook_Rank2) == false)
            {
                incompatibleWithRank2 = true;
            }

            if (cargoScript.isCompatible(WbVehicleFunctionSubCategory.Hook_Rank3) == false)
            {
                incompatibleWithRank3 = true;
            }

            if (cargoScript != null)
            {
                if (!cargoObjectCreated)
                {
                    //store main transform to snap point so that we can use that
                    //its important that is only one final snap point positioned relative to the cargo
                    go.layer = LayerMask.NameToLayer("CargoTrigger");

                    //create a new cargo script where the combined properties are stored
                    combinedCargoObject = go.AddComponent<WbCargoObject>();
                    // A random GUID makes every combined object get a different CargoID, even when
                    // the same pieces are combined twice.
                    combinedCargoObject.CargoID = "CombinedCargo_" + Guid.NewGuid().ToString();

                    //create a new rigidbody
                    combinedRigidbody = go.AddComponent<Rigidbody>();

                    //create a Boxcollider
                    BoxCollider go_boxCollider = go.AddComponent<BoxCollider>();
                    // The box has the combined size, and its centre is raised by half the height
                    // so the bottom rests at the root's y 0. Example: a height of 2 gives a centre
                    // y of 1 and a box spanning y 0 to 2.
                    go_boxCollider.size = combinedBounds.size;
                    go_boxCollider.center = new Vector3(0, combinedBounds.extents.y, 0);
                    go_boxCollider.isTrigger = true;

                    combinedCargoObject.cargoTrigger = go_boxCollider;


                    //create a new collider Object
                    colliderObject = new GameObject("Collider");
                    colliderObject.transform.parent = go.transform;

                    //reset to local to keep a positive rotation of 0 degree in this case
                    colliderObject.transform.ResetLocal();

                    //link collider with script
                    combinedCargoObject.groupCollider = colliderObject;

                    // This uses the same size and centre as the trigger box, but it is not a
                    // trigger, so it acts as the group's solid collider.
                    if (hasSpecialCollider)
                    {
                        BoxCollider combinedGroupCollider = colliderObject.AddComponent<BoxCollider>();
                        combinedGroupCollider.size = combinedBounds.size;
                        combinedGroupCollider.center = new Vector3(0, combinedBounds.extents.y, 0);
                    }

                    //adjust snappoint to new gameobject
                    combinedCargoObject.snapPoint = snapGameObject.transform;


                    //create a new hook trigger that corresponds with the new transform
                    hookTrigger = new GameObject("HookTrigger");
                    hookCollider = hookTrigger.AddComponent<BoxCollider>();
                    hookCollider.size = new Vector3(0.5f, 0.5f, 0.5f);
                    hookCollider.isTrigger = true;
                    hookTrigger.layer = LayerMask.NameToLayer("HookTrigger");
                    combinedCargoObject.hookTrigger = hookCollider;

                    combinedCargoObject.cargoObjectType = cargoScript.cargoObjectType;
                    cargoObjectCreated = true;
                }

                //combine mass
                massValueSum += cargoObject.rigidbody.mass;

                //combine drag
                dragValueSum += cargoObject.rigidbody.drag;

                //combine angularDrag
                angularDragValueSum += cargoObject.rigidbody.angularDrag;

                //combine hook trigger
                hooksTriggerValueSum += cargoScript.hookTrigger.transform.position + cargoScript.hookTrigger.center;

                cargoObjectsCount++;


                //combine construction state and final state

                WbConstructionKitElement cargoConstructionKitElement = cargoScript.gameObject.GetComponent<WbConstructionKitElement>();

                if (cargoConstructionKitElement != null)
                {
                    cargoConstructionKitElement.setState(WbConstructionKitState.Construction);

                    if (cargoConstructionKitElement.finalState != null)
                    {
                        //change parent of finalState
                        cargoConstructionKitElement.finalState.transform.parent = finalNode.transform;
                        cargoConstructionKitElement.finalState.layer = LayerMask.NameToLayer("Default");

                        //activate final state as we need both the construction and the final for combining
                        //do it that way because of prefab generation ...
                        cargoConstructionKitElement.finalState.SetActive(true);
                    }

                    if (cargoConstructionKitElement.constructionState != null)
                    {
                        //change parent of constructionState
                        cargoConstructionKitElement.constructionState.transform.parent = constructionNode.transform;
                        cargoConstructionKitElement.constructionState.layer = LayerMask.NameToLayer("Default");
                    }
                }

                finalNode.SetActive(false);


                //connectionPoints
                //store connectionpoints
                if (cargoScript.connectionPoints != null)
                {

                    // Points are stored in the piece's local space. They are converted to world
                    // space and then into the root's space, so points from all pieces can be
                    // compared in one frame. Example: two adjacent walls each report a point at
                    // their shared edge, only 0.05 apart, so only the first is kept.
                    foreach (Vector3 connectionPoint in cargoScript.connectionPoints.connectionPoints)
                    {
                        Vector3 transformedConnectionPoint = cargoScript.transform.TransformPoint(connectionPoint);
                        Vector3 convertedTransformedConnectionPoint = go.transform.InverseTransformPoint(transformedConnectionPoint);

                        //check if there are two similar connection points. There must be only one in that row
                        bool add = true;
                        foreach (Vector3 position in positions)
                        {
                            if (Vector3.Distance(position, convertedTransformedConnectionPoint) < 0.2f)
                            {
                                add = false;
                                break;
                            }
                        }

                        if (add)
                        {
                            positions.Add(convertedTransformedConnectionPoint);
                        }
                    }

                }


                //destroy old components



                if (Application.isEditor)
                {
                    // Per-piece hook trigger, snap point, rigidbody, connection point object and
                    // construction kit script are removed. The root holds the only copies of
                    // these.
                    if (cargoScript.hookTrigger != null)
                    {
                        DestroyImmediate(cargoScript.hookTrigger.gameObject);
                    }

                    DestroyImmediate(cargoScript.snapPoint.gameObject);
                    DestroyImmediate(cargoScript.gameObject.rigidbody);

                    if (cargoScript.connectionPoints != null)
                    {
                        //destroy connection points
                        DestroyImmediate(cargoScript.connectionPoints.gameObject);
                    }

                    DestroyImmediate(cargoConstructionKitElement);


                    //store collider in cargoScript and delete from gameobject
                    if (cargoScript.gameObject.collider != null)
                    {
                        if (hasSpecialCollider)
                        {
                            DestroyImmediate(cargoScript.gameObject.collider);
                        }
                        else
                        {
                            //do nothing special as we want to keep the same collider settings that one object had
                        }
                    }


                    // A group collider that is a separate object is kept by moving it under the
                    // shared Collider object. A group collider that is the piece itself stays
                    // where it is.
                    if (cargoScript.groupCollider != null)
                    {
                        if (hasSpecialCollider)
                        {
                            DestroyImmediate(cargoScript.gameObject.collider);
                        }
                        else if (cargoScript.gameObject != cargoScript.groupCollider)
                        {
                            cargoScript.groupCollider.transform.parent = colliderObject.transform;
                        }
                    }



                    //delete cargo gameobjects and keep the right one
                    if (cargoConstructionKitElement != null && cargoConstructionKitElement.constructionState != null)
                    {
                        if (cargoScript.gameObject != cargoConstructionKitElement.constructionState)
                        {
                            DestroyImmediate(cargoScript.gameObject);
                        }
                    }
                    else if (cargoConstructionKitElement != null && cargoConstructionKitElement.finalState != null)
                    {
                        if (cargoScript.gameObject != cargoConstructionKitElement.finalState)
                        {
                            DestroyImmediate(cargoScript.gameObject);
                        }
                    }


                    // Removing the piece's WbCargoObject leaves the root's script as the only one
                    // in the combined object.
                    DestroyImmediate(cargoScript);
                }
                else //play mode
                {
                    if (cargoScript.hookTrigger != null)
                    {
                        Destroy(cargoScript.hookTrigger.gameObject);
                    }

                    Destroy(cargoScript.snapPoint.gameObject);
                    Destroy(cargoScript.gameObject.rigidbody);

                    Destroy(cargoConstructionKitElement);

                    if (cargoScript.connectionPoints != null)
                    {
                        //destroy connection points
                        Destroy(cargoScript.connectionPoints.gameObject);
                    }


                    //store collider in cargoScript and delete from gameobject
                    if (cargoScript.gameObject.collider != null)
                    {
                        if (hasSpecialCollider)
                        {
                            Destroy(cargoScript.gameObject.collider);
                        }
                        else
                        {
                            //do nothing special as we want to keep the same collider settings that one object had
                        }
                    }

                    if (cargoScript.groupCollider != null)
                    {
                        if (hasSpecialCollider)
                        {
                            Destroy(cargoScript.gameObject.collider);
                        }
                        else if (cargoScript.gameObject != cargoScript.groupCollider)
                        {
                            cargoScript.groupCollider.transform.parent = colliderObject.transform;
                        }
                    }



                    //delete cargo gameobjects and keep the right one
                    if (cargoConstructionKitElement != null && cargoConstructionKitElement.constructionState != null)
                    {
                        if (cargoScript.gameObject != cargoConstructionKitElement.constructionState)
                        {
                            Destroy(cargoScript.gameObject);
                        }
                    }
                    else if (cargoConstructionKitElement != null && cargoConstructionKitElement.finalState != null)
                    {
                        if (cargoScript.gameObject != cargoConstructionKitElement.finalState)
                        {
                            Destroy(cargoScript.gameObject);
                        }
                    }


                    Destroy(cargoScript);
                }
            }
        }



        //check if combined element is comp
        if (!incompatibleWithRank2)
        {
            combinedCargoObject.compatibleHooks.Add(WbVehicleFunctionSubCategory.Hook_Rank2);
        }

        if (!incompatibleWithRank3)
        {
            combinedCargoObject.compatibleHooks.Add(WbVehicleFunctionSubCategory.Hook_Rank3);
        }

        combinedCargoObject.compatibleHooks.Add(WbVehicleFunctionSubCategory.Hook_Rank4);




        //create connectionpoints script
        List<Vector3> finalConnectionPoints = new List<Vector3>();

        // More than four points are reduced to four. For walls, the points are sorted by z and the
        // two lowest and two highest are kept, which are the ends of the row. For roofs, the
        // points are sorted by y and the four highest are kept. For any other type the list stays
        // empty, so no connection points component is created.
        if (positions.Count > 4)
        {
            if (combinedCargoObject.cargoObjectType == WbCargoObjectType.Wall)
            {
                //take the lowermost ( z) ones
                positions.Sort(delegate (Vector3 first, Vector3 second) { return first.z.CompareTo(second.z); });

                finalConnectionPoints.Add(positions[0]);
                finalConnectionPoints.Add(positions[1]);

                finalConnectionPoints.Add(positions[positions.Count - 2]);
                finalConnectionPoints.Add(positions[positions.Count - 1]);
            }
            else if (combinedCargoObject.cargoObjectType == WbCargoObjectType.SteelRoof || combinedCargoObject.cargoObjectType == WbCargoObjectType.WoodRoof)
            {
                //take the uppermost ones
                positions.Sort(delegate (Vector3 first, Vector3 second) { return first.y.CompareTo(second.y); });

                finalConnectionPoints.Add(positions[positions.Count - 4]);
                finalConnectionPoints.Add(positions[positions.Count - 3]);
                finalConnectionPoints.Add(positions[positions.Count - 2]);
                finalConnectionPoints.Add(positions[positions.Count - 1]);
            }
        }
        else
        {
            // With four points or fewer, every deduplicated point is kept and the same list
            // instance is used.
            finalConnectionPoints = positions;
        }


        if (finalConnectionPoints.Count > 0)
        {
            WbCargoConnectionPoints cargoConnectionPoints = null;

            //Add connection points gameobject
            if (Application.isPlaying)
            {
                //if we create go over prefab then it doesn't work as the order of function calls gets messed up ...
                GameObject connectionPointsObject = new GameObject("ConnectionPoints");
                connectionPointsObject.transform.parent = go.transform;
                connectionPointsObject.transform.ResetLocal();
                cargoConnectionPoints = connectionPointsObject.AddComponent<WbCargoConnectionPoints>();
            }
            else
            {
                cargoConnectionPoints = combinedCargoObject.gameObject.AddComponent<WbCargoConnectionPoints>();
            }

            //collection of local positions
            cargoConnectionPoints.connectionPoints = finalConnectionPoints;
            combinedCargoObject.connectionPoints = cargoConnectionPoints;

            if (Application.isPlaying)
            {
                cargoConnectionPoints.ropeMaterial = Resources.Load("Chains", typeof(Material)) as Material;
                cargoConnectionPoints.ropeWidth = 0.06f;
                combinedCargoObject.connectionPoints.initConnectionPoints();
            }
        }




        //adapt physics values
        combinedRigidbody.mass = (massValueSum) / cargoObjectsCount;
        combinedRigidbody.drag = (dragValueSum) / cargoObjectsCount;
        combinedRigidbody.angularDrag = (angularDragValueSum) / cargoObjectsCount;


        combinedRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        //adapt hookTrigger to new Position
        hookCollider.transform.parent = go.transform;
        hookCollider.transform.ResetLocal();

        hookCollider.transform.localPosition = new Vector3(0, combinedBounds.size.y + hookCollider.size.y * 0.5f + 0.2f, 0.0f); //0.2f to detect hooks above the cargo also 


        //Apply SnapPoint
        snapGameObject.transform.position = hookTrigger.transform.position; //it needs to be above the hook
        snapGameObject.transform.parent = go.transform;


        // isStatic is applied last, after every child object of the root has been created and
        // attached.
        go.SetStaticRecursively(isStatic);

        return combinedCargoObject;

    }


    /// <summary>
    /// Spawns the combined object at the world origin with identity rotation.
    /// </summary>
    public static WbCargoObject instantiateGeneratedCargoObject(WbCombinedCargoObject generatedCargoObject, bool isStatic = false)
    {
        return instantiateGeneratedCargoObject(generatedCargoObject, Vector3.zero, Quaternion.identity, isStatic, false);
    }

    /// <summary>
    /// Uses the spawn transform's world position and rotation.
    /// </summary>
    public static WbCargoObject instantiateGeneratedCargoObject(WbCombinedCargoObject generatedCargoObject, Transform spawnPosition, bool isStatic = false, bool skipMultiplayer = false)
    {
        return instantiateGeneratedCargoObject(generatedCargoObject, spawnPosition.position, spawnPosition.rotation, isStatic, skipMultiplayer);
    }

    /// <summary>
    /// Rebuilds a recorded group at the given pose. prefabNames, materials, positions and rotations
    /// are parallel lists, with the start piece at index 0 holding a zero offset. A single prefab
    /// is spawned directly without combining. Otherwise every piece is spawned, laid out around the
    /// first one and merged by combineCargoObjects.
    /// </summary>
    public static WbCargoObject instantiateGeneratedCargoObject(WbCombinedCargoObject generatedCargoObject, Vector3 position, Quaternion rotation, bool isStatic = false, bool skipMultiplayer = false)
    {
        //load prefab
        List<GameObject> prefabs = new List<GameObject>();

        GameObject startPrefab = null;


        //few special performance improvements when we have a single cargo object
        if (generatedCargoObject.prefabNames.Count == 1)
        {
            // With one prefab there is nothing to merge: it is spawned straight at the target pose
            // and only its identifiers, material, static flag and symmetry are set. If it fails to
            // load, execution continues with the general path below.
            GameObject instantiableGameObject = Resources.Load(generatedCargoObject.prefabNames[0]) as GameObject;

            if (instantiableGameObject != null)
            {
                GameObject spawnedGameObject = Instantiate(instantiableGameObject, position, rotation) as GameObject;

                WbCargoObject cargoObject = spawnedGameObject.GetComponent<WbCargoObject>();

                cargoObject.CargoGUID = generatedCargoObject.uID;
                cargoObject.isCombined = true;

                WbConstructionKitElement cargoConstructionKitElement = spawnedGameObject.GetComponent<WbConstructionKitElement>();
                if (cargoConstructionKitElement != null && generatedCargoObject.materials[0].Length > 0)
                {
                    cargoConstructionKitElement.setConstructionMaterial((Material)Resources.Load(generatedCargoObject.materials[0], typeof(Material)));
                }

                spawnedGameObject.SetStaticRecursively(isStatic);

                cargoObject.isSymmetrical = generatedCargoObject.issymmetric;

                return cargoObject;
            }
        }
        int materialIndex = 0;
        // materialIndex counts every entry, including prefabs that fail to load. It therefore
        // stays aligned with the materials, positions and rotations lists.
        foreach (string path in generatedCargoObject.prefabNames)
        {
            GameObject loadedPrefab = Resources.Load(path) as GameObject;

            if (loadedPrefab == null)
            {
                Debug.Log("Object To Load is null");
                materialIndex++;
                continue;
            }
            WbCargoObject prefabCargoObject = loadedPrefab.GetComponent<WbCargoObject>();

            if (prefabCargoObject != null)
            {
                // Pieces are spawned at y -20 at a random whole x and z from -100 to 99. Their
                // final place comes from the layout below and from combining.
                WbCargoObject instantiatedCargoObject = ((GameObject)Instantiate(loadedPrefab, new Vector3(UnityEngine.Random.Range(-100, 100), -20.0f, UnityEngine.Random.Range(-100, 100)), Quaternion.identity)).GetComponent<WbCargoObject>();
                GameObject cargoObject = instantiatedCargoObject.gameObject;


                prefabs.Add(cargoObject);

                WbConstructionKitElement cargoConstructionKitElement = cargoObject.GetComponent<WbConstructionKitElement>();
                if (cargoConstructionKitElement != null && generatedCargoObject.materials[materialIndex].Length > 0)
                {
                    cargoConstructionKitElement.setConstructionMaterial((Material)Resources.Load(generatedCargoObject.materials[materialIndex], typeof(Material)));
                }


                if (startPrefab == null)
                {
                    //don't change the object if it is the first object
                    startPrefab = cargoObject;
                }
                else
                {
                    //stored original parent object and deparent from it so that the local translation/rotation aren't applied again to the new local translation/rotation
                    Transform oldParent = cargoObject.transform.parent;
                    cargoObject.transform.parent = startPrefab.transform;
                    cargoObject.transform.localPosition = generatedCargoObject.positions[materialIndex];
                    cargoObject.transform.localRotation = generatedCargoObject.rotations[materialIndex];
                    cargoObject.transform.parent = oldParent;
                }
            }

            materialIndex++;
        }



        //Combine all Cargo Objects
        GameObject constructionState;
        GameObject finalState;
        Transform startTransform;

        // combineCargoObjects builds the group at the world origin. The requested pose is applied
        // to the returned root just below.
        WbCargoObject finalCargoObject = combineCargoObjects(prefabs.ToArray(), out constructionState, out finalState, out startTransform, isStatic);


        ////////// apply general generative properties
        finalCargoObject.cargoId = generatedCargoObject.cargoUID;
        finalCargoObject.transform.position = position;
        finalCargoObject.transform.rotation = rotation;
        finalCargoObject.isCombined = true;


        //store start Object for detaching
        generatedCargoObject.startObjectTransform = startTransform;
        // Connection points stored in the record replace the computed ones, but only when the
        // record has some and the combined object has a connection points component.
        if (generatedCargoObject.connectionPoints.Count > 0 && finalCargoObject.connectionPoints != null)
        {
            finalCargoObject.connectionPoints.connectionPoints = generatedCargoObject.connectionPoints;
        }

        finalCargoObject.cargoObjectType = generatedCargoObject.cargoObjectType;
        finalCargoObject.transportType = generatedCargoObject.transportType;
        finalCargoObject.buyLocation = generatedCargoObject.buyLocationType;

        // In edit mode the root gets a construction kit element pointing at the shared
        // construction and final nodes. Both nodes are hidden from the hierarchy and locked
        // against editing.
        if (!Application.isPlaying)
        {
            //special mission editor property
            //create constructiionKitElement Trigger
            WbConstructionKitElement constructionKitElement = finalCargoObject.gameObject.AddComponent<WbConstructionKitElement>();
            constructionKitElement.constructionState = constructionState;
            constructionKitElement.finalState = finalState;

            if (constructionKitElement.constructionState != null)
            {
                constructionKitElement.constructionState.hideFlags |= HideFlags.HideInHierarchy | HideFlags.NotEditable;
            }

            if (constructionKitElement.finalState != null)
            {
                constructionKitElement.finalState.hideFlags |= HideFlags.HideInHierarchy | HideFlags.NotEditable;
            }
        }
        // Several generated parts are locked in edit mode. The group collider, hook trigger and
        // snap point objects have their hideFlags replaced rather than extended, and the last two
        // are also hidden from the hierarchy.
        if (!Application.isPlaying)
        {
            finalCargoObject.hideFlags |= HideFlags.NotEditable;

            finalCargoObject.gameObject.rigidbody.hideFlags |= HideFlags.NotEditable;

            GameObject groupCollider = finalCargoObject.groupCollider;

            if (groupCollider != null)
            {
                groupCollider.hideFlags = HideFlags.NotEditable;
            }

            if (finalCargoObject.cargoTrigger != null)
            {
                finalCargoObject.cargoTrigger.hideFlags |= HideFlags.NotEditable;
            }

            if (finalCargoObject.hookTrigger != null)
            {
                finalCargoObject.hookTrigger.gameObject.hideFlags = HideFlags.NotEditable | HideFlags.HideInHierarchy;
            }

            if (finalCargoObject.snapPoint != null)
            {
                finalCargoObject.snapPoint.gameObject.hideFlags = HideFlags.NotEditable | HideFlags.HideInHierarchy;
            }
        }

        //apply symmetrical property
        finalCargoObject.isSymmetrical = generatedCargoObject.issymmetric;

        return finalCargoObject;
    }

    /// <summary>
    /// Reads the cargo objects found under the given objects into a record that
    /// instantiateGeneratedCargoObject can rebuild. Returns null when the cargo types differ, when
    /// several objects of a non-combinable type are selected, when no cargo object is found, or
    /// when the group is too big for its frame or trailer. Scene transforms are moved during the
    /// process but their parents and world poses are restored.
    /// </summary>
    public static WbCombinedCargoObject getGeneratedCargoObject(GameObject[] objects, Transform newParent = null)
    {
        //store all CargoObjects
        List<WbCargoObject> cargoObjects = new List<WbCargoObject>();
        List<GameObject> cargoUIDGameObjects = new List<GameObject>();



        WbCargoObjectType globalCargoObjectType = WbCargoObjectType.Undefined;
        WbLocationType globalLocationType = WbLocationType.Undefined;
        WbCargoTransportType globalCargoTransportType = WbCargoTransportType.Undefined;
        string cargoGUID = string.Empty;

        //Apply Position of all Transforms
        //Store all Prefabnames

        //store whether or not we are compatible with a hook rank 2
        bool incompatibleWithRank2 = false;
        bool incompatibleWithRank3 = false;

        int cargoObjectCount = 0;
        foreach (GameObject go in objects)
        {
            // Counted over all children, so one selected object that holds several cargo objects
            // also counts as a multi-object selection.
            cargoObjectCount += go.GetComponentsInChildren<WbCargoObject>().Length;
        }


        foreach (GameObject go in objects)
        {
            foreach (WbCargoObject cargoObject in go.GetComponentsInChildren<WbCargoObject>())
            {
                //check if all have same CargoObjectType and are combinable
                if (globalCargoObjectType == WbCargoObjectType.Undefined)
                {
                    globalCargoObjectType = cargoObject.cargoObjectType;
                }

                //check LocationType
                if (globalLocationType == WbLocationType.Undefined)
                {
                    globalLocationType = cargoObject.buyLocation;
                }

                //check TransportType
                if (globalCargoTransportType == WbCargoTransportType.Undefined)
                {
                    globalCargoTransportType = cargoObject.transportType;
                }

                if (cargoGUID == string.Empty)
                {
                    cargoGUID = cargoObject.CargoID;
                }

                if (cargoObject.cargoObjectType != globalCargoObjectType)
                {
                    Debug.Log("The type of the selected objects is not the same. Please make sure you select only valid elements! Combining is skipped.");
                    return null;
                }

                if (cargoObjectCount > 1)
                {
                    if (!isCombinable(globalCargoObjectType))
                    {
                        Debug.Log("One or more of the selected objects are not combinable! Combining is skipped.");
                        return null;
                    }
                }


                cargoObjects.AddIfNotContained(cargoObject);
                cargoUIDGameObjects.AddIfNotContained(cargoObject.gameObject);

                //check hook rank 2
                if (cargoObject.isCompatible(WbVehicleFunctionSubCategory.Hook_Rank2) == false)
                {
                    incompatibleWithRank2 = true;
                }

                //check hook rank3
                if (cargoObject.isCompatible(WbVehicleFunctionSubCategory.Hook_Rank3) == false)
                {
                    incompatibleWithRank3 = true;
                }
            }

        }

        if (cargoObjects.Count == 0)
        {
            Debug.Log("No Cargo Objects found. Combining is skipped.");
            return null;
        }

        //combine values

        WbCombinedCargoObject generatedCargoObject = new WbCombinedCargoObject();

        generatedCargoObject.cargoObjectType = globalCargoObjectType;
        generatedCargoObject.buyLocationType = globalLocationType;
        generatedCargoObject.transportType = globalCargoTransportType;

        generatedCargoObject.firstPrefabName = cargoGUID;

        //apply finale position and rotation

        List<Vector3> cargoPositions = new List<Vector3>();
        List<Quaternion> cargoRotations = new List<Quaternion>();

        // This temporary reference is simply the first cargo object found. The start object saved
        // in the record is chosen separately below by lowest z.
        Transform startObject = cargoObjects[0].transform;

        List<Vector3> cargoLocalPositions = new List<Vector3>();
        List<Quaternion> cargoLocalRotations = new List<Quaternion>();
        foreach (GameObject cargoObject in cargoUIDGameObjects)
        {
            // World poses are saved before the reference is rotated, so that they can be restored
            // exactly later in the method.
            cargoPositions.Add(cargoObject.transform.position);
            cargoRotations.Add(cargoObject.transform.rotation);


            //store the local transform regarding the start object

            if (cargoObject.transform != startObject)
            {
                Transform oldParent = cargoObject.transform.parent;

                cargoObject.transform.parent = startObject;
                cargoLocalRotations.Add(cargoObject.transform.localRotation);
                cargoLocalPositions.Add(cargoObject.transform.localPosition);


                cargoObject.transform.parent = oldParent;
            }
        }

        //set parent and store transforms
        startObject.rotation = Quaternion.identity;

        int index = 0;
        foreach (GameObject cargoObject in cargoUIDGameObjects)
        {
            if (cargoObject.transform != startObject)
            {
                Transform oldParent = cargoObject.transform.parent;
                cargoObject.transform.parent = startObject;

                cargoObject.transform.localRotation = cargoLocalRotations[index];
                cargoObject.transform.localPosition = cargoLocalPositions[index];

                cargoObject.transform.parent = oldParent;

                index++;
            }

        }

        WbCargoObject startCargoObject = null;
        Transform startObjectTranform = null;

        float minZValue = float.MaxValue;


        // The start object is the cargo object with the lowest world z, and a tie is won by the
        // one seen first. This matches the choice made in combineCargoObjects.
        foreach (WbCargoObject cargoObject in cargoObjects)
        {
            if (cargoObject.transform.position.z < minZValue)
            {
                minZValue = cargoObject.transform.position.z;
                startObjectTranform = cargoObject.transform;
                startCargoObject = cargoObject;
            }
        }

        //set parent and store transforms
        int cargoIndex = 0;

        foreach (WbCargoObject cargoObject in cargoObjects)
        {
            // The snapshot from above undoes the rotation reset, so every object is back at its
            // original world pose before its offset is measured.
            cargoObject.transform.position = cargoPositions[cargoIndex];
            cargoObject.transform.rotation = cargoRotations[cargoIndex];



            WbConstructionKitElement cargoConstructionKitElement = cargoObject.gameObject.GetComponent<WbConstructionKitElement>();



            string materialPath = string.Empty;

            // The material comes from the object's own renderer first, then from the construction
            // state's MeshRenderer. An error is logged only when there is no renderer and no
            // construction kit. In other cases with no material found, an empty path is stored.
            if (cargoObject.gameObject.renderer != null)
            {
                materialPath = WbMissionPrefabHelper.getMaterialPath(cargoObject.gameObject.renderer);
            }
            else if (cargoConstructionKitElement != null)
            {
                if (cargoConstructionKitElement.constructionState != null)
                {
                    var constructionStateRenderer = cargoConstructionKitElement.constructionState.GetComponent<MeshRenderer>();
                    if (constructionStateRenderer != null)
                    {
                        materialPath = WbMissionPrefabHelper.getMaterialPath(constructionStateRenderer);
                    }
                }
            }
            else
            {
                Debug.LogError("Object has no ConstructionKit Element Script. No Material can be saved.");
            }


            // The start object's material goes first so that materials stays parallel to
            // prefabNames. Example: objects A, B, C with B as the start give materials [A], then
            // [B, A], then [B, A, C], matching prefab order B, A, C.
            if (cargoObject == startCargoObject)
            {
                generatedCargoObject.materials.Insert(0, materialPath);
            }
            else
            {
                generatedCargoObject.materials.Add(materialPath);
            }

            cargoIndex++;
        }

        //check if combined element is comp
        if (incompatibleWithRank2 == false)
        {
            generatedCargoObject.compatibleHooks.Add(WbVehicleFunctionSubCategory.Hook_Rank2);
        }

        if (incompatibleWithRank3 == false)
        {
            generatedCargoObject.compatibleHooks.Add(WbVehicleFunctionSubCategory.Hook_Rank3);
        }

        generatedCargoObject.compatibleHooks.Add(WbVehicleFunctionSubCategory.Hook_Rank4);


        // The start object's entry is the reference, so it gets a zero offset and identity
        // rotation. The other objects follow in iteration order.
        generatedCargoObject.positions.Add(Vector3.zero);
        generatedCargoObject.rotations.Add(Quaternion.identity);


        generatedCargoObject.startObjectTransform = startObjectTranform;

        generatedCargoObject.prefabNames.Add(WbMissionPrefabHelper.getPrefabPath(startObjectTranform.gameObject));

        bool isInFinalStage = WbMissionPrefabHelper.isInFinalStage(startObjectTranform.gameObject);

        generatedCargoObject.uIDs.Add(WbMissionPrefabHelper.gameObjectToGUID(startObjectTranform.gameObject, true));

        generatedCargoObject.includedInFinalStage.Add(isInFinalStage);

        //Store Start Object

        //parent to new object while constructing the new Objects

        Transform startOldParent = startObjectTranform.parent;
        // Under a new parent, the recorded rotation is the start object's rotation local to that
        // parent. Without one, the record's rotation field is left unset here.
        if (newParent != null)
        {
            startObjectTranform.parent = newParent;
            generatedCargoObject.rotation = startObjectTranform.localRotation;
        }

        //iterate over all transform and add them as a prefab childs
        int cargoTranslationCount = 0;
        foreach (WbCargoObject cargoObject in cargoObjects)
        {
            if (cargoObject == startCargoObject)
            {
                continue;
            }

            isInFinalStage = WbMissionPrefabHelper.isInFinalStage(cargoObject.gameObject);

            generatedCargoObject.uIDs.Add(WbMissionPrefabHelper.gameObjectToGUID(cargoObject.gameObject, true));

            generatedCargoObject.includedInFinalStage.Add(isInFinalStage);

            Transform oldParent = cargoObject.transform.parent;
            // Each other object's pose is recorded relative to the start object.
            // instantiateGeneratedCargoObject and detachGeneratedCargoObject rebuild the group
            // from these values.
            cargoObject.transform.parent = startObjectTranform;
            generatedCargoObject.positions.Add(cargoObject.transform.localPosition);
            generatedCargoObject.rotations.Add(cargoObject.transform.localRotation);
            cargoObject.transform.parent = oldParent;

            generatedCargoObject.prefabNames.Add(WbMissionPrefabHelper.getPrefabPath(cargoObject.gameObject));
            cargoTranslationCount++;

        }

        //please note that uid must be the first uid as this is the one that a generated cargo object keeps
        //recalculate UID if we have only one cargo Object. This is needed otherwise our GUIDs would be twice in the game
        //but only if the bounds can't be found
        if (cargoTranslationCount == 0 && startCargoObject != null)
        {
            generatedCargoObject.cargoUID = startCargoObject.cargoId;
        }

        if (generatedCargoObject.cargoUID == string.Empty)
        {
            generatedCargoObject.cargoUID = "gen" + Guid.NewGuid().ToString();
        }

        //Calculate Combined Size

        Bounds combinedSize = getBounds(cargoUIDGameObjects.ToArray());


        // This uses the same bottom-resting centre as the trigger box in combineCargoObjects: half
        // the height up, and zero on x and z.
        generatedCargoObject.boundsCenter = new Vector3(0, combinedSize.extents.y, 0);
        generatedCargoObject.boundsSize = combinedSize.size;


        if (combinedSize.size.x == 0 && combinedSize.size.y == 0 && combinedSize.size.z == 0)
        {
            Debug.LogError("Something went wrong. Please report this!");
        }



        WbCargoTransportType transportType = generatedCargoObject.transportType;
        // Frame-transported cargo must fit the frame type for its cargo type. Trailer cargo must
        // fit the trailer. On failure the start object's parent is restored before returning null.
        if (transportType == WbCargoTransportType.TrailerFrame)
        {
            WbCargoFrameType cargoFrameType = WbCargoManager.getFrameType(generatedCargoObject.cargoObjectType);


            if (WbCargoManager.fitsInFrame(combinedSize.size, cargoFrameType) == false)
            {
                Debug.Log("Combined Objects don't fit on the transport frame. Combining is skipped.");
                startObjectTranform.parent = startOldParent;
                return null;
            }
        }
        else
        {
            if (transportType == WbCargoTransportType.Trailer)
            {
                if (WbCargoManager.fitsInTrailer(combinedSize.size) == false)
                {
                    Debug.Log("Combined Objects don't fit on the trailer. Combining is skipped.");
                    startObjectTranform.parent = startOldParent;
                    return null;
                }
            }
        }



        //Calculate Position of CargoObject and store the start z extent bounds
        Bounds boundsOfStartCargoObject = WbCargoCombine.getBounds(new GameObject[] { generatedCargoObject.startObjectTransform.gameObject });
        // This offset is the inverse of the start piece's shift in combineCargoObjects. Example: a
        // combined z size of 6 and a start extent of 1 give 2 units along the start object's z,
        // which is the centre of the row where the combined root will sit.
        Vector3 additionalPositionOffset = new Vector3(0, 0, generatedCargoObject.boundsSize.z * 0.5f - boundsOfStartCargoObject.extents.z);
        generatedCargoObject.startBoundsZExtent = boundsOfStartCargoObject.extents.z;

        //The Processing needs to happen only a single time - however we need
        //- the start transform to calculate the right position. This is the object with the lowest Z-Axis value regarding its parent
        //- the bounds of the start Object as we need its z extent

        Vector3 targetPosition = startObjectTranform.TransformPoint(additionalPositionOffset);


        // The position is stored local to the new parent when one is given, and as a world
        // position otherwise.
        generatedCargoObject.position = newParent != null ? newParent.InverseTransformPoint(targetPosition) : targetPosition;


        if (newParent != null)
        {
            startObjectTranform.parent = startOldParent;
        }


        return generatedCargoObject;
    }

    /// <summary>
    /// Returns the union of the first MeshFilter found under each object's construction state.
    /// Centres are expressed in the first mesh's space and extents are not rotated or scaled.
    /// Objects without a construction kit element are ignored. If nothing is found, a zero-size
    /// Bounds is returned, which getGeneratedCargoObject reports as an error.
    /// </summary>
    public static Bounds getBounds(GameObject[] cargoObjects)
    {
        Bounds combinedSize = new Bounds();
        bool valueInitialised = false;

        Transform startChild = null;

        bool found = false;

        foreach (GameObject cargoChild in cargoObjects)
        {
            WbConstructionKitElement cargoConstructionKitElement = cargoChild.GetComponent<WbConstructionKitElement>();

            if (cargoConstructionKitElement != null)
            {
                if (cargoConstructionKitElement.constructionState != null)
                {
                    // found is set by any construction state, even one without a mesh. The
                    // final-state pass below runs only when no object has a construction state at
                    // all.
                    found = true;

                    MeshFilter meshFilter = cargoConstructionKitElement.constructionState.GetComponentInChildren<MeshFilter>();
                    if (meshFilter != null)
                    {
                        Bounds bounds = meshFilter.sharedMesh.bounds;

                        if (!valueInitialised)
                        {
                            startChild = meshFilter.transform;
                            bounds.center = Vector3.zero;
                            combinedSize = bounds;

                            valueInitialised = true;
                        }
                        else
                        {
                            bounds.center = startChild.InverseTransformPoint(meshFilter.transform.position);
                            combinedSize.Encapsulate(bounds);
                        }
                    }
                }
            }
        }


        if (!found)
        {
            valueInitialised = false;

            foreach (GameObject cargoChild in cargoObjects)
            {
                WbConstructionKitElement cargoConstructionKitElement = cargoChild.GetComponent<WbConstructionKitElement>();

                if (cargoConstructionKitElement != null)
                {
                    if (cargoConstructionKitElement.finalState != null)
                    {
                        MeshFilter meshFilter = cargoConstructionKitElement.finalState.GetComponentInChildren<MeshFilter>();
                        if (meshFilter != null)
                        {
                            Bounds bounds = meshFilter.sharedMesh.bounds;

                            if (!valueInitialised)
                            {
                                startChild = meshFilter.transform;
                                bounds.center = Vector3.zero;
                                combinedSize = bounds;


                                valueInitialised = true;
                            }
                            else
                            {
                                bounds.center = startChild.InverseTransformPoint(meshFilter.transform.position);
                                combinedSize.Encapsulate(bounds);

                            }
                        }
                    }
                }
            }
        }
        return combinedSize;
    }

    /**
     * The idea is to split up a generatedCargoObject over multiple prefabs and to store their rotation and position in a list
     * then the combine script iterates over it and combines all of them
     */
    public static List<GameObject> detachGeneratedCargoObject(WbCombinedCargoObject generatedCargoObject, GameObject instance, Transform newParent = null)
    {
        Transform startObject = null;

        //store a new GameObject for each parameter

        //parse output.uids and spawn new objects
        //reverse combine objects and set new position, rotation and size
        List<GameObject> cargoObjects = new List<GameObject>();

        int materialIndex = 0;

        foreach (string path in generatedCargoObject.prefabNames)
        {
            GameObject prefab = WbMissionPrefabHelper.instantiatePrefab(path);
            if (prefab == null)
            {
                Debug.Log("Object To Load is null");
                materialIndex++;
                continue;
            }
            cargoObjects.Add(prefab);

            //Refers to a single resource and uses the construction material however its the one we need so that we can apply reverse colors again
            WbConstructionKitElement cargoConstructionKitElement = prefab.GetComponent<WbConstructionKitElement>();
            if (cargoConstructionKitElement != null && generatedCargoObject.materials[materialIndex].Length > 0)
            {

                cargoConstructionKitElement.setConstructionMaterial((Material)Resources.Load(generatedCargoObject.materials[materialIndex], typeof(Material)));
            }

            //stored original parent object and deparent from it so that the local translation/rotation aren't applied again to the new local translation/rotation
            Transform oldParent = prefab.transform.parent;
            if (startObject == null)
            {
                startObject = prefab.transform;
                startObject.parent = instance.transform;

                // Example: a z size of 6 and a start extent of 1 place the start piece at z -2
                // under the instance. This undoes the +2 offset used when the record's position
                // was computed.
                startObject.localPosition = new Vector3(0, 0, -(generatedCargoObject.boundsSize.z * 0.5f) + generatedCargoObject.startBoundsZExtent);
                // The start piece's world rotation is set from the record, then it returns to its
                // old parent with that world pose kept.
                startObject.rotation = generatedCargoObject.rotation;
                startObject.parent = oldParent;
            }
            else
            {
                // Later pieces are placed by their recorded offset from the start piece, then
                // returned to their old parent with the matching world pose.
                prefab.transform.parent = startObject;
                prefab.transform.localPosition = generatedCargoObject.positions[materialIndex];
                prefab.transform.localRotation = generatedCargoObject.rotations[materialIndex];
                prefab.transform.parent = oldParent;
            }

            materialIndex++;
        }

        // With a new parent, every spawned piece is moved under it with its world pose kept.
        if (newParent != null)
        {
            foreach (GameObject go in cargoObjects)
            {
                go.transform.parent = newParent;
            }
        }
        return cargoObjects;
    }
}
