using System.Linq;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// provides a system of construction kit stages
/// </summary>
public class WbConstructionKitActivator : MonoBehaviour
{
    public List<GameObject> stages = new List<GameObject>();

    /// <summary>
    /// add stages
    /// </summary>
    /// <param name="go"></param>
    public void addStage(GameObject go = null)
    {
        if (go == null)
        {
            string name = stages.Count == 0 ? "Final" : "Stage " + stages.Count;
            go = new GameObject(name);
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
            if (Application.isEditor)
                GameObject.DestroyImmediate(stages[index]);
            else
                GameObject.Destroy(stages[index]);
            stages.RemoveAt(index);
            for (int i = 0; i < stages.Count; i++)
            {
                string name = i == stages.Count - 1 ? "Final" : "Stage " + (i + 1);
                stages[i].name = name;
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
                WbConstructionKitElement[] sub = stage.GetComponentsInChildren<WbConstructionKitElement>(true);
                foreach (WbConstructionKitElement ve in sub)
                {
                    if (index == -1)
                    {
                        ve.setState(WbConstructionKitState.Off);
                    }
                    else if (index == stages.Count - 1)
                    {
                        ve.setState(WbConstructionKitState.Final);
                    }
                    else if (i < index)
                    {
                        ve.setState(WbConstructionKitState.ConstructionFinal);
                    }
                    else if (i == index)
                    {
                        ve.setState(WbConstructionKitState.Construction);
                    }
                    else
                    {
                        ve.setState(WbConstructionKitState.Off);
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
