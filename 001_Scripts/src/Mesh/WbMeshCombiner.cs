//-----------------------------------------------------------------
// Objects To Meshes
//-----------------------------------------------------------------
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;

public static class WbMeshCombiner
{
    //-----------------------------------------------------------------
    #region Debug Error with GameObject Path
    /// <summary>
    /// Creates an extra Debug Error that first gives you the Path of the Object in the Hirachy.
    /// </summary>
    private static void DebugError(GameObject go, string error)
    {
        List<string> debugStrings = new List<string>();

        // Climbs to the scene root, which has no parent; the loop stops before adding the root, so
        // its name is appended after the loop.
        while (go.transform.parent != null)
        {
            debugStrings.Add(go.name);
            go = go.transform.parent.gameObject;
        }
        debugStrings.Add(go.name);

        // Names were gathered leaf first, so reversing puts them root first; e.g. Root > Site >
        // Wall logs "Root.Site.Wall. : msg", with a dot after every name including the last.
        debugStrings.Reverse();
        string debugString = string.Empty;

        foreach (string s in debugStrings)
        {
            debugString += s + ".";
        }
        Debug.LogError(debugString + " : " + error);
    }
    #endregion
    //-----------------------------------------------------------------
    #region GetCombinedMeshes
    /// <summary>
    /// Creates a Combined Meshes from a given List of Objects.
    /// </summary>
    public static List<WbSceneObjectMesh> GetCombinedMeshes(GameObject mainGo, List<WbSceneObjectMesh> fMeshes, MeshFilter[] mFilters = null)
    {
        // While this stays true the destroy blocks after each group are skipped, so the meshes
        // created below stay alive for the returned entries that hold them.
        bool useOld = true;

        MeshFilter[] mfs = new MeshFilter[0];

        // A caller can pass its own filters; otherwise the filters on active objects under mainGo,
        // mainGo included, are collected.
        if (mFilters == null)
        {
            mfs = mainGo.GetComponentsInChildren<MeshFilter>(false);
        }
        else
        {
            mfs = mFilters;
        }

        #region NoShadow/NoRecieve
        // Each shadow combination keeps three parallel lists: entry i of the material list, the
        // path list and the instance list all describe one material, so every new material must
        // add exactly one entry to each.
        List<Material> materialList = new List<Material>();
        List<string> materialPaths = new List<string>();
        // One inner list per material, holding every submesh instance that will be merged under
        // that material.
        List<List<CombineInstance>> combineInstances = new List<List<CombineInstance>>();
        #endregion
        
        #region NoShadow/Recieve
        List<Material> materialList2 = new List<Material>();
        List<string> materialPaths2 = new List<string>();
        List<List<CombineInstance>> combineInstances2 = new List<List<CombineInstance>>();
        #endregion

        #region Shadow/NoRecieve
        List<Material> materialList3 = new List<Material>();
        List<string> materialPaths3 = new List<string>();
        List<List<CombineInstance>> combineInstances3 = new List<List<CombineInstance>>();
        #endregion

        #region Shadow/Recieve
        List<Material> materialList4 = new List<Material>();
        List<string> materialPaths4 = new List<string>();
        List<List<CombineInstance>> combineInstances4 = new List<List<CombineInstance>>();
        #endregion

        // Amount of Game Objects that are located under given GameObject ...
        int c = 0;
        // Index of material in material list  of each type (noshadow&norecieve, noshadow&recieve, shadow&norecieve, shadow&recieve) ...
        int index = 0;

        //*******************************************************************
        // Iterate through MeshFilters ...
        foreach (MeshFilter aMeshFilter in mfs)
        {
            GameObject meshObject = aMeshFilter.gameObject;

            //if mainGo continue
            if (meshObject == mainGo)
            {
                // The root's own mesh and objects tagged VegetationTree are left out of every
                // combined mesh.
                c++;
                continue;
            }
            if (meshObject.tag == "VegetationTree")
            {
                c++;
                continue;
            }
            GameObject meshPrefab = PrefabUtility.FindPrefabRoot(meshObject);
            // Only the object's own active flag is checked, so with caller-supplied filters an
            // object under an inactive parent still gets merged.
            if (meshObject.activeSelf == false)
            {
                continue;
            }

            //get the mesh renderer of it
            MeshRenderer meshRenderer = aMeshFilter.GetComponent<MeshRenderer>();
            if (!meshRenderer)
            {
                // Without a renderer there are no materials or shadow flags to sort by, so the
                // filter is skipped with a warning.
                Debug.LogWarning("No MeshRenderer found!");
                continue;
            }
            //****************************************************************
            // Create CombineInstance of each submesh with its material ...
            int subMeshCount = aMeshFilter.sharedMesh != null ? aMeshFilter.sharedMesh.subMeshCount : 1;
            // Bounded by both counts: a mesh with 3 submeshes and 2 materials yields instances for
            // submeshes 0 and 1 only, and materials beyond the submesh count are ignored as well.
            for (int subMesh = 0; subMesh < subMeshCount && subMesh < meshRenderer.sharedMaterials.Length; subMesh++)
            {
            Material subMeshMaterial = meshRenderer.sharedMaterials[subMesh];
            CombineInstance combineInstance = new CombineInstance();
            // The renderer's local-to-world matrix is applied during the merge, so combined
            // vertices end up in world space rather than relative to mainGo.
            combineInstance.transform = meshRenderer.transform.localToWorldMatrix;
            combineInstance.mesh = aMeshFilter.sharedMesh;
            // Takes only this submesh's triangles, so each material's share of a mesh goes into
            // that material's own list.
            combineInstance.subMeshIndex = subMesh;

            //******************************************************************
            // Sort materials ...
            if (meshRenderer.castShadows == true && meshRenderer.receiveShadows == true)
            {
                //  Create materials ...
                if (materialList4.Contains(subMeshMaterial) == false)
                {
                    // The path is worked out only the first time a material appears in this group;
                    // later submeshes with the same material reuse its index.
                    string materialPath = AssetDatabase.GetAssetPath(subMeshMaterial);
                    // For "Assets/Resources/Mats/Stone.mat": resIndex is 7, resIndex + 10 skips
                    // "Resources/" to 17, matIndex is 27, so the substring is the 10 characters
                    // "Mats/Stone".
                    int resIndex = materialPath.IndexOf("Resources");
                    int matIndex = materialPath.IndexOf(".mat");
                    // Both indices must be above zero; a material with no asset path, or a path
                    // starting with "Resources", falls into the error branch.
                    if (resIndex > 0 && matIndex > 0)
                    {
                        materialPath = materialPath.Substring(resIndex + 10, matIndex - (resIndex + 10));
                        materialPaths4.Add(materialPath);
                    }
                    else
                    {
                        // An empty entry is still added so the path list stays aligned with the
                        // material list; the mesh entry built for this material later carries an
                        // empty material path.
                        materialPaths4.Add(string.Empty);
                        DebugError(meshRenderer.gameObject, "Could not find Material Path of Material '" + subMeshMaterial.name + " in Site " + mainGo.name);
                        Debug.LogError("Please Reload the State, move the material in a resources folder and resave"); 
                    }
                    materialList4.Add(subMeshMaterial);
                    combineInstances4.Add(new List<CombineInstance>());
                }
                // Finds either the entry just added or the existing one, so all submeshes sharing
                // a material in this group land in one instance list.
                index = materialList4.IndexOf(subMeshMaterial);
                combineInstances4[index].Add(combineInstance);
                c++;
            }
           
            // The four flag checks are mutually exclusive, so each submesh instance goes into
            // exactly one group.
            if (meshRenderer.castShadows == true && meshRenderer.receiveShadows == false)
            {
                //  Create materials ...
                if (materialList3.Contains(subMeshMaterial) == false)
                {
                    string materialPath = AssetDatabase.GetAssetPath(subMeshMaterial);
                    int resIndex = materialPath.IndexOf("Resources");
                    int matIndex = materialPath.IndexOf(".mat");
                    if (resIndex > 0 && matIndex > 0)
                    {
                        materialPath = materialPath.Substring(resIndex + 10, matIndex - (resIndex + 10));
                        materialPaths3.Add(materialPath);
                    }
                    else
                    {
                        materialPaths3.Add(string.Empty);
                        DebugError(meshRenderer.gameObject, "Could not find Material Path of Material '" + subMeshMaterial.name + " in Site " + mainGo.name);
                        Debug.LogError("Please Reload the State, move the material in a resources folder and resave");
                    }
                    materialList3.Add(subMeshMaterial);
                    combineInstances3.Add(new List<CombineInstance>());
                }
                index = materialList3.IndexOf(subMeshMaterial);
                combineInstances3[index].Add(combineInstance);
                c++;
            }

            // Same steps as above for renderers that receive shadows but cast none.
            if (meshRenderer.castShadows == false && meshRenderer.receiveShadows == true)
            {
                //  Create materials ...
                if (materialList2.Contains(subMeshMaterial) == false)
                {
                    string materialPath = AssetDatabase.GetAssetPath(subMeshMaterial);
                    int resIndex = materialPath.IndexOf("Resources");
                    int matIndex = materialPath.IndexOf(".mat");
                    if (resIndex > 0 && matIndex > 0)
                    {
                        materialPath = materialPath.Substring(resIndex + 10, matIndex - (resIndex + 10));
                        materialPaths2.Add(materialPath);
                    }
                    else
                    {
                        materialPaths2.Add(string.Empty);
                        DebugError(meshRenderer.gameObject, "Could not find Material Path of Material '" + subMeshMaterial.name + " in Site " + mainGo.name);
                        Debug.LogError("Please Reload the State, move the material in a resources folder and resave");
                    }
                    materialList2.Add(subMeshMaterial);
                    combineInstances2.Add(new List<CombineInstance>());
                }
                index = materialList2.IndexOf(subMeshMaterial);
                combineInstances2[index].Add(combineInstance);
                c++;
            }

            // Same steps for renderers with both flags off; these fill the first set of lists,
            // which is emitted first below.
            if (meshRenderer.castShadows == false && meshRenderer.receiveShadows == false)
            {
                //  Create materials ...
                if (materialList.Contains(subMeshMaterial) == false)
                {
                    string materialPath = AssetDatabase.GetAssetPath(subMeshMaterial);
                    int resIndex = materialPath.IndexOf("Resources");
                    int matIndex = materialPath.IndexOf(".mat");
                    if (resIndex > 0 && matIndex > 0)
                    {
                        materialPath = materialPath.Substring(resIndex + 10, matIndex - (resIndex + 10));
                        materialPaths.Add(materialPath);
                    }
                    else
                    {
                        materialPaths.Add(string.Empty);
                        DebugError(meshRenderer.gameObject, "Could not find Material Path of Material '" + subMeshMaterial.name + " in Site " + mainGo.name);
                        Debug.LogError("Please Reload the State, move the material in a resources folder and resave");
                    }
                    materialList.Add(subMeshMaterial);
                    combineInstances.Add(new List<CombineInstance>());
                }
                index = materialList.IndexOf(subMeshMaterial);
                combineInstances[index].Add(combineInstance);
                c++;
            }
            }
        }
        // Meshes of type NoShadow-NoRecieve ...

        #region NoShadow/NoRecieve
        Mesh[] meshes = new Mesh[materialList.Count];
       
        // One output mesh per material in the group; groups are appended in the order
        // NoShadow/NoRecieve, Shadow/Recieve, Shadow/NoRecieve, NoShadow/Recieve.
        for (int i = 0; i < materialList.Count; i++)
        {

            CombineInstance[] comb = combineInstances[i].ToArray();
            meshes[i] = new Mesh();
            // mergeSubMeshes true collapses all instances into a single submesh, matching the
            // single material path stored with it; useMatrices true applies the world transforms
            // set earlier.
            meshes[i].CombineMeshes(comb, true, true);

            WbSceneObjectMesh objectMesh = new WbSceneObjectMesh();
            // Only the Resources-relative path string is kept, not the Material object.
            objectMesh.material = materialPaths[i];
            objectMesh.mesh = meshes[i];
            objectMesh.castShadows = false;
            objectMesh.recieveShadows = false;

            // A null fMeshes is replaced only once some group yields a mesh, so with nothing to
            // combine a null input is returned as null.
            if (fMeshes == null)
                fMeshes = new List<WbSceneObjectMesh>();
            if (objectMesh != null)
                fMeshes.Add(objectMesh);
        }

        //  Destroy meshes ...
        if (!useOld)
        {
            foreach (Mesh aMesh in meshes)
            {
                aMesh.Clear();
                UnityEngine.Object.DestroyImmediate(aMesh);
            }
        }
        #endregion

        #region Shadow/Recieve
        // Meshes of type Shadow-Recieve ...
        meshes = new Mesh[materialList4.Count];

        // Same construction as the first group, with both shadow flags set to true.
        for (int i = 0; i < materialList4.Count; i++)
        {

            CombineInstance[] comb = combineInstances4[i].ToArray();
            meshes[i] = new Mesh();
            meshes[i].CombineMeshes(comb, true, true);

            WbSceneObjectMesh objectMesh = new WbSceneObjectMesh();
            objectMesh.material = materialPaths4[i];
            objectMesh.mesh = meshes[i];
            objectMesh.castShadows = true;
            objectMesh.recieveShadows = true;

            if (fMeshes == null)
                fMeshes = new List<WbSceneObjectMesh>();
            if (objectMesh != null)
                fMeshes.Add(objectMesh);
        }

        //  Destroy meshes ...
        if (!useOld)
        {
            foreach (Mesh aMesh in meshes)
            {
                aMesh.Clear();
                UnityEngine.Object.DestroyImmediate(aMesh);
            }
        }
        #endregion

        #region Shadow/NoRecieve
        // Meshes of type Shadow-NoRecieve ...

        meshes = new Mesh[materialList3.Count];

        // Entries for renderers that cast shadows but don't receive them.
        for (int i = 0; i < materialList3.Count; i++)
        {

            CombineInstance[] comb = combineInstances3[i].ToArray();
            meshes[i] = new Mesh();
            meshes[i].CombineMeshes(comb, true, true);

            WbSceneObjectMesh objectMesh = new WbSceneObjectMesh();
            objectMesh.material = materialPaths3[i];
            objectMesh.mesh = meshes[i];
            objectMesh.castShadows = true;
            objectMesh.recieveShadows = false;

            if (fMeshes == null)
                fMeshes = new List<WbSceneObjectMesh>();
            if (objectMesh != null)
                fMeshes.Add(objectMesh);
        }

        //  Destroy meshes ...
        if (!useOld)
        {
            foreach (Mesh aMesh in meshes)
            {
                aMesh.Clear();
                UnityEngine.Object.DestroyImmediate(aMesh);
            }
        }
        #endregion

        #region NoShadow/Recieve
        // Meshes of type NoShadow-Recieve ...
        meshes = new Mesh[materialList2.Count];

        // Last group, for renderers that only receive shadows.
        for (int i = 0; i < materialList2.Count; i++)
        {

            CombineInstance[] comb = combineInstances2[i].ToArray();
            meshes[i] = new Mesh();
            meshes[i].CombineMeshes(comb, true, true);

            WbSceneObjectMesh objectMesh = new WbSceneObjectMesh();
            objectMesh.material = materialPaths2[i];
            objectMesh.mesh = meshes[i];
            objectMesh.castShadows = false;
            objectMesh.recieveShadows = true;

            if (fMeshes == null)
                fMeshes = new List<WbSceneObjectMesh>();
            if (objectMesh != null)
                fMeshes.Add(objectMesh);
        }
        //  Destroy meshes ...
        if (!useOld)
        {
            foreach (Mesh aMesh in meshes)
            {
                aMesh.Clear();
                UnityEngine.Object.DestroyImmediate(aMesh);
            }
        }
        #endregion

        // Returns the caller's list with the new entries appended after any it already held, not a
        // fresh copy.
        return fMeshes;
    }
    #endregion
}
