/*
 * Keeps an ordered list of stage objects whose last entry is always the one named Final, and sets
 * every kit element under each stage to a state that depends on which stage is loaded. addStage
 * and removeStage maintain the list and its names, and loadStage, loadFinalStage and hideStages
 * apply the states.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// provides a system of construction kit stages
/// </summary>
public class WbConstructionKitActivator : MonoBehaviour
{
    /// <summary>
    /// Ordered stage objects; the last entry is the Final stage, and new stages are inserted before
    /// it.
    /// </summary>
    public List<GameObject> stages = new List<GameObject>();

    /// <summary>
    /// add stages
    /// </summary>
    /// <param name="go"></param>
    public void addStage(GameObject go = null)
    {
        if (go == null)
        {
            // The first stage ever added becomes Final. Later ones are named after the current
            // count and put before Final, so [Final] becomes [Stage 1, Final] and then [Stage 1,
            // Stage 2, Final].
            go = new GameObject(stages.Count == 0 ? "Final" : "Stage " + stages.Count);
        }
        go.transform.parent = this.transform;
        if (stages.Count == 0)
        {
            stages.Add(go);
        }
        else
        {
            stages.Insert(stages.Count - 1, go);
        }
    }

    /// <summary>
    /// removes an existing stage from list and updates the List.
    /// </summary>
    /// <param name="index"></param>
    public void removeStage(int index)
    {
        if (index < stages.Count)
        {
            // DestroyImmediate is used whenever the game runs inside the editor, while standalone
            // builds use the deferred Destroy.
            if (Application.isEditor)
                GameObject.DestroyImmediate(stages[index]);
            else
                GameObject.Destroy(stages[index]);
            stages.RemoveAt(index);
            // After a removal every stage is renamed by position, so the numbering has no gaps and
            // the last entry is named Final again.
            for (int i = 0; i < stages.Count; i++)
            {
                stages[i].name = i == stages.Count - 1 ? "Final" : "Stage " + (i + 1);
            }
        }
    }

    /// <summary>
    /// loads target stage to the level
    /// </summary>
    /// <param name="index"></param>
    public void loadStage(int index)
    {
        for (int i = 0; i < stages.Count; i++)
        {
            GameObject stage = stages[i];
            if (stage != null)
            {
                // Inactive elements are included, so hidden stages can be switched on as well.
                WbConstructionKitElement[] elements = stage.GetComponentsInChildren<WbConstructionKitElement>(true);
                foreach (WbConstructionKitElement element in elements)
                {
                    // -1 switches everything off and the last index sets everything to Final.
                    // Otherwise earlier stages are shown finished, the chosen one under
                    // construction and later ones off; with three stages and index 1 that gives
                    // ConstructionFinal, Construction, Off.
                    if (index == -1)
                    {
                        element.setState(WbConstructionKitState.Off);
                    }
                    else if (index == stages.Count - 1)
                    {
                        element.setState(WbConstructionKitState.Final);
                    }
                    else if (i < index)
                    {
                        element.setState(WbConstructionKitState.ConstructionFinal);
                    }
                    else if (i == index)
                    {
                        element.setState(WbConstructionKitState.Construction);
                    }
                    else
                    {
                        element.setState(WbConstructionKitState.Off);
                    }
                    
                }
            }
        }
    }

    public void loadFinalStage()
    {
        this.loadStage(stages.Count - 1);
    }

    public void hideStages()
    {
        this.loadStage(-1);
    }


}
