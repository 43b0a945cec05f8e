/*
 * Draws one row of a tree-shaped mission hierarchy inside a Unity editor window and handles that
 * row's clicks, context menu, activation toggle and drag-and-drop. Each row wraps a GameObject or
 * component that is a submission, condition, action or final stage. Rows are made through
 * createNode, which calls init to fix the node type from the connected object's runtime type and
 * registers the node in window.allNodes. The window calls draw on a row, and drawChildConditions
 * then matches the cached child rows against the connected object's actions and conditions lists,
 * draws them indented below, and recurses into each condition. Parents write their children's x
 * and y during layout, and children read their parent's coordinates to draw connecting lines.
 * Styles and textures are built lazily by setupGuiStyle on the first draw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEditor;

/// <summary>
/// Instances are created with ScriptableObject.CreateInstance in createNode, never with new, so
/// Unity can serialize the public and [SerializeField] fields.
/// </summary>
[Serializable]
public class WbMissionEditorNode : ScriptableObject
{
	/// <summary>
	/// Row size in pixels. Many positions below are derived from half the height, so with the
	/// default 60 the icon's vertical centre and the horizontal branch line sit at 30.
	/// </summary>
	public float width = 300;
	public float height = 60;
	/// <summary>
	/// Size of the icon box. Children place their vertical connector at parent.x + distanceToLine +
	/// boxWidth/2, which is under the middle of this icon.
	/// </summary>
	private float boxWidth = 30;
	private float boxHeight = 30;
	/// <summary>
	/// Top-left corner of the row in window coordinates. For child rows, drawChildConditions of the
	/// parent assigns these values before draw reads them.
	/// </summary>
	public float x;
	public float y;

	/// <summary>
	/// Depth in the tree, stored on each draw. drawChildConditions passes level + 1 to its
	/// children.
	/// </summary>
	private int level;

	public string title = string.Empty;
	/// <summary>
	/// When false, drawChildConditions skips drawing the cached children. Clicking the expand arrow
	/// flips it.
	/// </summary>
	public bool drawChildren = true;

	/// <summary>
	/// Null for a top-level row. It is used to choose the list for same-level inserts, to compute
	/// getIndex, to cascade guiEnabled and to anchor connector lines.
	/// </summary>
	public WbMissionEditorNode parent;

	/// <summary>
	/// Either a GameObject or a MonoBehaviour. init derives connectedGameObject from it.
	/// </summary>
	public UnityEngine.Object connectedObject;
	public GameObject connectedGameObject;
	/// <summary>
	/// The default is overwritten in init. The isConnectedObject* checks read this field, not the
	/// live object's type.
	/// </summary>
	public WbMissionEditorNodeType nodeType = WbMissionEditorNodeType.Submission;

	/// <summary>
	/// Owning hierarchy window. It supplies layout settings, mode flags and every add, sort and
	/// node action.
	/// </summary>
	[SerializeField]
	private WbMissionEditorMissionHierarchy window;

	/// <summary>
	/// isActive mirrors the toggle and is pushed to connectedGameObject.SetActive. guiEnabled turns
	/// false when the parent row is inactive or itself disabled, so a disabled state flows down the
	/// tree.
	/// </summary>
	public bool isActive = true;
	public bool guiEnabled = true;
	/// <summary>
	/// Indent distance in pixels. It is a public setting like the spacing values below.
	/// </summary>
	public float levelIndent = 29;

	/// <summary>
	/// Cached child rows, kept index-aligned with the connected object's childConditions (or
	/// conditions) list and its actions list by drawChildConditions.
	/// </summary>
	private List<WbMissionEditorNode> conditionNodes = new List<WbMissionEditorNode>();
	private List<WbMissionEditorNode> actionNodes = new List<WbMissionEditorNode>();

	/// <summary>
	/// Two parallel lists that form a small name-to-value store. Entry i of fieldNames names entry
	/// i of fieldData, and both are accessed through getDataObject and setDataObject.
	/// </summary>
	public List<string> fieldNames = new List<string>();
	public List<object> fieldData = new List<object>();

	public bool opendQuickAdd = false;
	public float quickAddTime = 0;

	/// <summary>
	/// Spacing values in pixels. lineStrength is the thickness of connector lines, and the other
	/// values are horizontal gaps between the icon, arrow, toggle and container name.
	/// </summary>
	public float lineStrength = 3;
	public float distanceToLine = 15;
	public float containerNameDistance = 3;
	public float arrowDistance = 3;
	public float toggleDistance = 3;

	public GUIStyle boxStyle;

	private Texture2D boxTexture;
	/// <summary>
	/// A 1x1 texture that the box style stretches over the whole line rectangle.
	/// </summary>
	private Texture2D lineTexture = new Texture2D(1, 1);

	public GUIStyle lineStyle;
	public GUIStyle connectorStyle;
	
	private Texture2D connectorTexture;

	public GUIStyle dragDropSortStyle;

	public GUIStyle arrowStyle;
	public GUIStyle toggleStyle;

	public GUIStyle infoStyle;
	public GUIStyle containerNameStyle;
	public GUIStyle infoProfitStyle;
	public GUIStyle infoXPStyle;
	public GUIStyle infoPriceStyle;
	public GUIStyle infoCargoStyle;
	/// <summary>
	/// A 1x1 texture that setupGuiStyle paints with a single colour, used for the drop-position
	/// indicator line.
	/// </summary>
	private Texture2D dragDropSortTexture = new Texture2D(1, 1);
	public GUIStyle overlayStyle;
	private Texture2D overlayTexture;

	public GUIStyle addButtonSmallStyle;
	public GUIStyle addButtonSmallStyleTwo;
	/// <summary>
	/// Single-pixel textures that setupGuiStyle colours per node type for the small advanced-mode
	/// "+" buttons.
	/// </summary>
	private Texture2D addButtonSmallTexture = new Texture2D(1, 1);
	private Texture2D addButtonSmallTextureTwo = new Texture2D(1, 1);
	private Texture2D addButtonSmallClickTexture = new Texture2D(1, 1);

	public GUIStyle buttonStyle;
	/// <summary>
	/// Static textures shared by every node. draw reruns setupGuiStyle whenever addChildTexture is
	/// null, so they are reloaded if the static reference is lost.
	/// </summary>
	private static Texture2D addChildTexture;
	private static Texture2D addTexture;
	private static Texture2D bezierTexture;
	/// <summary>
	/// buttonTexture gets a new colour through SetPixel and Apply just before each simple-mode
	/// button that uses buttonStyle, so one style serves several coloured buttons.
	/// </summary>
	private Texture2D buttonTexture = new Texture2D(1, 1);
	private Texture2D buttonClickTexture = new Texture2D(1, 1);

	/// <summary>
	/// Group-relative position of the last left mouse-down. A drag only starts once the pointer is
	/// more than 20 px away from it.
	/// </summary>
	private Vector2 dragStartPoint = Vector2.zero;

	/// <summary>
	/// Binds the node to its object and window and decides nodeType. connectedObject must be
	/// non-null, and it must be exactly a GameObject or else castable to MonoBehaviour, or the cast
	/// below throws.
	/// </summary>
	public void init (UnityEngine.Object connectedObject, WbMissionEditorMissionHierarchy window, string title, WbMissionEditorNode parent = null, bool drawChildren = true)
	{
		this.title = title;
		this.window = window;
		this.connectedObject = connectedObject;
		this.drawChildren = drawChildren;

		// This is an exact type comparison, so only a plain GameObject takes this branch. Every
		// other object is treated as a component.
		if(this.connectedObject.GetType() == typeof(GameObject))
		{
			this.connectedGameObject = (GameObject)this.connectedObject;
		}
		else
		{
			this.connectedGameObject = ((MonoBehaviour)this.connectedObject).gameObject;
			// Marks the component's transform as not editable in the Inspector.
			this.connectedGameObject.transform.hideFlags |= HideFlags.NotEditable;
		}
		// Seeds the toggle from the object's own active flag, not from its activeInHierarchy.
		this.isActive = this.connectedGameObject.activeSelf;

		this.parent = parent;

		//check node type
		if(this.connectedObject.GetType() == typeof(WbSubMission))
		{
			// WbSubMission is matched by exact type. The two checks below use IsSubclassOf, which
			// is false for the base class itself, so a plain WbMissionCondition or WbMissionAction
			// falls through to FinalStage.
			this.nodeType = WbMissionEditorNodeType.Submission;
		}
		else if(this.connectedObject.GetType().IsSubclassOf(typeof(WbMissionCondition)))
		{
			this.nodeType = WbMissionEditorNodeType.Condition;

			// call init on conditions to call init when in the editor
			WbMissionCondition condition = (WbMissionCondition)this.connectedObject;
			// The initInEditor flag lives on the component, so initOnEditor runs once per
			// condition even if several nodes are created for it over time.
			if(!condition.initInEditor)
			{
				condition.initOnEditor ();
				condition.initInEditor = true;
			}
		}
		else if(this.connectedObject.GetType().IsSubclassOf(typeof(WbMissionAction)))
		{
			WbMissionAction action = (WbMissionAction)this.connectedObject;
			if(!action.initInEditor)
			{
				// Same run-once guard for actions. Here initOnEditor is called with false.
				action.initOnEditor (false);
				action.initInEditor = true;
			}

			this.nodeType = WbMissionEditorNodeType.Action;
		}
		else
		{
			// Anything that is not a submission, condition subclass or action subclass, including
			// a bare GameObject, becomes a final-stage row.
			this.nodeType = WbMissionEditorNodeType.FinalStage;
		}
	}

	/// <summary>
	/// Builds every GUIStyle from the current GUI.skin. Unity only provides GUI.skin during OnGUI,
	/// which is why draw calls this lazily instead of init calling it.
	/// </summary>
	public void setupGuiStyle()
	{
		this.boxStyle = new GUIStyle(GUI.skin.button);
		if(this.nodeType != WbMissionEditorNodeType.FinalStage)
		{
			// The icon file is named after the connected type, so a WbSubMission row loads
			// "WbSubMission.png". Final stages share one fixed icon.
			WbMissionEditorResourceManager.getIcon(ref boxTexture, this.connectedObject.GetType() + ".png");
		}
		else
		{
			WbMissionEditorResourceManager.getIcon(ref boxTexture, "WbFinalStage.png");
		}
		boxStyle.normal.background = boxTexture;
		// A negative top overflow draws the icon background 2 px lower than the box's top edge.
		boxStyle.overflow.top = -2;

		this.lineStyle = new GUIStyle(GUI.skin.box);
		lineStyle.normal.background = lineTexture;

		this.connectorStyle = new GUIStyle(GUI.skin.box);
		this.connectorStyle.padding = new RectOffset(-2, 0, -1, 0);
		this.connectorStyle.fontSize = 9;
		
		this.arrowStyle = new GUIStyle(GUI.skin.box);
		this.arrowStyle.padding = new RectOffset(0, 0, -3, 0);
		this.arrowStyle.alignment = TextAnchor.MiddleCenter;
		this.arrowStyle.fontSize = 10;
		this.arrowStyle.normal.background = null;
		this.arrowStyle.normal.textColor = new Color(0.36f, 0.36f, 0.36f, 1.0f);

		this.infoStyle = new GUIStyle(GUI.skin.box);
		this.infoStyle.padding = new RectOffset(3, 3, 0, 0);
		this.infoStyle.normal.background = null;
		this.infoStyle.fontSize = 9;
		this.infoStyle.alignment = TextAnchor.MiddleLeft;
		this.infoStyle.normal.textColor = new Color(0.67f, 0.67f, 0.67f, 1.0f);
		this.infoStyle.wordWrap = false;

		this.containerNameStyle = new GUIStyle(GUI.skin.box);
		this.containerNameStyle.normal.background = null;
		this.containerNameStyle.fontSize = 9;
		this.containerNameStyle.alignment = TextAnchor.MiddleLeft;
		this.containerNameStyle.normal.textColor = new Color(0.2f, 0.6f, 0.86f, 1.0f);
		this.containerNameStyle.wordWrap = true;

		this.infoProfitStyle = new GUIStyle(GUI.skin.box);
		this.infoProfitStyle.padding = new RectOffset(3, 3, 0, 0);
		this.infoProfitStyle.normal.background = null;
		this.infoProfitStyle.fontSize = 9;
		this.infoProfitStyle.alignment = TextAnchor.MiddleLeft;
		this.infoProfitStyle.normal.textColor = WbMissionEditorColors.missionColor;
		this.infoProfitStyle.wordWrap = false;

		this.infoXPStyle = new GUIStyle(GUI.skin.box);
		this.infoXPStyle.padding = new RectOffset(3, 3, 0, 0);
		this.infoXPStyle.normal.background = null;
		this.infoXPStyle.fontSize = 9;
		this.infoXPStyle.alignment = TextAnchor.MiddleLeft;
		this.infoXPStyle.normal.textColor = WbMissionEditorColors.actionColor;
		this.infoXPStyle.wordWrap = false;

		this.infoCargoStyle = new GUIStyle(GUI.skin.box);
		this.infoCargoStyle.padding = new RectOffset(3, 3, 0, 0);
		this.infoCargoStyle.normal.background = null;
		this.infoCargoStyle.fontSize = 9;
		this.infoCargoStyle.alignment = TextAnchor.MiddleLeft;
		this.infoCargoStyle.normal.textColor = WbMissionEditorColors.actionColor;
		this.infoCargoStyle.wordWrap = false;
		
		this.infoPriceStyle = new GUIStyle(GUI.skin.box);
		this.infoPriceStyle.padding = new RectOffset(3, 3, 0, 0);
		this.infoPriceStyle.normal.background = null;
		this.infoPriceStyle.fontSize = 9;
		this.infoPriceStyle.alignment = TextAnchor.MiddleLeft;
		this.infoPriceStyle.normal.textColor = WbMissionEditorColors.submissionColor;
		this.infoPriceStyle.wordWrap = true;

		this.dragDropSortStyle = new GUIStyle(GUI.skin.box);
		// The pixel only becomes visible after Apply uploads the texture. The same
		// SetPixel-then-Apply pattern repeats for the other 1x1 textures.
		this.dragDropSortTexture.SetPixel(0, 0, new Color(0.90588236f, 0.29803923f, 0.23529412f, 1.0f));
		this.dragDropSortTexture.Apply();
		this.dragDropSortStyle.normal.background = dragDropSortTexture;
		
		this.overlayStyle = new GUIStyle(GUI.skin.box);
		this.overlayStyle.padding = new RectOffset(0, 0, 0, 0);
		this.overlayStyle.normal.background = null;
		this.overlayStyle.fontSize = 9;
		this.overlayStyle.fontStyle = FontStyle.Bold;
		this.overlayStyle.alignment = TextAnchor.MiddleCenter;
		this.overlayStyle.overflow = new RectOffset(2, 2, 2, 2);
		this.overlayStyle.wordWrap = false;

		this.toggleStyle = new GUIStyle(GUI.skin.toggle);

		WbMissionEditorResourceManager.getIcon(ref overlayTexture, "overlay.png");
		overlayStyle.normal.background = overlayTexture;


		this.addButtonSmallStyle = new GUIStyle(GUI.skin.button);
		this.addButtonSmallStyle.normal.background = addButtonSmallTexture;
		this.addButtonSmallStyle.normal.textColor = Color.white;
		this.addButtonSmallStyle.border = new RectOffset(0, 0, 0, 0);
		this.addButtonSmallStyle.padding = new RectOffset(0, 0, -2, 0);
		this.addButtonSmallStyle.margin = new RectOffset(0, 0, 0, 0);
		this.addButtonSmallStyle.overflow = new RectOffset(0, 0, 0, 0);
		this.addButtonSmallStyle.fontSize = 10;

		// Copies every setting of the first small-button style and changes only the background, so
		// the second advanced "+" button differs by colour alone.
		this.addButtonSmallStyleTwo = new GUIStyle(addButtonSmallStyle);
		this.addButtonSmallStyleTwo.normal.background = addButtonSmallTextureTwo;

		this.addButtonSmallClickTexture.SetPixel(0, 0, Color.gray);
		this.addButtonSmallStyle.active.background = this.addButtonSmallClickTexture;

		// Submission rows pair the submission colour with the condition colour for the child
		// button, and condition rows pair the condition colour with the action colour. Action rows
		// colour only the first texture, and final-stage rows colour neither.
		if(this.isConnectedObjectSubmission())
		{
			addButtonSmallTexture.SetPixel(0, 0, WbMissionEditorColors.submissionColor);
			addButtonSmallTexture.Apply();

			addButtonSmallTextureTwo.SetPixel(0, 0, WbMissionEditorColors.conditionColor);
			addButtonSmallTextureTwo.Apply();
		}
		else if(this.isConnectedObjectCondition())
		{
			addButtonSmallTexture.SetPixel(0, 0, WbMissionEditorColors.conditionColor);
			addButtonSmallTexture.Apply();

			addButtonSmallTextureTwo.SetPixel(0, 0, WbMissionEditorColors.actionColor);
			addButtonSmallTextureTwo.Apply();
		}
		else if(this.isConnectedObjectAction())
		{
			addButtonSmallTexture.SetPixel(0, 0, WbMissionEditorColors.actionColor);
			addButtonSmallTexture.Apply();
		}

		//resources
		this.buttonStyle = new GUIStyle(GUI.skin.button);
		// Both textures are static and filled through ref, so every node shares the same add and
		// add-child images.
		WbMissionEditorResourceManager.getElement(ref addChildTexture, "addChild.png");
		WbMissionEditorResourceManager.getElement(ref addTexture, "add.png");

		this.buttonStyle.normal.background = buttonTexture;
		this.buttonStyle.normal.textColor = Color.white;
		this.buttonStyle.stretchWidth = false;
		this.buttonStyle.padding = new RectOffset(0, 0, 0, 0);
		this.buttonStyle.overflow = new RectOffset(0, 0, 0, 0);

		this.buttonClickTexture.SetPixel(0, 0, Color.gray);
		this.buttonClickTexture.Apply();
		this.buttonStyle.active.background = this.buttonClickTexture;
	}

	/// <summary>
	/// Draws the row and reacts to Event.current. It runs for every OnGUI event (Layout, Repaint,
	/// mouse and drag events), so drawing and input handling share one pass. isLast shortens the
	/// vertical line, and isFirst shifts the top drop indicator to the parent's x.
	/// </summary>
	public void draw(int level = 0, bool isLast = false, bool isFirst = false)
	{
		Event current = Event.current;
		Vector2 mousePos = current.mousePosition;

		// Copied from the window on every draw, so changing the window's setting moves the icon
		// and the connector lines of all rows.
		this.distanceToLine = window.distanceToLine;

		this.level = level;

		// Lazy style setup happens here because this is the first point where GUI.skin is known to
		// exist.
		if(this.boxStyle == null || addChildTexture == null)
		{
			setupGuiStyle();
		}

		//left x for submission
		if(window.advancedMode)
		{
			// A 10x10 button just left of the row, 15 px above its bottom edge. With the default
			// height of 60 it sits at y + 45.
			Rect advancedAddRect = new Rect(this.x - 10, this.y + this.height - 15, 10, 10);

			if(this.isConnectedObjectSubmission())
			{
				if(GUI.Button(advancedAddRect, new GUIContent("+", "Add Submission (Same Level)"), this.addButtonSmallStyle))
				{
					window.addSubmission (getIndex () + 1);
				}

				// The child-condition button appears only while the submission has no conditions.
				// Once it has one, the children's own rows offer same-level adds. It sits 13 px
				// right and 5 px lower.
				if(((WbSubMission)this.connectedObject).conditions.Count == 0)
				{
					advancedAddRect.x += 13;
					advancedAddRect.y += 5;
					if(GUI.Button(advancedAddRect, new GUIContent("+", "Add Child Condition"), this.addButtonSmallStyleTwo))
					{
						// The lambda captures this node, and getIndex() + 1 is evaluated when a
						// type is picked in the popup, not when the button is clicked.
						Action<Type> action = type => { window.addCondition(this, type, this.getIndex () + 1); };
						WbMissionEditorConditionWindow.open(action, window.position.x + current.mousePosition.x + 30, window.position.y + current.mousePosition.y, true, 300, 600);
					}
				}
			}
			else if(this.isConnectedObjectCondition())
			{
				// children for condition
				if(GUI.Button(advancedAddRect, new GUIContent("+", "Add Condition (Same Level)"), this.addButtonSmallStyle))
				{
					// A same-level condition goes into the parent's list right after this one.
					// With no parent the pick does nothing.
					Action<Type> action = type => { if(this.parent != null) { 
							window.addCondition(this.parent, type, this.getIndex () + 1); 
						} };
					WbMissionEditorConditionWindow.open(action, window.position.x + current.mousePosition.x + 30, window.position.y + current.mousePosition.y, true, 300, 600);
				}

				if(((WbMissionCondition)this.connectedObject).childConditions.Count == 0)
				{
					advancedAddRect.x += 13;
					advancedAddRect.y += 5;
					if(GUI.Button(advancedAddRect, new GUIContent("+", "Add Child Condition"), this.addButtonSmallStyle))
					{
						Action<Type> action = type => { window.addCondition(this, type, this.getIndex () + 1);};
						WbMissionEditorConditionWindow.open(action, window.position.x + mousePos.x + 30, window.position.y + mousePos.y, true, 300, 600);
					}
				}

				// actions for condition
				if(((WbMissionCondition)this.connectedObject).actions.Count == 0)
				{
					// Another 10 px down, so the child-action button stacks below the
					// child-condition button when both are shown.
					advancedAddRect.y += 10;
					if(GUI.Button(advancedAddRect, new GUIContent("+", "Add Child Action"), this.addButtonSmallStyleTwo))
					{
						Action<Type> action = type => { window.addAction(this, type, this.getIndex () + 1);};
						WbMissionEditorActionWindow.open(action, window.position.x + mousePos.x + 30, window.position.y + mousePos.y, true, 300, 600);
					}
				}
			}
			else if(this.isConnectedObjectAction())
			{
				if(GUI.Button(advancedAddRect, new GUIContent("+", "Add Action (Same Level)"), this.addButtonSmallStyle))
				{
					// A same-level action is inserted into the parent condition's action list
					// right after this action.
					Action<Type> action = type => { window.addAction(this.parent, type, this.getIndex () + 1); };
					WbMissionEditorActionWindow.open(action, window.position.x + current.mousePosition.x + 30, window.position.y + current.mousePosition.y, true, 300, 600);
				}
			}
		}

		// The row covers the node width plus the indent. mouseOverRect has the same size at the
		// origin because inside GUI.BeginGroup(rect) mouse coordinates are relative to rect.
		Rect rect = new Rect(this.x, this.y, this.width + distanceToLine, this.height);
		Rect mouseOverRect = new Rect(0, 0, this.width + distanceToLine, this.height);
		// Debug mode outlines the row and prints the object's id below the icon, at y + 30 + 15 =
		// y + 45 with default sizes.
		if(window.debug)
		{
			GUI.Box(rect, string.Empty);
			// ID printing for debugging
			string id = string.Empty;
			if(isConnectedObjectCondition())
			{
				id = ((WbMissionCondition)this.connectedObject).conditionId;
			}
			else if(isConnectedObjectAction())
			{
				id = ((WbMissionAction)this.connectedObject).actionId;
			}
			else if(isConnectedObjectSubmission())
			{
				id = ((WbSubMission)this.connectedObject).submissionId;
			}
			if(id != string.Empty)
			{
				Rect idRect = new Rect(this.x, this.y + this.height*0.5f + this.boxHeight*0.5f, 40, 15);
				GUI.Box(idRect, id, this.infoStyle);
			}
			
		}

		// Vertical stub from just below the parent's icon down to the parent's bottom edge, at
		// this row's x. With defaults it starts at parent.y + 47 and is 30 - 15 - 2 = 13 px tall,
		// so it ends at parent.y + 60.
		if(this.parent != null)
		{
			Rect partentLineRect = new Rect(this.x, this.parent.y + this.parent.height*0.5f + this.parent.boxHeight*0.5f + 2,
			                                lineStrength, this.parent.height*0.5f - this.parent.boxHeight*0.5f - 2);
			GUI.Box(partentLineRect, string.Empty, lineStyle);
		}

		// A coloured stripe on the right edge shows run state. Yellow means active and green means
		// done. Actions only get green, when Ended.
		if(isConnectedObjectSubmission())
		{
			WbSubMission submission = (WbSubMission)this.connectedObject;
			if(submission.state == WbMissionState.Active)
			{
				WbEditorSplitter.VerticalSplitterRight(Color.yellow, rect, 2);
			} 
			else if(submission.state == WbMissionState.Done)
			{
				WbEditorSplitter.VerticalSplitterRight(Color.green, rect, 2);
			}
		}
		else if(isConnectedObjectCondition())
		{
			WbMissionCondition condition = (WbMissionCondition)this.connectedObject;
			if(condition.state == WbMissionConditionState.Active)
			{
				WbEditorSplitter.VerticalSplitterRight(Color.yellow, rect, 2);
			} 
			else if(condition.state == WbMissionConditionState.Done)
			{
				WbEditorSplitter.VerticalSplitterRight(Color.green, rect, 2);
			}
		}
		else if(isConnectedObjectAction())
		{
			WbMissionAction action = (WbMissionAction)this.connectedObject;
			if(action.state == WbMissionActionState.Ended)
			{
				WbEditorSplitter.VerticalSplitterRight(Color.green, rect, 2);
			}
		}

		// Until EndGroup, all rectangles and mousePosition are relative to rect's top-left corner.
		GUI.BeginGroup(rect);

		float lineHeight = this.height;
		
		// For the last sibling the vertical line stops at the branch instead of running to the
		// bottom. With defaults it is 30 + 1.5 = 31.5 px tall, so no line trails below the last
		// child.
		if(isLast)
		{
			lineHeight = this.height*0.5f + this.lineStrength*0.5f;
		}

		Rect line1Rect = new Rect(0, 0,
		                          this.lineStrength, lineHeight);
		GUI.Box(line1Rect, string.Empty, lineStyle);
		
		// Horizontal branch from the vertical line to the icon. With defaults it is 15 - 3 + 2 =
		// 14 px wide, overlapping the icon by 2 px so no gap shows.
		Rect line2Rect = new Rect(this.lineStrength, this.height*0.5f - this.lineStrength*0.5f,
		                          this.distanceToLine - this.lineStrength + 2, this.lineStrength);
		GUI.Box(line2Rect, string.Empty, lineStyle);
		
		// Icon at x = distanceToLine, vertically centred: 30 - 15 = 15 with defaults. Its rect is
		// also the click and context-click target below.
		Rect boxRect = new Rect(this.distanceToLine, this.height*0.5f - this.boxHeight*0.5f, this.boxWidth, this.boxHeight);
		GUI.Box(boxRect, new GUIContent(string.Empty, "Click to open Inspector, Right-Click for more Options"), this.boxStyle);

		// With defaults the arrow sits at x = 15 + 30 + 3 = 48 and the toggle at 48 + 16 + 3 = 67,
		// both at y = 30 - 8 = 22.
		Rect expandRect = new Rect(this.distanceToLine + this.boxWidth + this.arrowDistance, this.height*0.5f - 8, 16, 16);
		Rect enabledRect = new Rect(this.distanceToLine + this.boxWidth + this.arrowDistance + 16 + this.toggleDistance, this.height*0.5f - 8, 16, 16);

		// The arrow and the toggle are only drawn, and guiEnabled only recomputed, while the
		// pointer is over this row.
		if(mouseOverRect.Contains(current.mousePosition))
		{
			if(this.hasChildConditions())
			{
				if(this.drawChildren)
				{
					GUI.Box(expandRect, new GUIContent("▼", "Collapse Content"), this.arrowStyle);
				}
				else
				{
					GUI.Box(expandRect, new GUIContent("▲", "Expand Content"), this.arrowStyle);
				}
			}

			// Parents are drawn before their children, so a parent's guiEnabled is already set
			// when a child reads it. A disabled ancestor therefore disables each hovered
			// descendant.
			if(this.parent != null)
			{
				if(!this.parent.isActive || !this.parent.guiEnabled)
				{
					this.guiEnabled = false;
				}
				else
				{
					this.guiEnabled = true;
				}
			}

			// GUI.enabled is global state. It is reset to true right after the toggle so later
			// controls on this and other rows are not greyed out.
			GUI.enabled = this.guiEnabled;
			this.isActive = GUI.Toggle(enabledRect, this.isActive, new GUIContent(string.Empty, "Enable/Disable corresponding GameObject"), this.toggleStyle);
			GUI.enabled = true;
			// Any mismatch between the toggle and the object's activeSelf is settled in favour of
			// the toggle value. The component is then told through onSetActive so it can react to
			// the change.
			if(this.connectedGameObject != null && this.isActive != this.connectedGameObject.activeSelf)
			{
				this.connectedGameObject.SetActive(this.isActive);

				if(isConnectedObjectCondition())
				{
					((WbMissionCondition)this.connectedObject).onSetActive(this.isActive);
				}
				else if(isConnectedObjectSubmission())
				{
					((WbSubMission)this.connectedObject).onSetActive(this.isActive);
				}
				else if(isConnectedObjectAction())
				{
					((WbMissionAction)this.connectedObject).onSetActive(this.isActive);
				}
			}
		}

		// Title strip under the icon. With defaults it starts at x = 15 + 15 + 15 = 45, y = 30 +
		// 15 = 45, and is 60 - 45 = 15 px tall.
		Rect titleContainer = new Rect (this.distanceToLine + this.boxHeight*0.5f + 15, this.height*0.5f + this.boxHeight*0.5f, 
		                                this.width, this.height - (this.height*0.5f + this.boxHeight*0.5f));

		GUI.Box(titleContainer, title, this.infoStyle);

		// The container name goes right of the arrow and toggle. With defaults x = 15 + 30 + 3 +
		// 16 + 3 + 16 + 3 = 86, in a 150x30 box level with the icon.
		Rect containerNameRect = new Rect(this.distanceToLine + this.boxWidth + this.arrowDistance + 16 + this.containerNameDistance + 16 + this.toggleDistance, this.height*0.5f - this.boxHeight*0.5f, 150, this.boxHeight);
		if(isConnectedObjectCondition())
		{
			GUI.Box(containerNameRect, ((WbMissionCondition)this.connectedObject).name, this.containerNameStyle);
		}
		else if(isConnectedObjectSubmission())
		{
			GUI.Box(containerNameRect, ((WbSubMission)this.connectedObject).name, this.containerNameStyle);

			// Profit and XP go 70 px right of the title and 10 px higher. With defaults that is
			// (115, 35) for profit and (115, 45) for XP.
			Rect profitRect = new Rect(titleContainer);
			profitRect.x += 70;
			profitRect.y -= 10;

			int profit = ((WbSubMission)this.connectedObject).profit;
			int xp = ((WbSubMission)this.connectedObject).experience;

			string profitText = WbMissionEditorKeyString.CURRENCY + ": ";
			// A positive profit gets a "+" and the mission colour, while a negative one keeps its
			// own minus sign and gets the submission colour. At zero the style keeps whichever
			// colour it last had.
			if(profit > 0)
			{
				this.infoProfitStyle.normal.textColor = WbMissionEditorColors.missionColor;
				profitText += "+";
			}
			if(profit < 0)
			{
				infoProfitStyle.normal.textColor = WbMissionEditorColors.submissionColor;
				profitText += "";
			}
			string xpText = "XP: " + xp;

			profitText += profit;
			GUI.Box(profitRect, profitText, this.infoProfitStyle);
			profitRect.y += 10;
			GUI.Box(profitRect, xpText, this.infoXPStyle);

			// The price box sits another 80 px right at the profit row's height, with defaults at
			// (195, 35) and 80x25.
			profitRect.x += 80;
			profitRect.y -= 10;
			profitRect.width = 80;
			profitRect.height = 25;

			int bulk = 0;
			int cargo = 0;
			// getOverallPrice fills cargo and bulk through the ref parameters and returns the sum.
			// The breakdown is only used for the hover tooltip.
			int pricesum = ((WbSubMission)this.connectedObject).getOverallPrice (ref cargo, ref bulk);
			string priceText = "Cargo:\t"+cargo+"\nBulk:\t"+bulk+"\n__________\nSum: "+pricesum+"\n";

			GUI.Box(profitRect, "To Pay:\n"+pricesum+" "+WbMissionEditorKeyString.CURRENCY, this.infoPriceStyle);
			// The tooltip is shown or closed only on Repaint, and only while no inspector window
			// is open. Any other non-layout event closes it, keyed by the submission id.
			if(current.type == EventType.repaint)
			{
				if(WbMissionEditorInspector.window == null || WbMissionEditorInspector.window.close)
				{
					if(profitRect.Contains(Event.current.mousePosition))
					{
						WbEditorGUI.Tooltip(priceText);
					}
					else
					{
						WbEditorGUI.TooltipClose (((WbSubMission)this.connectedObject).submissionId);
					}
				}
			}
			else if(current.type != EventType.layout && current.type != EventType.repaint)
			{
				WbEditorGUI.TooltipClose (((WbSubMission)this.connectedObject).submissionId);
			}
		}

		// Reserves the row's height in the automatic layout. The enclosing BeginVertical in the
		// parent's drawChildConditions gets its height from this, which places the next sibling
		// below.
		GUILayout.Space(this.height);

		// Simple mode shows 50x20 image buttons on hover. With defaults the same-level button is
		// at x = 67 + 16 + 10 = 93 and the child button at 143, both centred on y = 30.
		if(!window.advancedMode && mouseOverRect.Contains(current.mousePosition))
		{
			Rect addSameLevelRect = new Rect(enabledRect.x + enabledRect.width + 10, this.height*0.5f - 10, 50, 20);
			Rect addChildRect = new Rect(enabledRect.x + enabledRect.width + 60, this.height*0.5f - 10, 50, 20);

			if(isConnectedObjectCondition())
			{
				// The child-action button sits under the child-condition button, 20 px lower.
				Rect addActionRect = new Rect(enabledRect.x + enabledRect.width + 60, this.height*0.5f - 10 + 20, 50, 20);

				// buttonTexture is shared by all these buttons, so it is recoloured before each
				// one is drawn.
				buttonTexture.SetPixel(0, 0, WbMissionEditorColors.conditionColor);
				buttonTexture.Apply();

				if(GUI.Button(addSameLevelRect, new GUIContent(addTexture, "Add Condition (Same Level)"), this.buttonStyle))
				{
					Action<Type> action = type => { window.addCondition(this.parent, type, this.getIndex () + 1); };
					// The popup position is converted to screen space by adding the window origin
					// and removing the vertical scroll offset, then moved 30 px right and down
					// from the pointer.
					WbMissionEditorConditionWindow.open(action, window.position.x + current.mousePosition.x + 30, window.position.y - window.scrollPosition.y + current.mousePosition.y + 30, true, 300, 600);
				}

				buttonTexture.SetPixel(0, 0, WbMissionEditorColors.conditionColor);
				buttonTexture.Apply();

				if(GUI.Button(addChildRect, new GUIContent(addChildTexture, "Add Child Condition"), this.buttonStyle))
				{
					Action<Type> action = type => { window.addCondition(this, type, this.getIndex () + 1); };
					WbMissionEditorConditionWindow.open(action, window.position.x + current.mousePosition.x + 30, window.position.y - window.scrollPosition.y + current.mousePosition.y + 30, true, 300, 600);
				}

				buttonTexture.SetPixel(0, 0, WbMissionEditorColors.actionColor);
				buttonTexture.Apply();
				
				if(GUI.Button(addActionRect, new GUIContent(addChildTexture, "Add Child Action"), this.buttonStyle))
				{
					Action<Type> action = type => { window.addAction(this, type, -1);};
					WbMissionEditorActionWindow.open(action, window.position.x + current.mousePosition.x + 30, window.position.y - window.scrollPosition.y + current.mousePosition.y + 30, true, 300, 600);
				}
			}
			else if(isConnectedObjectAction())
			{
				buttonTexture.SetPixel(0, 0, WbMissionEditorColors.actionColor);
				buttonTexture.Apply();

				if(GUI.Button(addSameLevelRect, new GUIContent(addTexture, "Add Action (Same Level)"), this.buttonStyle))
				{
					Action<Type> action = type => { window.addAction(this.parent, type, this.getIndex () + 1); };
					WbMissionEditorActionWindow.open(action, window.position.x + current.mousePosition.x + 30, window.position.y - window.scrollPosition.y + current.mousePosition.y + 30, true, 300, 600);
				}
			}
			else if(isConnectedObjectSubmission())
			{
				Rect addSubmissionRect = new Rect(enabledRect.x + enabledRect.width + 10, this.height*0.5f - 10 + 20, 50, 20);

				buttonTexture.SetPixel(0, 0, WbMissionEditorColors.submissionColor);
				buttonTexture.Apply();

				if(GUI.Button(addSameLevelRect, new GUIContent(addTexture, "Add Submission (Same Level)"), this.buttonStyle))
				{
					window.addSubmission(this.getIndex () + 1);
				}

				buttonTexture.SetPixel(0, 0, WbMissionEditorColors.conditionColor);
				buttonTexture.Apply();

				if(GUI.Button(addChildRect, new GUIContent(addChildTexture, "Add Child Condition"), this.buttonStyle))
				{
					Action<Type> action = type => { window.addCondition(this, type, this.getIndex () + 1); };
					WbMissionEditorConditionWindow.open(action, window.position.x + current.mousePosition.x + 30, window.position.y - window.scrollPosition.y + current.mousePosition.y + 30, true, 300, 600);
				}

				// The final-stage button appears only under the last submission, and only while
				// the window has no final-stage object.
				if(isLast && window.finalStageGo == null)
				{
					buttonTexture.SetPixel(0, 0, WbMissionEditorColors.finalStage);
					buttonTexture.Apply();
					if(GUI.Button(addSubmissionRect, new GUIContent(addTexture, "Add Final Stage (Same Level)"), this.buttonStyle))
					{
						window.addFinalStage();
					}
				}
			}
		}

		// The first group is closed and an identical one reopened, so the event handling below
		// again uses row-relative mouse coordinates.
		GUI.EndGroup();

		GUI.BeginGroup(rect);

		// The upper half of the row means "drop above or into the parent", and the lower half
		// means "drop onto this node".
		bool topOfBox = false;
		if(current.mousePosition.y < this.height*0.5f)
		{
			topOfBox = true;
		}

		// A left mouse-down always records the drag start, even when it hits neither the icon nor
		// the arrow.
		if (current.type == EventType.MouseDown && current.button == 0)
		{
			this.dragStartPoint = current.mousePosition;

			// clicked on box -> opend inspector
			if(boxRect.Contains(current.mousePosition))
			{
				// Each node kind opens the inspector popup for its own component type, next to the
				// pointer. A final stage only selects its GameObject in the editor.
				if(isConnectedObjectCondition())
				{
					WbMissionEditorInspector.open((WbMissionCondition)this.connectedObject, this, this.window, title, window.position.x + current.mousePosition.x + 30, window.position.y + current.mousePosition.y - window.scrollPosition.y + 30, 400, 700);
				}
				else if(isConnectedObjectAction())
				{
					WbMissionEditorInspector.open((WbMissionAction)this.connectedObject, this, this.window, title, window.position.x + current.mousePosition.x + 30, window.position.y - window.scrollPosition.y + current.mousePosition.y + 30, 400, 700);
				}
				else if(isConnectedObjectSubmission())
				{
					WbMissionEditorInspector.open((WbSubMission)this.connectedObject, this, this.window, title, window.position.x + current.mousePosition.x + 30, window.position.y - window.scrollPosition.y + current.mousePosition.y + 30, 400, 700);
				}
				else if(isConnectedObjectFinalStage())
				{
					UnityEditor.Selection.activeGameObject = this.connectedGameObject;
				}
				// Consuming the event keeps other controls and rows from handling the same click.
				current.Use ();
			}

			// clicked on size icon
			if(expandRect.Contains(current.mousePosition))
			{
				// Collapses or expands the children. drawChildConditions reads this flag.
				this.drawChildren = !this.drawChildren;
				current.Use ();
			}
		}
		// right click on node
		else if(current.type == EventType.ContextClick && boxRect.Contains(current.mousePosition))
		{
			GenericMenu menu = new GenericMenu();

			menu.AddItem (new GUIContent ("Delete"), false, contextMenuCallback, WbMissionEditorNodeAction.Delete);
			menu.AddItem (new GUIContent ("Add Condition"), false, contextMenuCallback, WbMissionEditorNodeAction.AddCondition);
			menu.AddItem (new GUIContent ("Add Action"), false, contextMenuCallback, WbMissionEditorNodeAction.AddAction);

			if(Application.isPlaying)
			{
				menu.AddItem (new GUIContent ("Set to Done"), false, contextMenuCallback, WbMissionEditorNodeAction.SetToDone);
			}

			if(window.debug)
			{
				menu.AddSeparator ("#####Debug#####");
				menu.AddItem (new GUIContent ("Select Node"), false, contextMenuCallback, WbMissionEditorNodeAction.SelectNode);
				menu.AddItem (new GUIContent ("Select Connected"), false, contextMenuCallback, WbMissionEditorNodeAction.SelectConnected);
			}

			menu.ShowAsContext ();
			current.Use ();
		}

		if(current.type == EventType.MouseDrag)
		{
			// drag start
			if(mouseOverRect.Contains(current.mousePosition) && Vector2.Distance(this.dragStartPoint, current.mousePosition) > 20)
			{
				// dragging -> sorting
				DragAndDrop.PrepareStartDrag();
				DragAndDrop.StartDrag ("Dragging Node");
				// The dragged node itself goes into objectReferences. On drop, draggedObjects[0]
				// is that node and is passed to window.sortNodes.
				DragAndDrop.SetGenericData("ConnectedObject", this.connectedObject);
				DragAndDrop.visualMode = DragAndDropVisualMode.Move;
				DragAndDrop.objectReferences = new UnityEngine.Object[]{this};
			}
		}
		else if(current.type == EventType.DragUpdated)
		{
			if(mouseOverRect.Contains(current.mousePosition))
			{
				// Setting a visual mode during DragUpdated signals that this row accepts the drop,
				// so DragPerform is sent to it.
				DragAndDrop.visualMode = DragAndDropVisualMode.Move;
			}
		}
		else if(current.type == EventType.DragPerform)
		{
			// A drop carries either a "type" entry, which means a new condition or action should
			// be created, or only objectReferences, which means a node move or an asset drop.
			if(mouseOverRect.Contains(current.mousePosition))
			{
				//get type of queued node
				Type type = null;
				// The "type" generic data is read first. Only when it is absent are the dropped
				// objects examined as assets.
				object typeData = DragAndDrop.GetGenericData("type");
				UnityEngine.Object[] draggedObjects = DragAndDrop.objectReferences;
				if(typeData != null)
				{
					type = (Type)typeData;
				}
				else
				{
					// add if object from Assets are dropped
					WbMissionEditorNode targetNode = null;
					// In the upper half the target is the parent, which stays null for a top-level
					// row. In the lower half it is this node.
					if(topOfBox)
					{
						if(this.parent != null)
						{
							targetNode = this.parent;
						}
					}
					else
					{
						targetNode = this;
					}

					// add to target node above or to same node below
					if(targetNode != null && targetNode.isConnectedObjectCondition())
					{
						// get all dragged objects
						UnityEngine.Object[] droppedObjects = DragAndDrop.objectReferences;
						
						// is only one GameObject at top level?
						PrefabType prefabType = PrefabUtility.GetPrefabType(DragAndDrop.objectReferences[0]);
						if(prefabType == PrefabType.PrefabInstance)
						{
							// check for type to get common behaviour
							foreach(UnityEngine.Object o in droppedObjects)
							{
								GameObject go = (GameObject)o;
								WbCargoObject cargo = go.GetComponent<WbCargoObject>();
								if(cargo != null)
								{
								}
							}
						}
						else if(prefabType == PrefabType.ModelPrefab)
						{
							// Dialog for user choice, dynamically set or statically load
							if(EditorUtility.DisplayDialog ("Type of Object", "Type of Object(s)\nDynamic: Must be placed by User to defined position\nStatic: Will be loaded on defined position" ,"Dynamic", "Static"))
							{
								// dynamic
								Debug.Log("Condition Set Object --> To be added");
							}
							else
							{
								// static
								WbActionLoadObject loadObject = (WbActionLoadObject)window.addAction(targetNode, typeof(WbActionLoadObject), -1);
								foreach(UnityEngine.Object o in droppedObjects)
								{
									Transform[] childTransforms = ((GameObject)o).GetComponentsInChildren<Transform>();
									// The list is recreated for each dropped object, so duplicate
									// prefab sources are skipped within one dropped object but not
									// across several.
									List<UnityEngine.Object> addedPrefabs = new List<UnityEngine.Object>();

									foreach (Transform child in childTransforms)
									{
										GameObject childGo = child.gameObject;
										PrefabType childPrefabType = PrefabUtility.GetPrefabType(childGo);
										// Children that are themselves prefab instances are
										// skipped. Only model-prefab children are added to the
										// load action.
										if(childPrefabType == PrefabType.PrefabInstance)
										{
											// this is the prefab instance we are looking for
											continue;
										}
										else if(childPrefabType == PrefabType.ModelPrefab)
										{
											// this is one specific GameObject we have to load
											UnityEngine.Object source = PrefabUtility.GetPrefabObject(childGo);

											if(addedPrefabs.Contains(source))
											{
												continue;
											}
											addedPrefabs.Add (source);

											loadObject.addObjects(new GameObject[]{childGo});
										}
										// wrong type
										else if(childPrefabType == PrefabType.DisconnectedPrefabInstance)
										{
											Debug.Log("The Prefab Connection is lost. This isn#t handled right by now.");
										}
									}
								}
							}

						}

						// PrepareStartDrag clears the drag data, so the drop is not processed
						// again as a move.
						DragAndDrop.PrepareStartDrag();
					}
				}

				if(topOfBox)
				{
					// above target
					if(type != null)
					{
						if(type.IsSubclassOf(typeof(WbMissionCondition)))
						{
							if(this.parent != null)
							{
								window.addCondition(this.parent, type, -1);
								DragAndDrop.PrepareStartDrag();
							}
						}
						else if(type.IsSubclassOf(typeof(WbMissionAction)))
						{
							if(this.parent != null)
							{
								window.addAction(this.parent, type, -1);
								DragAndDrop.PrepareStartDrag();
							}
						}
					}
					else
					{
						// draggedObjects was read before any PrepareStartDrag call, so sortNodes
						// still gets the first dropped object. true selects placement relative to
						// the upper half.
						window.sortNodes(draggedObjects[0], this, true);
					}
				}
				else 
				{
					// sort above or below this node
					if(type != null)
					{
						// In the lower half, a new condition or action becomes a child of this
						// node.
						if(type.IsSubclassOf(typeof(WbMissionCondition)))
						{
							window.addCondition(this, type, -1);
							DragAndDrop.PrepareStartDrag();
						}
						else if(type.IsSubclassOf(typeof(WbMissionAction)))
						{
							window.addAction(this, type, -1);
							DragAndDrop.PrepareStartDrag();
						}
					}
					else
					{
						window.sortNodes(draggedObjects[0], this, false);
					}
				}

				// The drag data is cleared and the event consumed for every drop that landed on
				// this row, whichever branch handled it.
				DragAndDrop.PrepareStartDrag();
				current.Use();
			}
		}
		else if(current.type == EventType.DragExited)
		{
			// DragExited is consumed so no other row reacts to the ended drag.
			current.Use();
		}

		GUI.EndGroup();

		// This runs after EndGroup, so rect and mousePosition are back in window coordinates here.
		// During any move drag, the hovered row shows a line at its top or bottom edge to mark the
		// drop spot.
		if(current.type == EventType.repaint && DragAndDrop.visualMode == DragAndDropVisualMode.Move)
		{
			if(rect.Contains(current.mousePosition))
			{
				if(current.mousePosition.y < y + this.height*0.5f)
				{
					float lineX = this.x;
					// For the first child the top indicator starts at the parent's x, so it
					// reaches back to the parent's connector.
					if(isFirst && this.parent != null)
					{
						lineX = this.parent.x;
					}

					Rect dragHereLineRect = new Rect(lineX, this.y, this.width, this.lineStrength);
					GUI.Box(dragHereLineRect, string.Empty, dragDropSortStyle);
				}
				else
				{
					Rect dragHereLineRect = new Rect(this.x, this.y + this.height, this.width, this.lineStrength);
					GUI.Box(dragHereLineRect, string.Empty, dragDropSortStyle);
				}
			}
		}

		// Rows for WbConditionWaitForConditions draw a curve from themselves to each awaited
		// condition row anywhere in the hierarchy, 200 px right of this row's x.
		if(this.connectedObject.GetType() == typeof(WbConditionWaitForConditions))
		{
			WbConditionWaitForConditions cond = (WbConditionWaitForConditions)this.connectedObject;
			
			int count = 0;
			float lastOffset = 0;
			foreach(WbMissionCondition c in cond.waitConditions)
			{
				if(c == null)
				{
					continue;
				}

				// Awaited conditions without a row, for example inside collapsed branches whose
				// rows were never built, get no curve.
				WbMissionEditorNode childNode = WbMissionEditorMissionHierarchy.findNodeOfObject(c);
				if(childNode != null)
				{
					bool downwards = this.y > childNode.y;
					float yStartValue = this.y + this.height * 0.5f;
					float yEndValue = childNode.y + childNode.height * 0.5f;
					// The curve bulges further right the farther apart the rows are. With
					// defaults, a target two rows away (dy = 120) gives 120 / 60 * 7 = 14 px.
					float offset = WbMath.Abs(yEndValue-yStartValue)/60*7;
					Vector3 tangentStart = new Vector3(this.x + 200, this.y + this.height * 0.5f, 0);
					Vector3 tangentEnd = new Vector3(this.x + 200, childNode.y + childNode.height * 0.5f, 0);
					// The curve's control points sit 20 px toward the other end vertically, so it
					// leaves and enters horizontally before turning.
					Vector3 startBezierPoint = new Vector3(this.x + 200 + offset, this.y + this.height * 0.5f + (downwards ? -20 : 20), 0);
					Vector3 endBezierPoint = new Vector3(this.x + 200 + offset, childNode.y + childNode.height * 0.5f + (downwards ? 20 : -20), 0);

					Handles.DrawBezier(tangentStart, tangentEnd, startBezierPoint, endBezierPoint, WbMissionEditorColors.submissionColor, null, 2);
					Color previousColor = Handles.color;
					Handles.color = WbMissionEditorColors.submissionColor;
					// A small disc marks the awaited condition's end of the curve. Handles.color
					// is restored afterwards because it is global.
					Handles.DrawSolidDisc(tangentEnd, -Vector3.forward, 3);
					Handles.color = previousColor;
					
					lastOffset+=offset + 2;
					
					count++;
				}
			}
		}
	}

	/// <summary>
	/// Matches the cached actionNodes and conditionNodes against the given lists, draws actions
	/// first and then conditions, each in its own horizontal/vertical layout block, and recurses
	/// into each condition's actions and childConditions. Nodes are created or replaced only on
	/// Repaint, the last event of a frame, so the layout calls made during Layout and Repaint of
	/// one frame stay the same.
	/// </summary>
	public void drawChildConditions(List<WbMissionAction> actions, List<WbMissionCondition> conditions, bool isLast = false, float xOffset = 0)
	{
		// When the list shrinks, the trailing cached rows are dropped without being destroyed. For
		// example, 5 cached and 3 conditions gives RemoveRange(3, 2).
		if(conditions.Count < this.conditionNodes.Count)
		{
			if(conditions.Count == 0)
			{
				this.conditionNodes.Clear();
			}
			else
			{
				int diff = this.conditionNodes.Count - conditions.Count;
				this.conditionNodes.RemoveRange(conditions.Count, diff);
			}
		}

		// draw actions
		if(actions != null)
		{
			if(actions.Count < this.actionNodes.Count)
			{
				if(actions.Count == 0)
				{
					this.actionNodes.Clear();
				}
				else
				{
					int diff1 = this.actionNodes.Count - actions.Count;
					this.actionNodes.RemoveRange(actions.Count, diff1);
				}
			}

			for(int a = 0; a < actions.Count; a++)
			{
				WbMissionAction action = actions[a];

				// Outside play mode each action gets one onEditorUpdate call per repaint.
				if(Event.current.type == EventType.Repaint && action != null && !Application.isPlaying)
				{
					action.onEditorUpdate();
				}

				if(this.actionNodes.Count > a)
				{
					WbMissionEditorNode actionNode = this.actionNodes[a];
					if(actionNode != null)
					{
						// UnityEngine.Object equality treats a destroyed object as null. A row
						// whose object was destroyed therefore fails this check and the next one,
						// and lands in the last branch.
						if (actionNode.connectedObject == action)
						{
							if(this.drawChildren)
							{
								EditorGUILayout.BeginHorizontal();
								
								Rect childContainer = EditorGUILayout.BeginVertical();

								float x = 0;
								if(actionNode.parent != null)
								{
									WbMissionEditorNode parentNode = actionNode.parent;
									// The child's vertical line sits under the middle of the
									// parent's icon, which is parent.x + 15 + 15 = parent.x + 30
									// with defaults.
									x = parentNode.x + parentNode.distanceToLine + parentNode.boxWidth*0.5f;
								}
								else
								{
									GUI.Box(new Rect(this.x + this.width - 10, this.y, 10, 10), string.Empty);
								}
								
								actionNode.x = x;
								// BeginVertical reports a zero rect outside Repaint, so y keeps
								// its last real value instead of jumping to 0.
								if(childContainer.y != 0)
								{
									actionNode.y = childContainer.y;
								}
								
								// An action counts as last only when no conditions follow, because
								// the conditions continue the same vertical line.
								bool isLastAction = (conditions.Count == 0 && a == actions.Count - 1);
								bool isFirstAction = (a == 0);

								// Fills the gap between the previous sibling's bottom edge and
								// this row's top with a vertical line segment.
								if(a > 0)
								{
									WbMissionEditorNode lastNode = this.actionNodes[a-1];
									Rect actionLineRect = new Rect(x, lastNode.y + lastNode.height, actionNode.lineStrength,
									                               childContainer.y - (lastNode.y + lastNode.height));
									GUI.Box(actionLineRect, string.Empty, actionNode.lineStyle);
								}
								
								actionNode.draw(this.level + 1, isLastAction, isFirstAction);
								
								EditorGUILayout.EndVertical();
								
								// Reserves horizontal width so the horizontal block is as wide as
								// the indented row.
								GUILayout.Space(x + actionNode.width + distanceToLine);
								EditorGUILayout.EndHorizontal();
							}
						}
						else if(actionNode.connectedObject != null)
						{
							// A cached row that points at a different live object is replaced in
							// place with a new row for the action now at this index.
							if(Event.current.type == EventType.Repaint)
							{
								this.actionNodes.RemoveAt(a);
								// The title is the action's full type name with "WbAction"
								// removed, run through SplitCamelCase.
								WbMissionEditorNode newNode = createNode(WbMissionEditorTextManager.SplitCamelCase(action.GetType().ToString().Replace("WbAction", string.Empty)), action, this.window, this);
								// When the hierarchy instance's WbEditor flag is false, the
								// component is hidden from the Inspector and its transform is made
								// non-editable, so it is edited only through this tool.
								if(!WbMissionEditorMissionHierarchy.instance.WbEditor)
								{
									action.hideFlags |= HideFlags.HideInInspector;
									action.transform.hideFlags |= HideFlags.HideInInspector | HideFlags.NotEditable;
								}
								this.actionNodes.Insert(a, newNode);
							}
						}
						else if(actionNode.connectedObject == null)
						{
							// The node is a ScriptableObject, so it is destroyed explicitly rather
							// than only dropped from the list.
							GameObject.DestroyImmediate(this.actionNodes[a]);
							this.actionNodes.RemoveAt(a);
						}
					}
				}
				else if(this.actionNodes.Count == a)
				{
					if(Event.current.type == EventType.Repaint)
					{
						if(action != null)
						{
							WbMissionEditorNode newNode = createNode(WbMissionEditorTextManager.SplitCamelCase(action.GetType().ToString().Replace("WbAction", string.Empty)), action, this.window, this);
							if(!WbMissionEditorMissionHierarchy.instance.WbEditor)
							{
								action.hideFlags |= HideFlags.HideInInspector;
								action.transform.hideFlags |= HideFlags.HideInInspector | HideFlags.NotEditable;
							}
							this.actionNodes.Add(newNode);
						}
					}
				}
			}
		}
		else
		{
			this.actionNodes.Clear();
		}

		for(int i = 0; i < conditions.Count; i++)
		{
			WbMissionCondition condition = conditions[i];
			
			// Outside play mode each condition gets one onEditorUpdate call per repaint.
			if(Event.current.type == EventType.Repaint && !Application.isPlaying && condition != null)
			{
				condition.onEditorUpdate();
			}
			
			if(this.conditionNodes.Count > i)
			{
				WbMissionEditorNode conditionNode = this.conditionNodes[i];
				if(conditionNode != null)
				{
					if (conditionNode.connectedObject == condition)
					{
						if(this.drawChildren)
						{
							// draw conditions
							GUILayoutUtility.GetLastRect();
							
							EditorGUILayout.BeginHorizontal();
							
							Rect childContainer = EditorGUILayout.BeginVertical();

							float x = 0;
							if(conditionNode.parent != null)
							{
								WbMissionEditorNode parentNode = conditionNode.parent;
								x = parentNode.x + parentNode.distanceToLine + parentNode.boxWidth*0.5f;
							}
							else
							{
								GUI.Box(new Rect(this.x + this.width - 10, this.y, 10, 10), string.Empty);
							}

							conditionNode.x = x;
							if(childContainer.y != 0)
							{
								conditionNode.y = childContainer.y;
							}

							// Unlike actions, the last condition is simply the last item in its
							// list.
							bool isLastCondition = i == conditions.Count-1;
							bool isFirstCondition = (i == 0);

							// draw line between nodes
							if(i > 0)
							{
								WbMissionEditorNode lastNode = this.conditionNodes[i-1];
								Rect conditionLineRect = new Rect(x, lastNode.y + lastNode.height, conditionNode.lineStrength,
								                                  childContainer.y - (lastNode.y + lastNode.height));
								GUI.Box(conditionLineRect, string.Empty, conditionNode.lineStyle);
							}
							else if(this.actionNodes != null && this.actionNodes.Count > 0)
							{
								// draw line between last action and conditions
								WbMissionEditorNode lastNode = this.actionNodes[this.actionNodes.Count - 1];
								Rect conditionLineRect = new Rect(x, lastNode.y + lastNode.height, conditionNode.lineStrength,
								                                  childContainer.y - (lastNode.y + lastNode.height));
								GUI.Box(conditionLineRect, string.Empty, conditionNode.lineStyle);
							}

							conditionNode.draw(this.level + 1, isLastCondition, isFirstCondition);
							EditorGUILayout.EndVertical();
							
							GUILayout.Space(x + conditionNode.width + distanceToLine);
							EditorGUILayout.EndHorizontal();
							// The recursion runs after this row's horizontal block is closed, so
							// the grandchildren are laid out below it. isLastCondition is passed
							// as the child's isLast.
							conditionNode.drawChildConditions(condition.actions, condition.childConditions, isLastCondition, xOffset);
						}
					}
					else if(Event.current.type == EventType.Repaint)
					{
						// rebuild node at same position
						this.conditionNodes.RemoveAt(i);
						WbMissionEditorNode newNode = createNode(WbMissionEditorTextManager.SplitCamelCase(condition.GetType().ToString().Replace("WbCondition", string.Empty)), condition, this.window, this);
						if(!WbMissionEditorMissionHierarchy.instance.WbEditor)
						{
							condition.hideFlags |= HideFlags.HideInInspector;
							condition.transform.hideFlags |= HideFlags.HideInInspector | HideFlags.NotEditable;
						}
						this.conditionNodes.Insert(i, newNode);
					}
				}
			}
			else if(this.conditionNodes.Count == i && Event.current.type == EventType.Repaint)
			{
				WbMissionEditorNode newNode = createNode(WbMissionEditorTextManager.SplitCamelCase(condition.GetType().ToString().Replace("WbCondition", string.Empty)), condition, this.window, this);
				if(!WbMissionEditorMissionHierarchy.instance.WbEditor)
				{
					condition.hideFlags |= HideFlags.HideInInspector;
					condition.transform.hideFlags |= HideFlags.HideInInspector | HideFlags.NotEditable;
				}
				this.conditionNodes.Add(newNode);
			}
		}
	}

	/// <summary>
	/// GenericMenu passes back the userData object given to AddItem, which is cast to the enum
	/// again here.
	/// </summary>
	public void contextMenuCallback(object action)
	{
		window.nodeAction(this, (WbMissionEditorNodeAction)action);
	}

	/// <summary>
	/// Factory for every node. It creates the instance, runs init and then registers the node in
	/// window.allNodes, so init's type checks apply here too.
	/// </summary>
	public static WbMissionEditorNode createNode(string title, UnityEngine.Object connectedObject, WbMissionEditorMissionHierarchy window, WbMissionEditorNode parent = null, bool drawChildren = true)
	{
		WbMissionEditorNode node;
		node = ScriptableObject.CreateInstance(typeof(WbMissionEditorNode)) as WbMissionEditorNode;
		node.init (connectedObject, window, title, parent, drawChildren);
		window.allNodes.AddIfNotContained(node);
		return node;
	}

	/// <summary>
	/// Submissions report their conditions, and conditions their childConditions. Actions and final
	/// stages always return false, so they never show the expand arrow.
	/// </summary>
	public bool hasChildConditions()
	{
		if(this.isConnectedObjectSubmission())
		{
			return ((WbSubMission)this.connectedObject).conditions.Count > 0;
		}
		else if(this.isConnectedObjectCondition())
		{
			return ((WbMissionCondition)this.connectedObject).childConditions.Count > 0;
		}
		return false;
	}

	/// <summary>
	/// This and the next three checks compare nodeType, which init fixed, so they stay cheap and
	/// never inspect the object again.
	/// </summary>
	public bool isConnectedObjectSubmission()
	{
		if(this.nodeType == WbMissionEditorNodeType.Submission)
		{
			return true;
		}
		return false;
	}

	public bool isConnectedObjectCondition()
	{
		if(this.nodeType == WbMissionEditorNodeType.Condition)
		{
			return true;
		}
		return false;
	}

	public bool isConnectedObjectAction()
	{
		if(this.nodeType == WbMissionEditorNodeType.Action)
		{
			return true;
		}
		return false;
	}

	public bool isConnectedObjectFinalStage()
	{
		if(this.nodeType == WbMissionEditorNodeType.FinalStage)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the position within the list the object belongs to, which callers turn into an
	/// insertion point with + 1. For example, the third condition of a submission returns 2, so a
	/// same-level add goes to index 3. It returns -1 for final stages, rows without a parent,
	/// mismatched parent kinds or objects not found.
	/// </summary>
	public int getIndex()
	{
		if(this.isConnectedObjectSubmission())
		{
			WbSubMission sub = (WbSubMission)this.connectedObject;
			// Submissions are found through their mission's subMissions list, not through the
			// parent node.
			return sub.mission.subMissions.IndexOf(sub);
		}
		else if(this.isConnectedObjectCondition())
		{
			if(this.parent != null)
			{
				WbMissionCondition condition = (WbMissionCondition)this.connectedObject;
				if(this.parent.isConnectedObjectSubmission())
				{
					return ((WbSubMission)this.parent.connectedObject).conditions.IndexOf(condition);
				}
				else if(this.parent.isConnectedObjectCondition())
				{
					return ((WbMissionCondition)this.parent.connectedObject).childConditions.IndexOf(condition);
				}
			}
		}
		else if(this.isConnectedObjectAction())
		{
			if(this.parent != null)
			{
				WbMissionAction action = (WbMissionAction)this.connectedObject;
				if(this.parent.isConnectedObjectCondition())
				{
					// Actions are only looked up under condition parents. Any other parent leaves
					// the result at -1.
					return ((WbMissionCondition)this.parent.connectedObject).actions.IndexOf(action);
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Linear lookup by name. It returns null both for an unknown name and for a value stored as
	/// null.
	/// </summary>
	public object getDataObject(string fieldName)
	{
		int index = this.fieldNames.IndexOf(fieldName);
		if(index != -1)
		{
			return fieldData[index];
		}

		return null;
	}

	/// <summary>
	/// Overwrites an existing entry or appends a new pair to both lists together, which keeps the
	/// two lists the same length and aligned.
	/// </summary>
	public void setDataObject(string fieldName, object data)
	{
		int index = this.fieldNames.IndexOf(fieldName);
		if(index != -1)
		{
			this.fieldData[index] = data;
		}
		else
		{
			this.fieldNames.Add(fieldName);
			this.fieldData.Add(data);
		}
	}
}
