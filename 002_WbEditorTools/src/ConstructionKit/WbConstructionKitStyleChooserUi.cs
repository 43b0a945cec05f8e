using UnityEditor;
using UnityEngine;

/// <summary>
/// Inspector for the construction kit style chooser that provides a method to set a type of wall element to a certain deco element
/// </summary>
[CustomEditor(typeof(WbConstructionKitStyleChooser))]
public class WbConstructionKitStyleChooserUi : Editor
{
	/// <summary>
	/// Simple delegate to an action function pointer
	/// </summary>
	/// <param name="element">element</param>
	private delegate void Action(WbConstructionKitElement element);

	private WbConstructionKitStyleChooser editorTarget;
	private Vector2 scrollPosition = Vector2.zero;

	public void Awake()
	{
		// Cached once; the color and material fields below read and write through this reference.
		editorTarget = (WbConstructionKitStyleChooser)target;
	}

	public override void OnInspectorGUI()
	{
		// get the target that has been clicked
		WbConstructionKitStyleChooser target = (WbConstructionKitStyleChooser)this.target;

		// Only the three deco rows sit in the scroll view, and it does not expand vertically.
		using (new WbEditorGUIScrollViewBlock(ref scrollPosition, GUILayout.ExpandHeight(false)))
		{
			switchDeco(target.gameObject, "Door", WbConstructionKitType.Door);
			switchDeco(target.gameObject, "Terrace Door", WbConstructionKitType.WindowDoor);
			switchDeco(target.gameObject, "Window", WbConstructionKitType.Window);
		}
		
		EditorGUILayout.Space();
		EditorGUILayout.Space();

		setVertexColor(target.gameObject);
		
		EditorGUILayout.Space();
		EditorGUILayout.Space();
		
		setMaterial(target.gameObject);
		
		EditorGUILayout.Space();
		
		switchState(target.gameObject);
	}

	/// <summary>
	/// Private helper method that renders buttons for different <see cref="WbConstructionKitType"/> elements
	/// Adds an action to the action stack which is then  executed against the complete gameObject tree
	/// </summary>
	/// <param name="root">rootNode of the gameObject tree to search</param>
	/// <param name="label">label to put before the buttons of the element</param>
	/// <param name="type">type of the deco element to search</param>
	private void switchDeco(GameObject root, string label, WbConstructionKitType type)
	{
		using (new WbEditorGUIHorizontalBlock())
		{
			GUILayout.Label(label, GUILayout.Width(100f));
			// Twenty buttons per type. The label is one-based but setDecoObject gets the
			// zero-based index, so button "3" passes 2.
			for (int i = 0; i < 20; i++)
			{
				if (GUILayout.Button($"{i + 1}", GUILayout.Width(25f)))
				{
					// The lambda runs inside doAction during this iteration, so it sees the
					// current value of i.
					doAction(root.gameObject, (element) =>
					{
						if (element.type == type)
						{
							element.setDecoObject(i);
						}
					});
				}
			}
		}
		
		EditorGUILayout.Space();
	}

	/// <summary>
	/// Private helper method that sets the vertex color of all <see cref="WbConstructionKitElement"/> of the selected root
	/// </summary>
	/// <param name="root"></param>
	private void setVertexColor(GameObject root)
	{
		using (new WbEditorGUIHorizontalBlock())
		{
			GUILayout.Label("FinalState Vertex Color", GUILayout.Width(100f));
			// Colors are stored on the target component so the chosen value persists between
			// redraws; elements change only on the button press.
			editorTarget.elementFinalColor = EditorGUILayout.ColorField(editorTarget.elementFinalColor);
			if (GUILayout.Button("Set Color"))
			{
				doAction(root.gameObject, (element) => { element.setFinalVertexColors(editorTarget.elementFinalColor); });
			}
		}
		
		EditorGUILayout.Space();
		
		using (new WbEditorGUIHorizontalBlock())
		{
			GUILayout.Label("ConstructionState Vertex Color", GUILayout.Width(100f));
			editorTarget.elementConstructionColor = EditorGUILayout.ColorField(editorTarget.elementConstructionColor);
			if (GUILayout.Button("Set Color"))
			{
				doAction(root.gameObject,
					(element) => { element.setConstructionVertexColors(editorTarget.elementConstructionColor); });
			}
		}

		EditorGUILayout.Space();
	}

	/// <summary>
	/// Private helper method that sets the materials of all <see cref="WbConstructionKitElement"/> of the selected root
	/// </summary>
	/// <param name="root"></param>
	private void setMaterial(GameObject root)
	{
		using (new WbEditorGUIHorizontalBlock())
		{
			GUILayout.Label("Construction Wall Material", GUILayout.Width(100f));
			editorTarget.constructionWallMaterial =
				(Material)EditorGUILayout.ObjectField(editorTarget.constructionWallMaterial, typeof(Material), false);
			if (GUILayout.Button("Set Material"))
			{
				doAction(root.gameObject, (element) =>
				{
					// Only wall, door, terrace door and window elements take the wall materials;
					// roofs get their own material further below.
					if (element.type == WbConstructionKitType.Wall
					    || element.type == WbConstructionKitType.Door
					    || element.type == WbConstructionKitType.WindowDoor
					    || element.type == WbConstructionKitType.Window)
					{
						element.setConstructionMaterial(editorTarget.constructionWallMaterial);
					}
				});
			}
		}

		EditorGUILayout.Space();
		EditorGUILayout.Space();

		using (new WbEditorGUIHorizontalBlock())
		{
			GUILayout.Label("Final Wall Material", GUILayout.Width(100f));
			editorTarget.finalWallMaterial =
				(Material)EditorGUILayout.ObjectField(editorTarget.finalWallMaterial, typeof(Material), false);
			if (GUILayout.Button("Set Material"))
			{
				doAction(root.gameObject, (element) =>
				{
					if (element.type == WbConstructionKitType.Wall
					    || element.type == WbConstructionKitType.Door
					    || element.type == WbConstructionKitType.WindowDoor
					    || element.type == WbConstructionKitType.Window)
					{
						element.setFinalMaterial(editorTarget.finalWallMaterial);
					}
				});
			}
		}

		EditorGUILayout.Space();
		EditorGUILayout.Space();

		using (new WbEditorGUIHorizontalBlock())
		{
			GUILayout.Label("Roof Material", GUILayout.Width(100f));
			editorTarget.roofMaterial =
				(Material)EditorGUILayout.ObjectField(editorTarget.roofMaterial, typeof(Material), false);
			if (GUILayout.Button("Set Material"))
			{
				doAction(root.gameObject, (element) =>
				{
					if (element.type == WbConstructionKitType.Roof)
					{
						// The roof material is applied as the roof's final material; roofs have no
						// construction material setting here.
						element.setFinalMaterial(editorTarget.roofMaterial);
					}
				});
			}
		}

		EditorGUILayout.Space();
		EditorGUILayout.Space();
	}

	/// <summary>
	/// Private helper method that sets the states of all <see cref="WbConstructionKitElement"/> of the selected root
	/// </summary>
	/// <param name="root"></param>
	private void switchState(GameObject root)
	{
		using (new WbEditorGUIHorizontalBlock())
		{
			if (GUILayout.Button("Switch to Final"))
			{
				doAction(root.gameObject, (element) => { element.setState(WbConstructionKitState.Final); });
			}
		}

		using (new WbEditorGUIHorizontalBlock())
		{
			if (GUILayout.Button("Switch to Construction"))
			{
				doAction(root.gameObject,
					(element) => { element.setState(WbConstructionKitState.Construction); });
			}
		}

		EditorGUILayout.Space();
	}

	/// <summary>
	/// Private helper method to recursively travel the given gameObject tree and the given <see cref="Action"/> delegate to all <see cref="WbConstructionKitElement"/>
	/// </summary>
	/// <param name="root">rootNode of the gameObject tree to search</param>
	/// <param name="action">action to execute given the found <see cref="WbConstructionKitElement"/></param>
	private void doAction(GameObject root, Action action)
	{
		// Starts at the children, so an element on root itself never receives the action.
		for (int i = 0; i < root.transform.childCount; i++)
		{
			GameObject child = root.transform.GetChild(i).gameObject;
			WbConstructionKitElement element = child.GetComponent<WbConstructionKitElement>();
			WbConstructionKitStyleChooser chooser = child.GetComponent<WbConstructionKitStyleChooser>();
			// check for the construction kit element script but make sure it has no style chooser script attached
			// to avoid overlap
			if (chooser == null && element != null)
			{
				action(element);
			}

			// if the given child is no chooser --> move one deeper in hierarchy by recursively calling this method
			if (chooser == null)
			{
				// A child with its own style chooser is skipped together with its whole subtree,
				// leaving that subtree to its own chooser.
				doAction(child.gameObject, action);
			}
		}
	}
}
