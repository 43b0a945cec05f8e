using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Element of the construction kit: holds one object per state and shows the one of the current state
/// </summary>
public class WbConstructionKitElement : MonoBehaviour
{
	public WbConstructionKitType type = WbConstructionKitType.Element;

	public GameObject constructionState;
	public GameObject constructionFinalState;
	public GameObject finalState;
	/// <summary>
	/// the concrete surface that rises while pouring
	/// </summary>
	public GameObject concretePlaneElement;
	/// <summary>
	/// the formwork of a wall that is poured
	/// </summary>
	public GameObject wallFrameElement;

	/// <summary>
	/// alternative deco objects (doors, windows), one of them is shown
	/// </summary>
	public List<GameObject> decoObjects = new List<GameObject>();

	/// <summary>
	/// shows the object of the state and hides the others; a finished element without an own ConstructionFinal object shows its final object
	/// </summary>
	public void setState(WbConstructionKitState state)
	{
		bool finished = state == WbConstructionKitState.ConstructionFinal;
		setActive(constructionState, state == WbConstructionKitState.Construction);
		setActive(constructionFinalState, finished);
		setActive(wallFrameElement, state == WbConstructionKitState.Concrete);
		setActive(concretePlaneElement, state == WbConstructionKitState.Concrete);
		setActive(finalState, state == WbConstructionKitState.Final || (finished && constructionFinalState == null));
	}

	private void setActive(GameObject go, bool active)
	{
		if (go != null)
		{
			go.SetActive(active);
		}
	}

	public void setConstructionMaterial(Material material)
	{
		setMaterial(constructionState, material);
	}

	public void setFinalMaterial(Material material)
	{
		setMaterial(finalState, material);
	}

	private void setMaterial(GameObject stateObject, Material material)
	{
		if (stateObject != null)
		{
			foreach (Renderer r in stateObject.GetComponentsInChildren<Renderer>(true))
			{
				r.sharedMaterial = material;
			}
		}
	}

	public void setConstructionVertexColors(Color color)
	{
		setVertexColors(constructionState, color);
	}

	public void setFinalVertexColors(Color color)
	{
		setVertexColors(finalState, color);
	}

	private void setVertexColors(GameObject stateObject, Color color)
	{
		if (stateObject != null)
		{
			foreach (MeshFilter meshFilter in stateObject.GetComponentsInChildren<MeshFilter>(true))
			{
				Mesh mesh = (Mesh)Instantiate(meshFilter.sharedMesh);
				meshFilter.sharedMesh = mesh;
				Color32[] colors = new Color32[mesh.vertexCount];
				for (int i = 0; i < colors.Length; i++)
				{
					colors[i] = color;
				}
				mesh.colors32 = colors;
			}
		}
	}

	/// <summary>
	/// shows the deco object of the index and hides the others; an index without a deco object changes nothing
	/// </summary>
	public void setDecoObject(int index)
	{
		if (index < decoObjects.Count)
		{
			for (int i = 0; i < decoObjects.Count; i++)
			{
				decoObjects[i].SetActive(i == index);
			}
		}
	}
}
