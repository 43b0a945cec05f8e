/*
 * Provides an editor window for a mission scene object. It draws the mission as a vertical chain
 * of submission nodes, each with its nested conditions and actions, plus an optional final stage.
 * Users add, delete, reorder and copy these parts. The window can also export the mission to a
 * .wbm file and load one back. OnEnable and hookToMission bind the window to a WbMission in the
 * scene, and OnGUI redraws it on every call. Saving runs saveXML, then createMissionData, then the
 * per-submission, per-condition and per-action builders and the mesh builders. loadXML reverses
 * this path through WbMissionData.createMission.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Only one window is tracked, through the static instance field. Most state lives in instance
/// fields, and it is read back by static helpers such as findNodeOfObject.
/// </summary>
public class WbMissionEditorMissionHierarchy : EditorWindow
{
	/// <summary>
	/// Assigned by open() every time, and by OnEnable when still null. closeMission, loadXML and
	/// findNodeOfObject dereference it, so the window must have been opened or enabled first.
	/// </summary>
	public static WbMissionEditorMissionHierarchy instance;
	/// <summary>
	/// Found in the scene or instantiated from a prefab by initSceneHelper, then parented under
	/// missionGo.
	/// </summary>
	public WbMissionEditorSceneHelper sceneHelper;
	
	/// <summary>
	/// The second MenuItem argument marks the item as not a validator, and the third orders "Open"
	/// before "Close" in the menu.
	/// </summary>
	[MenuItem("Mission Editor/Open", false, 1)]
	public static void menuCreateNewMission()
	{
		open();
	}
	
	[MenuItem("Mission Editor/Close", false, 2)]
	public static void closeMission()
	{
		// Every WbMissionEditorInspector found gets close set to true before closeWindow is called
		// on it, so each inspector closes along with the hierarchy window.
		instance.Close();
		
		WbMissionEditorInspector[] inspectors = FindObjectsOfType<WbMissionEditorInspector>();
		foreach(WbMissionEditorInspector inspector in inspectors) {
			inspector.close = true;
			inspector.closeWindow();
		}
	}
	
	/// <summary>
	/// Returns a constant false, so each `!WbEditor` branch runs. The gated menu entries (Open
	/// File, Load Final Stage Meshes, advanced mode, Debug, Compatibility) are never added, and
	/// mission objects get hide flags.
	/// </summary>
	public bool WbEditor {
		get {
			return false;
		}
	}
	
	public static void open()
	{
		// GetWindow returns the existing window or creates one, and instance is overwritten with
		// it each time.
		instance = (WbMissionEditorMissionHierarchy)EditorWindow.GetWindow (typeof(WbMissionEditorMissionHierarchy));
		instance.title = "Mission Editor";
		instance.wantsMouseMove = true;
		// Looks for a scene mission only when none is bound yet. FindObjectOfType returns the
		// first active one it finds, or null.
		if(instance.mission == null) {
			instance.mission = FindObjectOfType(typeof(WbMission)) as WbMission;
			if(instance.mission != null) {
				instance.missionGo = instance.mission.gameObject;
			}
		}
		instance.Show();

		// Storing the scene path lets OnGUI notice a scene switch and call hookToMission once per
		// change.
		instance.currentScene = EditorApplication.currentScene;
		instance.initSceneHelper();
	}
	
	private WbMission mission;
	private GameObject missionGo;
	private WbMissionPrefabHelper prefabHelper;
	
	/// <summary>
	/// Edited only through the settings slider, which clamps it to the range 15 to 200.
	/// </summary>
	public float distanceToLine = 15f;

	/// <summary>
	/// Filled lazily by init with every subclass of WbMissionCondition. conditionTypesOptions holds
	/// their names at matching indexes.
	/// </summary>
	private List<Type> conditionTypes = new List<Type>();
	private string[] conditionTypesOptions;
	/// <summary>
	/// sortNodes copies scrollPosition into savedScrollPosition before a drop. OnGUI then reapplies
	/// it until the redrawn view keeps it, and clears it afterwards.
	/// </summary>
	public Vector2 scrollPosition = Vector2.zero;
	public Vector2 savedScrollPosition = Vector2.zero;

	/// <summary>
	/// initalized makes init run its body once. recreate is set from the Debug menu and consumed by
	/// the next OnGUI call, which clears the submission nodes and rebuilds the styles.
	/// </summary>
	private bool initalized = false, recreate = false;
	
	/// <summary>
	/// Folder for the auto-save path used by saveXML when no path is given. The file becomes
	/// Missions/&lt;missionId&gt;.wbm under the streaming assets folder.
	/// </summary>
	private string savePath = Application.streamingAssetsPath + Path.DirectorySeparatorChar + "Missions";
	/// <summary>
	/// Stays empty until "Export Mission to..." returns a path. While it is empty, "Export Mission"
	/// is shown disabled.
	/// </summary>
	private string lastSavePath = string.Empty;
	private string loadPath = Application.streamingAssetsPath + Path.DirectorySeparatorChar + "Missions";

	public bool hasMouse = false;
	private bool showSettings = false;
	
	private WbConstructionKitActivator constructionKitActivator;
	private bool showStageActivator = true;
	private Vector2 stageActivatorScrollPos = Vector2.zero;
	
	/// <summary>
	/// Every node object the window knows of. findNodeOfObject searches it and drops destroyed
	/// entries, and hookToMission replaces it with all nodes found in memory.
	/// </summary>
	public List<WbMissionEditorNode> allNodes = new List<WbMissionEditorNode>();
	/// <summary>
	/// Entry i is meant to mirror mission.subMissions[i]. OnGUI creates, replaces and trims entries
	/// to keep that pairing.
	/// </summary>
	private List<WbMissionEditorNode> submissionNodes = new List<WbMissionEditorNode>();
	/// <summary>
	/// Node for finalStageGo. OnGUI creates it once finalStageGo is known, and deleteMission and
	/// nodeAction clear it.
	/// </summary>
	private WbMissionEditorNode finalStage;
	public GameObject finalStageGo;
	
	private List<UnityEngine.Object> hotkeyObjects = new List<UnityEngine.Object>();
	
	public bool debug = false;
	public  bool advancedMode = false;

	public GameObject map;
	private string mapPath = "Map/EditorMap";
	public bool showMap = false;
	
	/// <summary>
	/// Set after deletes and drag-and-drop moves. OnGUI counts calls in hookOnNextFrameCount and
	/// runs hookToMission once the count reaches 10 on an event that is not Layout.
	/// </summary>
	public bool hookOnNextFrame = false;
	public int hookOnNextFrameCount = 0;
	public int scrollCount = 0;
	
	private string currentScene = string.Empty;
		
	/// <summary>
	/// The two path meshes placed beside the construction site by createSiteWays. They are hidden
	/// in the hierarchy and found again by the names SiteWay1 and SiteWay2.
	/// </summary>
	public GameObject siteWayOne, siteWayTwo;
	private string siteWayPath = "SiteWays/SiteWay02_1m_Out";
	private float siteWayHeight = 0.02f;
	private GUIStyle missionBoxStyle, finalStateStyle, headingStyle, menuStyle, menuRectStyle, tooltipStyle;
	public GUIStyle infoProfitStyle, infoXPStyle, infoPriceStyle;
	/// <summary>
	/// 1x1 placeholders that WbMissionEditorResourceManager.getIcon replaces by ref with the icon
	/// textures.
	/// </summary>
	private Texture2D missionBoxTexture = new Texture2D(1,1);
	private Texture2D finalStateTexture = new Texture2D(1,1);
	
	private bool wbEditor = false;
	/// <summary>
	/// Drive the "Compiling" notification: compilingCount counts OnGUI calls, and
	/// compilingPointCount is the number of dots, from 1 to 3.
	/// </summary>
	private int compilingCount = 0;
	private string compilingText = "Compiling";
	private int compilingPointCount = 1;

	/// <summary>
	/// Reset to zero by setIDs at each save and used as running counters for the generated ids.
	/// </summary>
	private int submissionSaveCount;
	private int conditionSaveCount;
	private int actionSaveCount;

	/// <summary>
	/// Builds every GUIStyle from GUI.skin and EditorStyles, so it has to run inside an OnGUI call.
	/// OnGUI calls it whenever one of its checked styles or the mission texture is null.
	/// </summary>
	public void setupGuiStyle()
	{
		missionBoxStyle = new GUIStyle (GUI.skin.button);
		WbMissionEditorResourceManager.getIcon(ref missionBoxTexture, "WbMission.png");
		missionBoxStyle.normal.background = missionBoxTexture;
		// A negative top overflow draws the background 2 pixels lower than the box's rect.
		missionBoxStyle.overflow.top = -2;

		finalStateStyle = new GUIStyle (GUI.skin.button);
		WbMissionEditorResourceManager.getIcon(ref finalStateTexture, "WbFinalStage.png");
		finalStateStyle.normal.background = finalStateTexture;
		finalStateStyle.overflow.top = -2;
		
		headingStyle = new GUIStyle(EditorStyles.whiteLargeLabel);
		headingStyle.fixedHeight = 25f;
		
		menuStyle = new GUIStyle(EditorStyles.toolbarDropDown);
		menuStyle.normal.textColor = Color.white;
		// Menu text is white by default and switched to black when Application.HasProLicense() is
		// false.
		if(!Application.HasProLicense()) {
			menuStyle.normal.textColor = Color.black;
		}
		menuStyle.fontSize = 11;
		menuStyle.stretchWidth = false;
		
		menuRectStyle = new GUIStyle();
		menuRectStyle.stretchWidth = false;
		
		tooltipStyle = new GUIStyle(GUI.skin.label);
		tooltipStyle.normal.textColor = Color.white;

		// The three info styles share padding, font size and alignment and differ in colour. OnGUI
		// later recolours infoProfitStyle by the sign of the profit total. Only the price style
		// wraps, because its text holds a line break.
		infoProfitStyle = new GUIStyle (GUI.skin.box);
		infoProfitStyle.padding = new RectOffset(3, 3, 0, 0);
		infoProfitStyle.normal.background = null;
		infoProfitStyle.fontSize = 9;
		infoProfitStyle.alignment = TextAnchor.MiddleLeft;
		infoProfitStyle.normal.textColor = WbMissionEditorColors.missionColor;
		infoProfitStyle.wordWrap = false;
		
		infoXPStyle = new GUIStyle (GUI.skin.box);
		infoXPStyle.padding = new RectOffset(3, 3, 0, 0);
		infoXPStyle.normal.background = null;
		infoXPStyle.fontSize = 9;
		infoXPStyle.alignment = TextAnchor.MiddleLeft;
		infoXPStyle.normal.textColor = WbMissionEditorColors.actionColor;
		infoXPStyle.wordWrap = false;
		
		infoPriceStyle = new GUIStyle (GUI.skin.box);
		infoPriceStyle.padding = new RectOffset(3, 3, 0, 0);
		infoPriceStyle.normal.background = null;
		infoPriceStyle.fontSize = 9;
		infoPriceStyle.alignment = TextAnchor.MiddleLeft;
		infoPriceStyle.normal.textColor = WbMissionEditorColors.submissionColor;
		infoPriceStyle.wordWrap = true;
	}
	
	/// <summary>
	/// Runs its body at most once per window object. It also reuses an already filled
	/// conditionTypes list and only rebuilds the name array from it.
	/// </summary>
	private void init()
	{
		if(initalized) {
			return;
		}
		
		if(conditionTypes.Count == 0) {
			conditionTypes = WbMissionEditorHelper.getAllInheritTypes(typeof(WbMissionCondition), false, null);
		}
		
		conditionTypesOptions = new string[conditionTypes.Count];
		for (int i = 0; i < conditionTypesOptions.Length; i++)
		{
			conditionTypesOptions[i] = conditionTypes[i].ToString();
		}
		
		initalized = true;
	}

	/// <summary>
	/// Runs whenever the window object is enabled. It binds the instance to the scene mission and
	/// the construction kit activator. In edit mode it also ensures a prefab helper exists and
	/// builds the scene helper. Finally it resets the mission transform to the origin, since
	/// saveXML refuses to save a moved mission.
	/// </summary>
	public void OnEnable()
	{
		if (instance == null) {
			instance = this;
		}
		
		if(instance.mission == null) {
			instance.mission = FindObjectOfType(typeof(WbMission)) as WbMission;
			if(instance.mission != null) {
				instance.missionGo = instance.mission.gameObject;
			}
		}
		
		if (constructionKitActivator == null) {
			constructionKitActivator = FindObjectOfType<WbConstructionKitActivator>();
		}
				
		if(missionGo != null) {
			if(!Application.isPlaying) {
				if(instance.prefabHelper == null) {
					instance.prefabHelper = missionGo.GetOrAddComponent<WbMissionPrefabHelper>();
				}
				// WbMissionPrefabHelper.instance is only filled when empty, so a helper registered
				// earlier keeps priority.
				if(WbMissionPrefabHelper.instance == null) {
					WbMissionPrefabHelper.instance = instance.prefabHelper;
				}
			}
			
			initSceneHelper();
			
			if(!Application.isPlaying) {
				// The transform is marked not editable before it is reset, so the Inspector cannot
				// move the mission root afterwards.
				missionGo.transform.hideFlags |= HideFlags.NotEditable;
				missionGo.transform.position = Vector3.zero;
				missionGo.transform.rotation = Quaternion.identity;
				missionGo.transform.localScale = Vector3.one;
				
				// Any WbTransformLocker left on the mission root is destroyed here after the
				// reset. createNewMission adds one for new missions.
				if(!WbEditor) {
					WbTransformLocker transformLocker = missionGo.GetComponent<WbTransformLocker>();
					if(transformLocker != null) {
						DestroyImmediate(transformLocker);
					}
				}
				
				if(mission != null && mission.earthLogicParent != null) {
					if(!WbEditor) {
						// Assigning the flags replaces them, hiding the earth logic object from
						// hierarchy and inspector and locking it. The other branch only clears
						// those three bits.
						mission.earthLogicParent.gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
					} else {
						mission.earthLogicParent.gameObject.hideFlags &= ~(HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable);
					}
					
					// With renew false, only site ways whose references are missing get rebuilt.
					createSiteWays(false);
				}
			}
		}
	}

	/// <summary>
	/// Steps run in a fixed order. First an early return while compiling, then a rehook after a
	/// scene change, then styles and init, then a deferred hook. After those come the menu bar and
	/// the scrollable node chain, then the buttons and mouse handling, then the overlay panels,
	/// tooltip and scroll restore. A final Repaint keeps the window redrawing continuously.
	/// </summary>
	public void OnGUI()
	{
		if(EditorApplication.isCompiling) {
			// Each call while compiling adds one to the counter, and at 300 the dot count steps 1,
			// 2, 3 and back to 1. The notification therefore cycles "Compiling." to
			// "Compiling...", and the early return skips all other drawing.
			if(compilingCount == 300) {
				compilingPointCount++;
				if(compilingPointCount > 3) {
					compilingPointCount = 1;
				}
				compilingCount = 0;
			} else {
				compilingCount++;
			}

			string text = compilingText;
			for (int i = 0; i < compilingPointCount; i++)
			{
				text += ".";
			}
			
			ShowNotification(new GUIContent(text, string.Empty));
			Repaint();
			return;
		}
		
		// Compares through instance rather than this, so a scene change rebinds whichever window
		// is stored in the static field.
		if(instance.currentScene != EditorApplication.currentScene) {
			instance.hookToMission();
			instance.currentScene = EditorApplication.currentScene;
		}
		
		if(missionBoxStyle == null || missionBoxTexture == null || infoPriceStyle == null) {
			setupGuiStyle();
		}
		
		Event current = Event.current;
		
		Vector2 mousePos = current.mousePosition;

		init();

		if(hookOnNextFrame) {
			// The node lists are only rebuilt during Layout events further down. The deferred hook
			// therefore waits at least 10 calls and then fires on a non-Layout event, resetting
			// both flag and counter.
			if(current.type != EventType.Layout && hookOnNextFrameCount >= 10) {
				hookToMission();
				hookOnNextFrame = false;
				hookOnNextFrameCount = 0;
			} else {
				hookOnNextFrameCount++;
			}
		}
		
		Rect menuRect = DrawMenu();
		
		if(recreate) {
			Debug.Log("recreate");
			submissionNodes.Clear();
			setupGuiStyle();
			recreate = false;
		}

		// A 25-pixel strip under the menu. Its rect is reused at the end of OnGUI to draw the
		// hovered control's tooltip.
		Rect rect = EditorGUILayout.BeginVertical();
		GUILayout.Space(25);
		EditorGUILayout.EndVertical();

		scrollPosition = EditorGUILayout.BeginScrollView (scrollPosition);

		Rect workArea = EditorGUILayout.BeginVertical(GUILayout.ExpandHeight(true));
		// Fills the scroll content area with the hierarchy background colour before anything is
		// drawn on it.
		WbEditorSplitter.Splitter(workArea, WbMissionEditorColors.hierarchyBackground);

		if (mission != null && mission.subMissions != null) {

			// Edit mode only: the prefab helper is added on demand here as well, in case OnEnable
			// ran before a mission existed.
			if (instance.prefabHelper == null && !Application.isPlaying) {
				instance.prefabHelper = missionGo.GetOrAddComponent<WbMissionPrefabHelper>();
				if(WbMissionPrefabHelper.instance == null) {
					WbMissionPrefabHelper.instance = instance.prefabHelper;
				}
			}
			
			EditorGUILayout.Space();
			EditorGUILayout.BeginHorizontal();
			
			GUILayout.Space(10);
			Rect missionRect = EditorGUILayout.BeginVertical();
			GUILayout.Space(30);
			// The layout group reserves 30 pixels of height, and the mission box is then drawn at
			// a fixed 90 x 30 size at that position.
			missionRect.width = 90;
			missionRect.height = 30;
			GUI.Box(missionRect, string.Empty, missionBoxStyle);
			EditorGUILayout.EndVertical();

			// The totals box sits 110 pixels right of the mission box and is 23 pixels wider, 113
			// in all.
			Rect infoRect = new Rect(missionRect);
			infoRect.x += 110;
			infoRect.width += 23;
			
			int profitSum = 0, experienceSum = 0;

			// Removes destroyed or null entries in place. The index only advances when an entry is
			// kept, so consecutive nulls are all removed.
			for (int i = 0; i < mission.subMissions.Count;)
			{
				if (mission.subMissions[i] == null) {
					mission.subMissions.RemoveAt(i);
					continue;
				}
				i++;
			}

			foreach(WbSubMission submission in mission.subMissions)
			{
				profitSum += submission.profit;
				experienceSum += submission.experience;
			}
			
			// A positive total gets a leading "+" and the mission colour. A negative total gets
			// the submission colour and its own minus sign from the int. Zero keeps whatever
			// colour was set last. For example, profits 300 and -100 give "Total <CURRENCY>:
			// +200".
			string infoText = "Total " + WbMissionEditorKeyString.CURRENCY + ": ";

		    if (profitSum > 0)
            {
                infoProfitStyle.normal.textColor = WbMissionEditorColors.missionColor;
                infoText += "+";
            }
		
			if (profitSum < 0)
            {
                infoProfitStyle.normal.textColor = WbMissionEditorColors.submissionColor;
                infoText += string.Empty;
            }
			
			string infoXP = "Total XP: " + experienceSum;
			infoText += profitSum;
			GUI.Box(infoRect, infoText, infoProfitStyle);
			// The XP line reuses the same rect 10 pixels lower and drops the last tooltip entry.
			infoRect.y += 10;
			GUI.Box(infoRect, infoXP, infoXPStyle);
			
			// The price box moves another 110 pixels right and ends up 5 pixels below the mission
			// box top.
			infoRect.x += 110;
			infoRect.y -= 5;
			
			int cargoPrice = default(int);
			int bulkPrice = default(int);
			// getOverallPrice fills cargoPrice and bulkPrice by ref and returns the figure shown
			// as "To Pay". The tooltip lists all three.
			int price = mission.getOverallPrice(ref cargoPrice, ref bulkPrice, false);
			GUI.Box(infoRect, "To Pay:\n" + price + " " + WbMissionEditorKeyString.CURRENCY, infoPriceStyle);
			
			string tooltip = "Cargo:\t" + cargoPrice + "\nBulk:\t" + bulkPrice + "\n__________\nSum: " + price + "\n ";
			// The tooltip opens only during Repaint while the mouse is over the price box. Every
			// other event closes it.
			if (current.type == EventType.Repaint && infoRect.Contains(Event.current.mousePosition))
			{
				WbEditorGUI.Tooltip(tooltip);
			}
			else
			{
				WbEditorGUI.TooltipClose(tooltip);
			}
			
			// A left click on the mission box opens the inspector at a 400 x 700 size. Its
			// position is window position plus mouse position plus 30, with the vertical scroll
			// subtracted. Use() marks the event as used, so the click-anywhere handler below sees
			// EventType.Used and does not close the new inspector.
			if(current.type == EventType.MouseDown && current.button == 0 && missionRect.Contains(current.mousePosition)) {
				WbMissionEditorInspector.open(mission, null, instance, "Mission", instance.position.x + mousePos.x + 30, instance.position.y - instance.scrollPosition.y + mousePos.y + 30, 400, 700);
				current.Use();
			}
			
			EditorGUILayout.EndHorizontal();
			
			// Shrinks the node list when submissions were removed, and clears it entirely when
			// none remain.
			if(mission.subMissions.Count < submissionNodes.Count) {
				if(mission.subMissions.Count == 0) {
					submissionNodes.Clear();
				} else {
					int countToRemove = submissionNodes.Count - mission.subMissions.Count;
				
					submissionNodes.RemoveRange(mission.subMissions.Count - 1, countToRemove);
				}
			}
			
			// The connecting line and each node sit 55 pixels right of the group's left edge.
			float sideSpace = 55f;
			float lineX = 0f;
			for (int i = 0; i < mission.subMissions.Count; i++)
			{
				WbSubMission submission = mission.subMissions[i];
				
				// There are three cases. If the node at i exists and points at this submission, it
				// is drawn. If it points elsewhere, for example after a reorder, it is replaced
				// with a new node that keeps its drawChildren state. If no node exists at i yet,
				// one is created. Node objects are created or replaced only during Layout, so
				// Layout and the following events see the same controls.
				if(submissionNodes.Count > i) {
					WbMissionEditorNode node = submissionNodes[i];
					
					if(node != null) {
						if(node.connectedObject == submission) {
							
							if(i > 0) {
								GUILayout.Space(50);
							}
							
							Rect subRect = EditorGUILayout.BeginVertical();
							sideSpace = 55f;
							lineX = subRect.x + sideSpace;

							node.x = lineX;
							
							// The rect is a placeholder during the Layout event and reports y as
							// 0. The node therefore keeps the y from the last real event.
							if(subRect.y != 0) {
								node.y = subRect.y;
							}
							
							// Only the last submission counts as final, and only while no final
							// stage node exists. When a final stage exists, it ends the chain
							// instead.
							bool finalSubmission = (i == mission.subMissions.Count - 1) && finalStage == null;
							bool isFirstSubmission = (i == 0);
							
							if(i > 0) {
								WbMissionEditorNode previousNode = submissionNodes[i - 1];
								
								// Draws a vertical connector from the bottom of the previous node
								// to the top of this group. For example, a previous node at y 100
								// with height 40 and this group at y 190 give a line from 140 with
								// height 50.
								Rect line = new Rect(lineX, previousNode.y + previousNode.height, node.lineStrength, subRect.y - (previousNode.y + previousNode.height));
								GUI.Box(line, string.Empty, node.lineStyle);
							}
							
							node.draw(0, finalSubmission, isFirstSubmission);
							
							EditorGUILayout.EndVertical();
							// Child conditions are drawn after the node's group closes, indented
							// by sideSpace.
							node.drawChildConditions(null, submission.conditions, false, sideSpace);
							
						} else {
							if (Event.current.type == EventType.Layout) {
								bool drawChilds = submissionNodes[i].drawChildren;
								allNodes.Remove(submissionNodes[i]);
								DestroyImmediate(submissionNodes[i]);
								submissionNodes.RemoveAt(i);
								
								WbMissionEditorNode newNode = WbMissionEditorNode.createNode("SubMission", submission, this, null, drawChilds);
								submissionNodes.Insert(i, newNode);
							}
						}
					}
				} else if(submissionNodes.Count == i) {
					if (Event.current.type == EventType.Layout) {
						WbMissionEditorNode node = WbMissionEditorNode.createNode("SubMission", submission, this, null, true);
						submissionNodes.Add(node);
					}
				}
			}
			
			// The final stage node is built once from finalStageGo. A new final stage object is
			// only displayed from this point on.
			if(finalStageGo != null && finalStage == null) {
				finalStage = WbMissionEditorNode.createNode("FinalStage", finalStageGo, this, null, true);
			}
			
			if(finalStage != null) {
				GUILayout.Space(50);
				Rect subRect = EditorGUILayout.BeginVertical();
				sideSpace = 55f;
				lineX = subRect.x + sideSpace;
				
				// Connects the final stage to the last submission node, using the same gap formula
				// as between submissions.
				if(this.submissionNodes.Count > 0) {
					WbMissionEditorNode previousNode = this.submissionNodes[this.submissionNodes.Count - 1];
					
					Rect line = new Rect(lineX, previousNode.y + previousNode.height, finalStage.lineStrength, subRect.y - (previousNode.y + previousNode.height));
					GUI.Box(line, string.Empty, finalStage.lineStyle);
				}
				
				finalStage.x = lineX;
				
				if(subRect.y != 0) {
					finalStage.y = subRect.y;
				}
				
				finalStage.draw(0, true, false);
				EditorGUILayout.EndVertical();
			}
		} else {
			// Without a mission, the node list, final stage object and final stage node are
			// dropped. GUID connections are cleared and the node destroyed only in edit mode, not
			// while entering or in play mode.
			if(submissionNodes.Count > 0) {
				submissionNodes.Clear();
				finalStageGo = null;
				
				if(!Application.isPlaying && !EditorApplication.isPlayingOrWillChangePlaymode) {
					if(WbMissionPrefabHelper.instance != null) {
						WbMissionPrefabHelper.clearGuidConnections();
					}
					
					if(finalStage != null) {
						DestroyImmediate(finalStage);
						finalStage = null;
					}
				}
			}
		}
		EditorGUILayout.EndVertical();

		EditorGUILayout.EndScrollView();
			
		EditorGUILayout.Space();

		if(missionGo != null && mission != null) {
			EditorGUILayout.BeginHorizontal ();
			if(WbEditorGUI.ButtonUnexpanded("Add\nStage")) {
				addSubmission();
			}
			if(WbEditorGUI.ButtonUnexpanded("Add\nFinalStage")) {
				addFinalStage();
			}
			if(WbEditorGUI.ButtonUnexpanded("Open Condition &\nAction Window")) {
				// Both windows are opened without a callback, unlike nodeAction, which passes one
				// that adds the picked type to a node.
				WbMissionEditorConditionWindow.open(null, 0, 0, false, 300, 600);
				WbMissionEditorActionWindow.open(null, 0, 0, false, 300, 600);
			}
			WbEditorGUI.TextArea("Tip: Hold ALT-Key and drag Submission to copy it.");
	
			EditorGUILayout.EndHorizontal ();
		}
		
		EditorGUILayout.Space();
		
		// Inside OnGUI, Screen.width and Screen.height describe this window, so the rect covers
		// the whole window. A left click anywhere closes the main inspector and every loaded
		// inspector. Any other event focuses an already open inspector.
		Rect scrollViewRect = new Rect(0, 0, Screen.width, Screen.height);
		
		if(scrollViewRect.Contains(current.mousePosition)) {
			hasMouse = true;
			if(current.type == EventType.MouseDown) {
				if(current.button == 0) {
					if(WbMissionEditorInspector.window != null) {
						WbMissionEditorInspector.window.close = true;
						WbMissionEditorInspector.window.closeWindow();
					}	

					WbMissionEditorInspector[] inspectors = Resources.FindObjectsOfTypeAll<WbMissionEditorInspector>();
					foreach(WbMissionEditorInspector inspector in inspectors) {
						inspector.close = true;
						inspector.closeWindow();
					}
				}
			} else {
				if(WbMissionEditorInspector.window != null) {
					EditorWindow.FocusWindowIfItsOpen(typeof(WbMissionEditorInspector));
				}
			}
		
		} else {
			hasMouse = false;
		}
		
		// Both panels are drawn after the main layout so they appear on top of the node chain.
		DrawSettingsWindow();
		DrawStageWindow(menuRect.height + rect.height);
		
		rect.x += 10;
		// GUI.tooltip holds the tooltip of the hovered control, such as the stage buttons' texts,
		// and is printed into the reserved strip under the menu.
		GUI.Label (rect, GUI.tooltip, tooltipStyle);
		rect.x += 400;
		
		// While a saved position exists, every tenth call checks it. If scrollPosition differs,
		// the saved value is reapplied. Once they match, the saved value is cleared and the check
		// stops.
		if(savedScrollPosition != Vector2.zero) {
			if(scrollCount == 10) {
				if(savedScrollPosition != Vector2.zero && scrollPosition != savedScrollPosition) {
					scrollPosition = savedScrollPosition;
				} else {
					savedScrollPosition = Vector2.zero;
				}
				
				scrollCount = 0;
			} else {
				scrollCount++;
			}
		}
		// Forces continuous redraws, which the compile animation, the deferred hook counter and
		// the scroll restore rely on to advance.
		Repaint();	
	}
	
	/// <summary>
	/// When enabled from the Settings menu, shows a small 120 x 45 window near the bottom right
	/// with the distanceToLine slider. BeginWindows and EndWindows are required around
	/// GUILayout.Window in an EditorWindow.
	/// </summary>
	public void DrawSettingsWindow()
	{
		if (showSettings) {
			BeginWindows ();
			
			GUILayout.Window(0, new Rect(Screen.width - 220, Screen.height - 75, 120, 45), delegate(int id) {
				distanceToLine = EditorGUILayout.Slider(string.Empty, distanceToLine, 15f, 200f);
			}, "Space");
			
			EndWindows ();
		}
	}
	
	/// <summary>
	/// Draws a panel at the top right that lists the stages of constructionKitActivator, with
	/// buttons to activate, delete and add stages. Its height grows with the stage count. Three
	/// stages give (3 + 2) × 20 + 70 = 170 pixels, and none give 1 × 20 + 40 = 60, capped at the
	/// window height minus 125.
	/// </summary>
	public void DrawStageWindow(float menuWidth)
	{
		if (constructionKitActivator != null) {
			int stageCount = constructionKitActivator.stages.Count;
			float width = 140f;
			float height = 70f;
			
			int heightMultiplier = stageCount + 2;
			if (stageCount == 0) {
				height = 40f;
				heightMultiplier = 1;
			}
			
			float offsetY = 50f, offsetX = 20f, stageButtonHeight = heightMultiplier * 20 + height;
			if (stageButtonHeight > Screen.height - 125) {
				stageButtonHeight = Screen.height - 125;
			}
			
			Rect rect = new Rect(Screen.width - width - offsetX, offsetY, width, stageButtonHeight);

			WbEditorSplitter.Splitter(rect, WbMissionEditorColors.hierarchyBackground);
			GUILayout.BeginArea(rect);
			showStageActivator = WbEditorGUI.BeginFrameBox("Activate Stage", showStageActivator);
	
			if(showStageActivator) {
				if(stageCount > 0) {
					if (GUILayout.Button(new GUIContent("Deactivate All", "Deactivate all Stages."))) {
						constructionKitActivator.hideStages();
					}
					
					EditorGUILayout.Space();
					
					stageActivatorScrollPos = EditorGUILayout.BeginScrollView(stageActivatorScrollPos);
					
					for (int i = 0; i < stageCount; i++) {
						// The last stage is labelled "Final", and the others "Stage 1", "Stage 2"
						// and so on.
						string stageName = (i == stageCount - 1) ? "Final" : "Stage " + (i + 1);
						
						using (new WbEditorGUIHorizontalBlock()) {
							if (GUILayout.Button(new GUIContent(stageName, "Activate " + stageName + "."))) {
								constructionKitActivator.loadStage(i);
							}
						
		                    if (GUILayout.Button(new GUIContent(string.Empty, "Delete " + stageName + "."), WbEditorStyles.RecycleBinStyle))
                            {
                                bool delete = true;
		                        // A confirmation is asked for only when the stage object has
		                        // children. An empty stage is removed at once.
		                        if (constructionKitActivator.stages[i].transform.childCount > 0)
		                        {
		                            delete = EditorUtility.DisplayDialog("Delete Stage"
                                                                    , "Do you really want to delete '" + stageName + "' with all child objects?"
                                                                    , "Yes"
                                                                    , "No");
		                        }
		                        
                                if (delete)
                                    constructionKitActivator.removeStage(i);
                            }
						}
					}
					
					EditorGUILayout.EndScrollView();
					
					EditorGUILayout.Space();
				}
				
				if (GUILayout.Button(new GUIContent("Add new Stage", "Add new Stage to Bottom of List."))) {
					constructionKitActivator.addStage(null);
				}
			}
			WbEditorGUI.EndFrameBox(showStageActivator);
			GUILayout.EndArea();
		}
	}

	/// <summary>
	/// Builds the toolbar row and returns its rect. Each menu button sits in its own vertical
	/// group, so its rect can anchor the dropdown 20 pixels below. Menu callbacks run later,
	/// outside this method.
	/// </summary>
	private Rect DrawMenu()
	{
		Rect horizontalRect = EditorGUILayout.BeginHorizontal();
		WbEditorSplitter.Splitter(horizontalRect, WbMissionEditorColors.hierarchyBackground);
		Rect fileRect = EditorGUILayout.BeginVertical(menuRectStyle);
		if(GUILayout.Button("File", menuStyle)) {
			GenericMenu genericMenu = new GenericMenu();

			if(WbEditor) {
				genericMenu.AddItem(new GUIContent("Open File..."), false, () => {
					loadXML();
				});
			}

			// With WbEditor false, this saves to lastSavePath and is enabled only after a path has
			// been chosen.
			addMenuEntry(genericMenu, "Export Mission", () => {
				if(WbEditor) {
					saveXML();
				} else {
					saveXML(lastSavePath);
				}
			}, WbEditor || lastSavePath.Length > 0);
			
			addMenuEntry(genericMenu, "Export Mission to...", () => {
				// SaveFilePanel returns an empty string on cancel. That overwrites lastSavePath
				// and disables "Export Mission" again.
				lastSavePath = EditorUtility.SaveFilePanel("Save Mission", lastSavePath, "mission", "wbm");
				if(lastSavePath.Length > 0) {
					saveXML(lastSavePath);
				}
			}, mission != null);
			
			if(WbEditor) {
				genericMenu.AddItem(new GUIContent("Load Final Stage Meshes..."), false, () => {
					string path = EditorUtility.OpenFilePanel("Open Mission", Application.streamingAssetsPath, "wbm");
					if(path.Length > 0) {
						WbMissionData missionFile = new WbMissionData();
						missionFile.Open(path);
						WbMissionData missionData = missionFile.GetData<WbMissionData>();
						missionFile.Close();
						missionData.PathToMissionDataFile = path;
						missionData.loadFinalStage();
					}
				});
			}
			
			genericMenu.DropDown(new Rect(fileRect.x, fileRect.y + 20, 0, 0));
		}
		EditorGUILayout.EndVertical();
		
		Rect missionRect = EditorGUILayout.BeginVertical(menuRectStyle);
		if(GUILayout.Button("Mission", menuStyle)) {
			GenericMenu genericMenu = new GenericMenu();
			genericMenu.AddItem(new GUIContent("New Mission"), false, () => {
				WbMissionEditorNewMissionWindow.open();
			});
			addMenuEntry(genericMenu, "Delete Mission", () => {
				deleteMission();
			}, mission != null);
			
			genericMenu.AddSeparator(string.Empty);
			
			// Saves a copy to _Temp/<missionId>.wbm under the project's Assets folder. The mod
			// exporter window opens only if saveXML reports success.
			addMenuEntry(genericMenu, "Publish to Steam", () => {
				string tempPath = Application.dataPath + Path.DirectorySeparatorChar + "_Temp" + Path.DirectorySeparatorChar;
				string path = tempPath + mission.missionId + ".wbm";
				if (!Directory.Exists(tempPath)) {
					Directory.CreateDirectory(tempPath);
				}
				
				if(saveXML(path)) {
					WbModExporterWindow.open(path, WbModExporterWindowModType.Mission, mission.headline, string.Empty);
				}
			}, mission != null);
			
			genericMenu.DropDown(new Rect(missionRect.x, missionRect.y + 20, 0, 0));
		}
		EditorGUILayout.EndVertical();
		
		Rect settingsRect = EditorGUILayout.BeginVertical(menuRectStyle);
		if(GUILayout.Button("Settings", menuStyle)) {
			GenericMenu genericMenu = new GenericMenu();
			
			genericMenu.AddItem(new GUIContent(showSettings ? "Hide Settings" : "Show Settings"), showSettings, () => {
				showSettings = !showSettings;
			});
			
			if(WbEditor) {
				genericMenu.AddItem(new GUIContent(advancedMode ? "Disable Advanced Mode" : "Enable Advanced Mode"), advancedMode, () => {
					advancedMode = !advancedMode;
				});
			}
			
			// Showing the map instantiates the Resources prefab once and hides it in the
			// hierarchy. Hiding destroys it, so the destroyed reference compares as null and the
			// next show instantiates it again.
			genericMenu.AddItem(new GUIContent(showMap ? "Hide Map" : "Show Map"), false, () => {
				showMap = !showMap;
				if(showMap) {
					if(map == null) {
						GameObject newMap = Resources.Load(mapPath) as GameObject;
						if(newMap != null) {
							map = Instantiate(newMap) as GameObject;
							map.hideFlags |= HideFlags.HideInHierarchy;
						}
					}
				} else {
					if(map != null) {
						DestroyImmediate(map);
					}
				}
			});
			
			genericMenu.DropDown(new Rect(settingsRect.x, settingsRect.y + 20, 0, 0));
		}
		EditorGUILayout.EndVertical();
		
		if(WbEditor) {
			Rect debugRect = EditorGUILayout.BeginVertical(menuRectStyle);
			if(GUILayout.Button("Debug", menuStyle)) {
				GenericMenu genericMenu = new GenericMenu();
				// These debug entries are added only when WbEditor is true.
				genericMenu.AddItem(new GUIContent("Hook to Mission"), false, () => {
					hookToMission();
				});
				genericMenu.AddItem(new GUIContent("Recreate Style"), false, () => {
					recreate = true;
				});
				genericMenu.AddItem(new GUIContent("Select Window"), false, () => {
					Selection.activeObject = this;
				});
				genericMenu.AddItem(new GUIContent(debug ? "Disable Debug Draw" : "Enable Debug Draw"), debug, () => {
					debug = !debug;
				});
				genericMenu.AddItem(new GUIContent("Renew SideWays"), false, () => {
					createSiteWays(true);
				});
				
				genericMenu.DropDown(new Rect(debugRect.x, debugRect.y + 20, 0, 0));
			}
			EditorGUILayout.EndVertical();
			
			Rect compabilityRect = EditorGUILayout.BeginVertical(menuRectStyle);
			if(GUILayout.Button("Compatibility", menuStyle)) {
				GenericMenu genericMenu = new GenericMenu();
				genericMenu.AddItem(new GUIContent("Make Mission compatible"), false, () => {
					makeMissionCompatible();
				});
				
				genericMenu.DropDown(new Rect(compabilityRect.x, compabilityRect.y + 20, 0, 0));
			}
			EditorGUILayout.EndVertical();
		}
		
		EditorGUILayout.BeginVertical(menuRectStyle);
		// Always available, so users can rebind the window after the scene was changed outside it.
		if(GUILayout.Button("Hook to Mission", menuStyle)) {
			hookToMission();
		}
		EditorGUILayout.EndVertical();
		
		Rect aboutRect = EditorGUILayout.BeginVertical(menuRectStyle);
		if(GUILayout.Button("About", menuStyle)) {
			GenericMenu genericMenu = new GenericMenu();
			
		
			addMenuEntry(genericMenu, "Documentation (German)", () => {
				Application.OpenURL("https://docs.example/mission-editor/german");
			}, true);
			
			addMenuEntry(genericMenu, "Documentation (English)", () => {
				Application.OpenURL("https://docs.example/mission-editor/english");
			}, true);
			
			addMenuEntry(genericMenu, "Check for Updates", () => {
				WbEditorCoroutine.start(WbMissionEditorUpdateChecker.checkForUpdate(true));
			}, true);
			
			addMenuEntry(genericMenu, "Changelog", () => {
				WbEditorCoroutine.start(WbMissionEditorUpdateChecker.checkForUpdate(true));
			}, true);
			
			// Display-only entry: disabled, with the version formatted to two decimals, so 1.5
			// shows as "v1.50".
			addMenuEntry(genericMenu, "Version: v" + WbMissionEditorUpdateChecker.currentVersion.ToString("0.00"), null, false);

			genericMenu.DropDown(new Rect(aboutRect.x, aboutRect.y + 20, 0, 0));
		}
		EditorGUILayout.EndVertical();
		
		EditorGUILayout.EndHorizontal();
		
		return horizontalRect;
	}
	
	/// <summary>
	/// A disabled entry is still listed, greyed out, so menus keep the same layout whether or not a
	/// mission exists.
	/// </summary>
	public void addMenuEntry(GenericMenu genericMenu, string name, GenericMenu.MenuFunction func, bool enabled = true)
	{
		if(enabled) {
			genericMenu.AddItem(new GUIContent(name), false, func);
		} else {
			genericMenu.AddDisabledItem(new GUIContent(name));
		}
	}
	
	/// <summary>
	/// Asks for confirmation only when a mission exists and showDialog is true. It closes the
	/// inspector before the objects it may show are destroyed. It then removes the mission object,
	/// the final stage object and every WbMissionEditorNode in memory, and clears the node lists.
	/// </summary>
	public void deleteMission(bool showDialog = true)
	{
		if (mission != null && showDialog && !EditorUtility.DisplayDialog(WbMissionEditorTextManager.getText("deleteMissionDialogTitle"), WbMissionEditorTextManager.getText("deleteMissionDialogMessage"), WbMissionEditorTextManager.getText("ok"), WbMissionEditorTextManager.getText("cancel"))) {
			return;
		}
		
		if(WbMissionEditorInspector.window != null) {
			WbMissionEditorInspector.window.closeWindow();
		}
		
		WbMissionPrefabHelper.clearGuidConnections();
		hotkeyObjects.Clear();
		DestroyImmediate(missionGo);
		mission = null;
		finalStage = null;
		DestroyImmediate(finalStageGo);
		finalStageGo = null;
		submissionNodes.Clear();
		
		WbMissionEditorNode[] nodes = Resources.FindObjectsOfTypeAll<WbMissionEditorNode>();
		for (int i = 0; i < nodes.Length; i++)
		{
			DestroyImmediate(nodes[i]);
		}
		
		allNodes.Clear();
	}

	/// <summary>
	/// the digging terrain prefab of a site size in Resources, empty for none, null if the size is not supported
	/// </summary>
	public static string getDiggingTerrainName(WbConstructionSiteSize missionSize)
	{
		string resourcesName;
		if (missionSize == WbConstructionSiteSize._20X20) {
			resourcesName = "DiggingTerrain_2x2";

		} else if (missionSize == WbConstructionSiteSize._10X25) {
			resourcesName = "DiggingTerrain_1x25";

		} else if (missionSize == WbConstructionSiteSize._20X30) {
			resourcesName = "DiggingTerrain_3x2";

		} else if (missionSize == WbConstructionSiteSize._30X50) {
			resourcesName = "DiggingTerrain_3x5";

		} else if (missionSize == WbConstructionSiteSize._40X40) {
			resourcesName = "DiggingTerrain_4x4";

		} else if (missionSize == WbConstructionSiteSize.Steam) {
			resourcesName = "DiggingTerrain_Steam";

		} else if (missionSize == WbConstructionSiteSize.Bridge) {
			resourcesName = "DiggingTerrain_Bridge";

		} else if (missionSize == WbConstructionSiteSize.HeightMap) {
			resourcesName = string.Empty;
		
		} else {
			// WbConstructionSiteSize.Empty is not listed and ends up here. createNewMission and
			// loadXML check for Empty before calling.
			Debug.LogError("Size not supported!");
			return null;
		}
		
		return resourcesName;
	}

	/// <summary>
	/// Instantiates the terrain prefab for the size and parents it under the mission. A
	/// WbEarthLogicParent on it becomes the mission's earthLogicParent, and its init coroutine is
	/// started. HeightMap yields an empty name, so nothing is created for it.
	/// </summary>
	public void addAndSelectGroundPlane(WbMission mission, WbConstructionSiteSize missionSize)
	{
		string resourcesName = getDiggingTerrainName(missionSize);
		if(resourcesName == null) {
			return;
		}
		
		if(resourcesName != string.Empty) {
			GameObject newGameObject = Instantiate(Resources.Load(resourcesName) as GameObject) as GameObject;
			newGameObject.name = resourcesName;
			
			Transform newGameObjectTransform = newGameObject.transform;
			
			WbEarthLogicParent earthLogic = newGameObject.GetComponent<WbEarthLogicParent>();
			if(earthLogic != null) {
				mission.earthLogicParent = earthLogic;
				mission.earthLogicParent.StartCoroutine(mission.earthLogicParent.init(Time.realtimeSinceStartup, false, false));
				
				if(!WbEditor) {
					mission.earthLogicParent.gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
				} else {
					mission.earthLogicParent.gameObject.hideFlags &= ~(HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable);
				}
			}
			
			newGameObjectTransform.parent = mission.gameObject.transform;
			
			// Selecting the new terrain only long enough to frame it in the last active scene
			// view, then restoring the previous selection, leaves the user's selection unchanged.
			GameObject oldActiveObject = Selection.activeGameObject;
			Selection.activeGameObject = newGameObject;
			
			if(SceneView.lastActiveSceneView != null) {
				SceneView.lastActiveSceneView.FrameSelected();
			}
			
			Selection.activeGameObject = oldActiveObject;
		}
	}
	
	/// <summary>
	/// Edit mode only. Places two copies of the site way prefab in front of the site, mirrored
	/// across x and raised 0.02. For _20X30, sidePosZ is 20, so both sit at z = 10 + the mesh's z
	/// extent and x = ∓ its x extent, with the second turned 180 degrees.
	/// </summary>
	public void createSiteWays(bool renew = false)
	{
		if(Application.isPlaying) return;
		
		if(mission == null || missionGo == null) return;
		
		// A child named SiteWay1 whose reference was lost is deleted first, so rebuilding does not
		// leave a duplicate.
		if(siteWayOne == null) {
			Transform siteWay = missionGo.transform.FindChild("SiteWay1");
			if(siteWay != null) {
				DestroyImmediate(siteWay.gameObject);
			}
		}
		
		if(siteWayTwo == null) {
			Transform siteWay = missionGo.transform.FindChild("SiteWay2");
			if(siteWay != null) {
				DestroyImmediate(siteWay.gameObject);
			}
		}
		
		bool drawSiteWay = false;

		// Builds only when the first site way is missing or renew is set. Steam, Bridge and
		// HeightMap set drawSiteWay, which skips building. Empty leaves both sizes at 0 and logs
		// the error.
		if(siteWayOne == null || renew) {
			
			int sidePosZ = 0;
			int sidePosX = 0;
			
			switch(mission.constructionSiteSize) {
				case WbConstructionSiteSize.Empty:
					break;
				case WbConstructionSiteSize._20X20:
					sidePosZ = 20;
					sidePosX = 20;
					break;
				case WbConstructionSiteSize._20X30:
					sidePosZ = 20;
					sidePosX = 30;
					break;
				case WbConstructionSiteSize._30X50:
					sidePosZ = 30;
					sidePosX = 50;
					break;
				case WbConstructionSiteSize._40X40:
					sidePosZ = 40;
					sidePosX = 40;
					break;
				case WbConstructionSiteSize._10X25:
					sidePosZ = 10;
					sidePosX = 25;
					break;
				case WbConstructionSiteSize.Steam:
					drawSiteWay = true;
					break;
				case WbConstructionSiteSize.Bridge:
					drawSiteWay = true;
					break;
				case WbConstructionSiteSize.HeightMap:
					drawSiteWay = true;
					break;
				default:
					break;
			}
			
			if(!drawSiteWay) {
				if(sidePosZ > 0 && sidePosX > 0) {
					GameObject siteWayPrefab = Resources.Load(siteWayPath) as GameObject;
					if(siteWayPrefab != null) {
						if(renew) {
							if(siteWayOne != null) {
								DestroyImmediate(siteWayOne);
							}
							
							if(siteWayTwo != null) {
								DestroyImmediate(siteWayTwo);
							}
						}
						
						siteWayOne = Instantiate(siteWayPrefab) as GameObject;
						siteWayOne.name = "SiteWay1";
						siteWayOne.transform.parent = missionGo.transform;
						float distToEditorLocation = 0;
						float distToEditorLocationZ = 0;
						MeshFilter siteWayMeshFilter = siteWayOne.GetComponent<MeshFilter>();
						if(siteWayMeshFilter != null) {
							distToEditorLocation = siteWayMeshFilter.sharedMesh.bounds.extents.x;
							distToEditorLocationZ = siteWayMeshFilter.sharedMesh.bounds.extents.z;
						} else {
							Debug.LogError("Coudn't Find MeshFilter for SiteWay positioning.");
						}
						
						siteWayOne.transform.localPosition = new Vector3(-distToEditorLocation, siteWayHeight, (sidePosZ * 0.5f) + distToEditorLocationZ);
						
						siteWayTwo = Instantiate(siteWayPrefab) as GameObject;
						siteWayTwo.name = "SiteWay2";
						siteWayTwo.transform.parent = missionGo.transform;
						siteWayTwo.transform.localPosition = new Vector3(distToEditorLocation, siteWayHeight, (sidePosZ * 0.5f) + distToEditorLocationZ);
						siteWayTwo.transform.rotation = Quaternion.Euler(0, 180, 0);
						
						siteWayOne.hideFlags |= HideFlags.HideInHierarchy;
						siteWayTwo.hideFlags |= HideFlags.HideInHierarchy;
					}
				} else {
					Debug.LogError("ConsturctionSite Size not supported: " + mission.constructionSiteSize);
				}
			}
		}
	}
	
	/// <summary>
	/// Hides the first camera found in the hierarchy. Any existing mission is deleted through
	/// deleteMission, which shows a dialog. If the user cancels, mission stays non-null and the
	/// creation block below is skipped.
	/// </summary>
	public void createNewMission(WbConstructionSiteSize missionSize, WbBuildingType buildingType, WbMissionType missionType, string missionId, string author, string headline)
	{
		if(!WbEditor) {
			Camera camera = FindObjectOfType<Camera>();
			if(camera != null) {
				camera.gameObject.hideFlags |= HideFlags.HideInHierarchy;
			}
		}
		
		if (mission != null) {
			deleteMission();
			Resources.UnloadUnusedAssets();
		}
		
		if(mission == null) {
			submissionNodes.Clear();

			missionGo = new GameObject("Mission");
			mission = missionGo.AddComponent<WbMission>();
			
			if(!WbEditor) {
				mission.gameObject.hideFlags |= HideFlags.HideInInspector;
				mission.transform.hideFlags |= HideFlags.NotEditable;
				missionGo.GetOrAddComponent<WbTransformLocker>();
			}
			
			mission.constructionSiteSize = missionSize;
			mission.buildingType = buildingType;
			mission.type = missionType;
			mission.headline = headline;
			mission.author = author;
			mission.missionId = missionId;
			
			// The ground plane and site ways exist only for sized construction sites.
			if(missionSize != WbConstructionSiteSize.Empty) {
				addAndSelectGroundPlane(mission, missionSize);
				createSiteWays(true);
			}
			
			// A new mission starts with one submission. nodeAction refuses to delete the last
			// remaining one.
			addSubmission();

			WbMissionEditorMissionHierarchy.open();
			
			instance.initSceneHelper();
			
			if(instance.prefabHelper == null) {
				instance.prefabHelper = missionGo.GetOrAddComponent<WbMissionPrefabHelper>();
				if(WbMissionPrefabHelper.instance == null) {
					WbMissionPrefabHelper.instance = instance.prefabHelper;
				}
			}
		}
	}
	
	/// <summary>
	/// Reuses an existing child named FinalStage. Otherwise it builds FinalStage with one child,
	/// Final, registered as its only stage, and adds a style chooser. The new activator replaces
	/// constructionKitActivator, which the stage panel reads.
	/// </summary>
	public void addFinalStage()
	{
		if(finalStageGo == null) {
			Transform finalStageTransform = missionGo.transform.FindChild("FinalStage");
			
			if(finalStageTransform != null) {
				finalStageGo = finalStageTransform.gameObject;
			} else {
				finalStageGo = new GameObject("FinalStage");
				
				GameObject emptyGo = new GameObject("Final");
				emptyGo.transform.parent = finalStageGo.transform;
				emptyGo.transform.ResetLocal();
				
				constructionKitActivator = finalStageGo.AddComponent<WbConstructionKitActivator>();
				constructionKitActivator.addStage(emptyGo);
				
				finalStageGo.AddComponent<WbConstructionKitStyleChooser>();

				finalStageGo.transform.parent = missionGo.transform;
			}
		}
	}
	
	/// <summary>
	/// Creates the submission under the mission root with undo support. Only an index from 1 to
	/// Count - 1 inserts. Any other value appends, including 0 and the default -1. With three
	/// submissions, index 1 inserts at position 1 and index 0 appends at the end.
	/// </summary>
	public WbSubMission addSubmission(int index = -1)
	{
		if(mission.subMissions == null) {
			mission.subMissions = new List<WbSubMission>();
		}
		
		GameObject subGo = new GameObject("SubMission");
		// The object is registered for undo right after creation, before components are added, so
		// undoing removes it whole.
		WbMissionEditorUndoHelper.registerCreatedObjectUndo(subGo, "Add Submission");
		
		WbSubMission sub = subGo.AddComponent<WbSubMission>();
		subGo.transform.parent = missionGo.transform;
		subGo.transform.ResetLocal();
		
		if(!WbEditor) {
			sub.hideFlags |= HideFlags.HideInInspector;
		}
		
		sub.mission = mission;
		WbMissionEditorUndoHelper.recordObject(mission, "Add Submission");
		
		if(index > 0 && index < mission.subMissions.Count) {
			mission.subMissions.Insert(index, sub);
		} else {
			mission.subMissions.Add(sub);
		}
		
		return sub;
	}
	
	/// <summary>
	/// A new condition goes under a submission, into its conditions list, or under another
	/// condition, into its childConditions list. Non-condition types and action nodes are rejected.
	/// The index rule matches addSubmission, so only 1 to Count - 1 inserts.
	/// </summary>
	public WbMissionCondition addCondition(WbMissionEditorNode node, Type type, int index = -1)
	{
		if(!type.IsSubclassOf(typeof(WbMissionCondition))) {
			Debug.LogError("No Condition Type! " + type);
			return null;
		}
		
		if(node.isConnectedObjectAction()) return null;
		
		GameObject newCondition = new GameObject("Condition");
		WbMissionEditorUndoHelper.registerCreatedObjectUndo(newCondition, "Add Condition");
		
		Transform newConditionParent = null;
		List<WbMissionCondition> newConditionsList = null;
		
		if(node.isConnectedObjectSubmission()) {
			WbSubMission sub = (WbSubMission)node.connectedObject;
			WbMissionEditorUndoHelper.recordObject(sub, "Add Condition");
			newConditionParent = sub.gameObject.transform;
			newConditionsList = sub.conditions;
		} else if(node.isConnectedObjectCondition()) {
			WbMissionCondition con = (WbMissionCondition)node.connectedObject;
			WbMissionEditorUndoHelper.recordObject(con, "Add Condition");
			newConditionParent = con.gameObject.transform;
			newConditionsList = con.childConditions;
		}
		
		if(newConditionParent == null) {
			Debug.LogError("Not Supported Type: " + node.connectedObject.GetType());
			return null;
		}
		
		newCondition.transform.parent = newConditionParent;
		newCondition.transform.ResetLocal();
		
		WbMissionCondition newConditionScript = (WbMissionCondition)newCondition.AddComponent(type);
		if(!WbEditor) {
			newConditionScript.hideFlags |= HideFlags.HideInInspector;
		}
		
		newConditionScript.mission = this.mission;
		
		if(newConditionsList == null) {
			newConditionsList = new List<WbMissionCondition>();
		}
		
		// initOnEditorAddCondition runs after mission is assigned, so the condition can use it
		// during setup.
		newConditionScript.initOnEditorAddCondition();
		
		if(index > 0 && index < newConditionsList.Count) {
			newConditionsList.Insert(index, newConditionScript);
		} else {
			newConditionsList.Add(newConditionScript);
		}
		
		// Expands the parent node so the new child is visible on the next draw.
		node.drawChildren = true;
		
		return newConditionScript;
	}
	
	/// <summary>
	/// Actions are accepted only under condition nodes. The new action gets the mission reference,
	/// runs initOnEditorAddAction, and is inserted by the same index rule as conditions.
	/// </summary>
	public WbMissionAction addAction(WbMissionEditorNode node, Type type, int index = -1)
	{
		if(!type.IsSubclassOf(typeof(WbMissionAction))) {
			Debug.LogError("No Action Type! " + type);
			return null;
		}
		
		if(node.isConnectedObjectAction() || node.isConnectedObjectSubmission()) {
			Debug.LogError("Actions can only occur under conditions!");
			return null;
		}
		
		GameObject newAction = new GameObject("Action");
		WbMissionEditorUndoHelper.registerCreatedObjectUndo(newAction, "Add Action");

		if(node.isConnectedObjectCondition()) {
			WbMissionCondition con = (WbMissionCondition)node.connectedObject;
			
			if(!WbEditor) {
				con.hideFlags |= HideFlags.HideInInspector;
			}
			
			if(con != null) {
				newAction.transform.parent = con.gameObject.transform;
			
				WbMissionAction newActionScript = (WbMissionAction)newAction.AddComponent(type);
				newActionScript.mission = this.mission;
			
				WbMissionEditorUndoHelper.recordObject(con, "Add Action");

				if(con.actions == null) {
					con.actions = new List<WbMissionAction>();
				}
				
				newActionScript.initOnEditorAddAction();
				
				if(index > 0 && index < con.actions.Count) {
					con.actions.Insert(index, newActionScript);
				} else {
					con.actions.Add(newActionScript);
				}
				
				return newActionScript;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Takes the first WbMission returned by Resources.FindObjectsOfTypeAll and rebinds every
	/// cached reference to it. Clearing submissionNodes makes OnGUI rebuild the chain on the
	/// following Layout events. allNodes is replaced with every WbMissionEditorNode in memory, and
	/// the final stage object and activator are found again by the child name FinalStage.
	/// </summary>
	public void hookToMission()
	{
		WbMission[] missions = (WbMission[])Resources.FindObjectsOfTypeAll(typeof(WbMission));
		
		if(missions.Length < 1) return;
		
		var mission = missions[0];
		if(mission != null) {
			submissionNodes.Clear();
			
			this.mission = mission;
			missionGo = mission.gameObject;
	
			WbTransformLocker transformLocker = missionGo.GetComponent<WbTransformLocker>();
			if(transformLocker != null) {
				DestroyImmediate(transformLocker);
			}
			
			// When WbEditor is false, the root is hidden from the inspector and the earth logic
			// flags are replaced with the fully hidden set.
			if(!WbEditor) {
				missionGo.hideFlags |= HideFlags.HideInInspector;
				if(this.mission.earthLogicParent != null) {
					this.mission.earthLogicParent.gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
				}
			} else {
				missionGo.hideFlags &= ~HideFlags.HideInInspector;
			}
			
			if(WbEditor) {
				WbSubMission[] subs = mission.GetComponentsInChildren<WbSubMission>();
				foreach(var sub in subs) {
					sub.hideFlags &= ~HideFlags.NotEditable;
					sub.transform.ResetLocal();
				}
				
				WbMissionCondition[] cons = mission.GetComponentsInChildren<WbMissionCondition>();
				foreach(var con in cons) {
					con.hideFlags &= ~HideFlags.NotEditable;
					con.transform.ResetLocal();
				}
				
				WbMissionAction[] acts = mission.GetComponentsInChildren<WbMissionAction>();
				foreach(var act in acts) {
					act.hideFlags &= ~HideFlags.NotEditable;
					act.transform.ResetLocal();
				}
			}
			
			Transform finalStage = missionGo.transform.FindChild("FinalStage");
			if(finalStage != null) {
				finalStageGo = finalStage.gameObject;
				constructionKitActivator = finalStageGo.GetComponent<WbConstructionKitActivator>();
			}
			
			WbMissionEditorNode[] nodes = (WbMissionEditorNode[])Resources.FindObjectsOfTypeAll(typeof(WbMissionEditorNode));
			instance.allNodes = nodes.ToList();
			
			initSceneHelper();
		}
	}

	/// <summary>
	/// Edit mode only. Finds the scene helper or instantiates the helper prefab under missionGo. A
	/// scene that already holds a cargo or position manager only gets an error logged, and setup
	/// continues. A helper that lacks its location manager or light, or is not a prefab instance,
	/// is destroyed and the method runs again to rebuild it.
	/// </summary>
	public void initSceneHelper()
	{
		if(!Application.isPlaying) {
			if(missionGo != null) {
				
				if(sceneHelper == null) {
					var newSceneHelper = (WbMissionEditorSceneHelper)GameObject.FindObjectOfType(typeof(WbMissionEditorSceneHelper));
					if(newSceneHelper == null) {
						var cargoManager = FindObjectOfType<WbCargoManager>();
						var positionManager = FindObjectOfType<WbPositionManager>();
						if (cargoManager != null || positionManager != null)
						{
							Debug.LogError("Cargo and Position Manager are present. Please use a empty scene!");
						}
					
						var newSceneHelperObject = AssetDatabase.LoadAssetAtPath("Assets/Prefabs/MissionEditor/EditorSceneHelper.prefab", typeof(GameObject));
						if(newSceneHelperObject != null) {
							GameObject newSceneHelperGameObject = PrefabUtility.InstantiatePrefab(newSceneHelperObject) as GameObject;
							newSceneHelperGameObject.name = newSceneHelperObject.name;
							newSceneHelperGameObject.transform.parent = missionGo.transform;
							sceneHelper = newSceneHelperGameObject.GetComponent<WbMissionEditorSceneHelper>();
						}
					} else {
						sceneHelper = newSceneHelper;
					}
				}
			}
			
			if(sceneHelper != null) {
				// When the current scene view has lighting off, offers to turn it on, since dark
				// textures result otherwise.
				if (!WbEditor && SceneView.currentDrawingSceneView != null && !SceneView.currentDrawingSceneView.m_SceneLighting)
				{
					if (EditorUtility.DisplayDialog("Lighting", "Ligthing is disabled in Editor. This results in dark textures. Do you wan't to enable light?", "Yes", "No")) {
						SceneView.currentDrawingSceneView.m_SceneLighting = true;
					}
				}
				
				if (sceneHelper.locationMananger == null || sceneHelper.directionalLight == null)
				{
					DestroyImmediate(sceneHelper.gameObject);
					initSceneHelper();
				}
				else if (PrefabUtility.GetPrefabType(sceneHelper) == PrefabType.None)
				{
					DestroyImmediate(sceneHelper.gameObject);
					initSceneHelper();
				}
				else
				{
					sceneHelper.initSceneHelper(WbEditor);
				}
			}
			
			if(!WbEditor) {
				if(sceneHelper != null) {
					sceneHelper.gameObject.hideFlags |= HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
				}
			} else {
				if(sceneHelper != null) {
					sceneHelper.gameObject.hideFlags &= ~(HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable);
				}
			}
		}
	}
	
	/// <summary>
	/// Handles a node menu choice. Add entries open a type picker whose callback adds the picked
	/// type under this node. Delete removes the object from its parent's list and destroys it, then
	/// asks for a rehook. Select entries change the editor selection. SetToDone finishes a
	/// submission or condition.
	/// </summary>
	public void nodeAction(WbMissionEditorNode node, WbMissionEditorNodeAction action)
	{
		if(action == WbMissionEditorNodeAction.AddCondition) {
			Action<Type> addConditionAction = (Type type) => {
				addCondition(node, type);
			};
			
			WbMissionEditorConditionWindow.open(addConditionAction, 0, 0, false, 300, 600);
		} else if(action == WbMissionEditorNodeAction.Delete) {
			
			if(WbMissionEditorInspector.window != null) {
				WbMissionEditorInspector.window.closeWindow();
			}
			
			UnityEngine.Object obj = node.connectedObject;
			
			if (node.isConnectedObjectSubmission ()) {
				// A mission must keep at least one submission, so deleting the last one only logs
				// a message.
				if (mission.subMissions.Count > 1) {
					mission.subMissions.Remove ((WbSubMission)obj);
					DestroyImmediate (((WbSubMission)obj).gameObject);
				} else {
					Debug.Log ("Mission must contain at least one Submission!");
				}
			} else if (node.isConnectedObjectCondition ()) {
				// A condition's parent node holds either a submission or a condition. The
				// condition is removed from whichever list matches that parent's type before it is
				// destroyed.
				UnityEngine.Object parentObj = node.parent.connectedObject;
				hotkeyObjects.Remove (obj);
				
				if (parentObj.GetType () == typeof(WbSubMission)) {
					((WbSubMission)parentObj).conditions.Remove ((WbMissionCondition)obj);
				}	
				// else case is parent Obj is a Condition
				else if (parentObj.GetType ().IsSubclassOf (typeof(WbMissionCondition))) {
					((WbMissionCondition)parentObj).childConditions.Remove ((WbMissionCondition)obj);
				}
				
				DestroyImmediate (((WbMissionCondition)obj).gameObject);
				DestroyImmediate (node);
			} else if (node.isConnectedObjectAction ()) {
				UnityEngine.Object conditionObj = node.parent.connectedObject;
				hotkeyObjects.Remove (obj);
				
				if (conditionObj.GetType ().IsSubclassOf (typeof(WbMissionCondition))) {
					((WbMissionCondition)conditionObj).actions.Remove ((WbMissionAction)obj);
				}
				
				DestroyImmediate (((WbMissionAction)obj).gameObject);
			} else if (node.isConnectedObjectFinalStage ()) {
				if (EditorUtility.DisplayDialog ("Delete Final Stage", "Really delete Final State?", WbMissionEditorTextManager.getText ("ok"), WbMissionEditorTextManager.getText ("cancel"))) {
					DestroyImmediate (finalStageGo);
					finalStageGo = null;
					DestroyImmediate (finalStage);
					finalStage = null;
				}
			}
			
			// Set for every Delete outcome, so OnGUI rebinds and rebuilds the node lists a few
			// calls later.
			hookOnNextFrame = true;

		} else if(action == WbMissionEditorNodeAction.AddAction) {
			Action<Type> addActionAction = (Type type) => {
				addAction(node, type);
			};
			
			WbMissionEditorActionWindow.open(addActionAction, 0, 0, false, 300, 600);
		} else if(action == WbMissionEditorNodeAction.SelectNode) {
			Selection.activeObject = node;
		} else if(action == WbMissionEditorNodeAction.SelectConnected) {
			Selection.activeObject = node.connectedObject;
		} else if(action == WbMissionEditorNodeAction.SetToDone) {
			if(node.isConnectedObjectSubmission()) {
				WbSubMission submission = (WbSubMission)node.connectedObject;
				submission.mission.skipSubMission();
			} else if(node.isConnectedObjectCondition()) {
				WbMissionCondition condition = (WbMissionCondition)node.connectedObject;
				condition.disableCondition(WbMissionOperation.Finish);
			}
		}
	}
	
	/// <summary>
	/// Applies a drag-and-drop of one node onto another. A condition dropped on a condition becomes
	/// its child. A condition dropped on a submission joins its conditions. An action dropped on a
	/// condition joins its actions. An action dropped on an action is placed right after it. A
	/// submission dropped on a submission is moved above or below it, or copied when Alt is held.
	/// </summary>
	public void sortNodes(UnityEngine.Object dragObject, WbMissionEditorNode goal, bool above)
	{
		if(scrollPosition != Vector2.zero) {
			savedScrollPosition = scrollPosition;
		}
		
		// The dragged object must be exactly a WbMissionEditorNode. Dropping a node on itself or
		// on its own child is ignored.
		if(dragObject.GetType() != typeof(WbMissionEditorNode)) return;
		if(dragObject == goal) return;
		if(goal.parent == dragObject) return;
			
		WbMissionEditorNode drag = (WbMissionEditorNode)dragObject;
		
		if(drag.isConnectedObjectCondition()) {
			
			if(goal.isConnectedObjectCondition()) {
				WbMissionCondition goalCondition = (WbMissionCondition)goal.connectedObject;
				WbMissionCondition dragCondition = (WbMissionCondition)drag.connectedObject;
				
				if(drag.parent != null) {
					if(drag.parent.isConnectedObjectCondition()) {
						WbMissionCondition dragParentCondition = (WbMissionCondition)drag.parent.connectedObject;
						dragParentCondition.childConditions.Remove(dragCondition);
					} else if(drag.parent.isConnectedObjectSubmission()) {
						WbSubMission dragParentSubmission = (WbSubMission)drag.parent.connectedObject;
						dragParentSubmission.conditions.Remove(dragCondition);
					}
				}
				
				// AddIfNotContained keeps the condition from being listed twice when it is dropped
				// onto its current parent.
				goalCondition.childConditions.AddIfNotContained(dragCondition);
				dragCondition.gameObject.transform.parent = goalCondition.gameObject.transform;
				drag.parent = goal;
				Event.current.Use();
				
			} else if(goal.isConnectedObjectSubmission()) {
				WbSubMission goalSubmission = (WbSubMission)goal.connectedObject;
				WbMissionCondition dragCondition = (WbMissionCondition)drag.connectedObject;
				
				if(drag.parent != null) {
					if(drag.parent.isConnectedObjectCondition()) {
						WbMissionCondition dragParentCondition = (WbMissionCondition)drag.parent.connectedObject;
						dragParentCondition.childConditions.Remove(dragCondition);
					} else if(drag.parent.isConnectedObjectSubmission()) {
						WbSubMission dragParentSubmission = (WbSubMission)drag.parent.connectedObject;
						dragParentSubmission.conditions.Remove(dragCondition);
					}
				}
				
				goalSubmission.conditions.AddIfNotContained(dragCondition);
				dragCondition.gameObject.transform.parent = goalSubmission.gameObject.transform;
				drag.parent = goal;
				Event.current.Use();
			}
		
		} else if(drag.isConnectedObjectAction()) {
			
			WbMissionAction dragAction = (WbMissionAction)drag.connectedObject;
			
			if(goal.isConnectedObjectCondition()) {
				WbMissionCondition goalCondition = (WbMissionCondition)goal.connectedObject;
				
				if(drag.parent != null) {
					WbMissionCondition dragParent = (WbMissionCondition)drag.parent.connectedObject;
					dragParent.actions.Remove(dragAction);
				}
				
				goalCondition.actions.AddIfNotContained(dragAction);
				dragAction.gameObject.transform.parent = goalCondition.gameObject.transform;
				drag.parent = goal;
				Event.current.Use();
			} else if(goal.isConnectedObjectAction()) {
				WbMissionAction goalAction = (WbMissionAction)goal.connectedObject;
				
				if (goal.parent != null) {
					if (drag.parent != null) {
						WbMissionCondition dragParent = (WbMissionCondition)drag.parent.connectedObject;
						dragParent.actions.Remove(dragAction);
					}
	
					WbMissionCondition goalConditon = (WbMissionCondition)goal.parent.connectedObject;
					// Removing the dragged action before looking up the goal keeps the index
					// right. For example, dragging A onto C in [A, B, C] gives [B, C], C's index
					// becomes 1, and the insert at 2 yields [B, C, A].
					goalConditon.actions.Remove(dragAction);
					int indexOf = goalConditon.actions.IndexOf(goalAction);
					goalConditon.actions.Insert(indexOf + 1, dragAction);
					
					dragAction.gameObject.transform.parent = goalConditon.gameObject.transform;
	
					drag.parent = goal.parent;
				}
			} else {
				Debug.Log("Action can only occur under Conditions!");
			}
			
		} else if (drag.isConnectedObjectSubmission() && goal.isConnectedObjectSubmission()) {
			
			WbSubMission dragSubmission = (WbSubMission)drag.connectedObject;
			WbSubMission goalSubmission = (WbSubMission)goal.connectedObject;
			
			if (Event.current.alt)
			{
				GameObject newSub = Instantiate(dragSubmission.gameObject) as GameObject;
				newSub.name = "SubMission";
				newSub.transform.parent = goalSubmission.transform.parent;
				
				// The Alt copy clones the whole submission object with its children and always
				// appends it at the end of the list, whatever the value of above.
				mission.subMissions.Add(newSub.GetComponent<WbSubMission>());
			}
			else
			{
				// The same removal-first order applies to submissions. For [S0, S1, S2], dropping
				// S0 below S2 gives [S1, S2, S0], and dropping it above S2 gives [S1, S0, S2]. The
				// clamp keeps the insert index no larger than Count.
				goalSubmission.mission.subMissions.Remove(dragSubmission);
				int indexOf = goalSubmission.mission.subMissions.IndexOf(goalSubmission);
				int indexToInsert = above ? indexOf : indexOf + 1;
				if (indexToInsert > goalSubmission.mission.subMissions.Count) indexToInsert = goalSubmission.mission.subMissions.Count;
				goalSubmission.mission.subMissions.Insert(indexToInsert, dragSubmission);
				dragSubmission.gameObject.transform.parent = goalSubmission.mission.gameObject.transform;
			}
		}
		
		// A rehook rebuilds the nodes after every drop, including drops that changed nothing.
		hookOnNextFrame = true;
	}
	
	/// <summary>
	/// Linear search over instance.allNodes that removes destroyed nodes as it goes. It returns the
	/// first node whose connectedObject equals obj, or null.
	/// </summary>
	public static WbMissionEditorNode findNodeOfObject(UnityEngine.Object obj)
	{
		for (int i = 0; i < instance.allNodes.Count;) {
			var node = instance.allNodes[i];
			if(node == null) {
				instance.allNodes.RemoveAt(i);
				continue;
			}
			
			if(obj == node.connectedObject) {
				return node;
			}
			
			i++;
		}
		
		return null;
	}
	
	public bool setMissionHeadlineIfEmpty(string newHeadline)
	{
		// Only an exactly empty headline is replaced. A null headline is left as it is.
		if(mission != null && mission.headline == string.Empty) {
			mission.headline = newHeadline;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Builds the save data in memory. It includes mission fields, reflected mission parameters and
	/// every submission tree. It also adds final stage prefab and mesh data, plus one mesh bundle
	/// per submission built from its loaded and concrete objects. The mission is modified along the
	/// way: ids are regenerated, the version is bumped, and construction elements get their states
	/// set.
	/// </summary>
	public WbMissionData createMissionData(WbMission mission, String path)
	{
		WbMissionData missionData = new WbMissionData();
		missionData.Create(path.Replace(".xml", ".wbm"));
		FileInfo fileInfo = new FileInfo(path);
		// The stored file path is the full path without its extension, so .../Missions/M1.wbm
		// becomes .../Missions/M1.
		missionData.missionFilePath = fileInfo.FullName.Replace(fileInfo.Extension, string.Empty);

		// If the final stage object is unknown but an activator exists, the final stage is loaded
		// and the activator's last stage is used as the final stage root.
		if(finalStageGo == null && constructionKitActivator != null) {
			constructionKitActivator.loadFinalStage();
			finalStageGo = constructionKitActivator.stages[constructionKitActivator.stages.Count - 1];
		}
		
		if(finalStageGo != null) {
			createFinalStageData(missionData, finalStageGo);
		}
		
		// setIDs runs before any data is copied, so the ids written are the freshly numbered ones.
		setIDs(mission);
		
		missionData.missionEditorVersion = WbMissionEditorUpdateChecker.currentVersion;
		missionData.missionType = mission.type;
		missionData.author = mission.author;
		// Each save raises the scene mission's version by 0.01, so 1.00 is written as 1.01.
		mission.version += 0.01f;
		missionData.version = mission.version;
		missionData.requiredPlayerLevel = mission.requiredPlayerLevel;
		missionData.autoStartMission = mission.autoStartMission;
		missionData.siteId = mission.siteId;
		missionData.missionBuildingType = mission.buildingType;
		missionData.missionSize = mission.constructionSiteSize;
		missionData.headline = mission.headline;
		missionData.playableOnlyOnce = mission.playableOnlyOnce;
		missionData.loadPreOnAbort = mission.loadPreOnAbort;
		missionData.needsUnlock = mission.needsUnlock;
		missionData.unlocksBuildingTypes = mission.unlocksBuildingTypes;
		missionData.unlocksHomebaseCity = mission.unlocksHomebaseCity;
		missionData.unlockedMissionId = mission.unlockedMissionId;
		missionData.missionId = mission.missionId;

		// Public instance fields of WbMission that carry MissionParameter, and not
		// NotSerializedInMission, are stored as name and string pairs. Null values are skipped.
		FieldInfo[] missionMemberInfos = typeof(WbMission).GetFields(BindingFlags.Public | BindingFlags.Instance);
		foreach(FieldInfo memInfo in missionMemberInfos) {
			if (memInfo.GetCustomAttributes(typeof(NotSerializedInMission), false).Length > 0) continue;
			
			object[] paramAttribs = memInfo.GetCustomAttributes(typeof(MissionParameter), false);
			
			if(paramAttribs.Length > 0) {
				object fieldValue = memInfo.GetValue(mission);
				if (fieldValue != null) {
					WbMissionParameterData param = new WbMissionParameterData();
					param.key = memInfo.Name;
					param.value = WbUtility.getString(fieldValue);
					
					if(missionData.parameter == null) {
						missionData.parameter = new List<WbMissionParameterData>();
					}
					missionData.parameter.Add(param);
				}
			}
		}

		int subSize = mission.subMissions.Count, index = 0;
		foreach(var sub in mission.subMissions) {
			// The progress fraction is index divided by count, so four submissions show 0, 0.25,
			// 0.5 and 0.75.
			EditorUtility.DisplayProgressBar("Save Submissions", string.Empty, (float)index / subSize);
			
			WbSubMissionData subData = createSubmissionData(sub);

			if(missionData.subMissions == null) {
				missionData.subMissions = new List<WbSubMissionData>();
			}
			
			missionData.subMissions.Add(subData);

			index++;
		}

		// Collects the uIDs of objects that any WbActionDeleteObject in the mission removes,
		// including inactive ones, so those objects stay out of the submission meshes.
		List<string> objectsToRemove = new List<string>();
		
		WbActionDeleteObject[] deleteObjects = mission.gameObject.GetComponentsInChildren<WbActionDeleteObject>(true);
		foreach(WbActionDeleteObject deleteObject in deleteObjects) {
			foreach(string uID in deleteObject.uIDs) {
				objectsToRemove.AddIfNotContained(uID);
			}
		}

		foreach(var sub in mission.subMissions) {
			WbActionLoadObject[] loadObjects = sub.gameObject.GetComponentsInChildren<WbActionLoadObject>(true);
			List<GameObject> subMeshObjects = new List<GameObject>();

			foreach(WbActionLoadObject loadObject in loadObjects) {
				// Only static load objects that stay after the submission and are themselves
				// active contribute meshes.
				if(!loadObject.isStatic || loadObject.deleteAfterSubmission || !loadObject.gameObject.activeSelf) {
					continue;
				}
				
				int subIndex = 0;
				// Objects of the last submission are set to Final. Elsewhere an element is Final
				// when it has neither state object, or when the load is finalized and it lacks a
				// final state. Otherwise it is Construction.
				if(mission.subMissions.IndexOf(sub) == (mission.subMissions.Count - 1)) {
					subIndex = 1;
				}
				
				List<GameObject> loadObjectsLoadedObjects = new List<GameObject>();
				
				int uidIndex = 0;
				foreach(GameObject obj in loadObject.loadedObjects) {
					// uIDs runs parallel to loadedObjects. uidIndex advances for skipped and kept
					// objects alike, so the two stay aligned.
					if(objectsToRemove.Contains(loadObject.uIDs[uidIndex])) {
						uidIndex++;
						continue;
					}
					
					WbConstructionKitElement[] constructionKitelements = obj.GetComponentsInChildren<WbConstructionKitElement>(true);
					foreach(WbConstructionKitElement element in constructionKitelements) {
						if(subIndex == 1) {
							element.setState(WbConstructionKitState.Final);
							
						} else {
							if((element.constructionState == null && element.constructionFinalState == null)
								|| (loadObject.loadFinalized && element.constructionFinalState == null))
							{
								element.setState(WbConstructionKitState.Final);
							} else {
								element.setState(WbConstructionKitState.Construction);		
							}
						}
					}
					
					loadObjectsLoadedObjects.Add(obj);
					uidIndex++;
				}
				
				subMeshObjects.AddRange(loadObjectsLoadedObjects);
			}

			// Concrete conditions follow the same rule, except that outside the last submission
			// their elements are always set to Construction.
			WbConditionConcrete[] concreteConditions = sub.gameObject.GetComponentsInChildren<WbConditionConcrete>(true);
			foreach(WbConditionConcrete condition in concreteConditions) {
				if(!condition.gameObject.activeSelf) continue;
				
				int subIndex = 0;
				if(mission.subMissions.IndexOf(sub) == (mission.subMissions.Count - 1)) {
					subIndex = 1;
				}
				
				foreach(GameObject obj in condition.loadedObjects) {
					WbConstructionKitElement[] constructionKitelements = obj.GetComponentsInChildren<WbConstructionKitElement>(true);
					foreach(WbConstructionKitElement element in constructionKitelements) {
						if(subIndex == 1) {
							element.setState(WbConstructionKitState.Final);
						} else {
							element.setState(WbConstructionKitState.Construction);		
						}
					}
				}
				
				subMeshObjects.AddRange(condition.loadedObjects);
			}

			List<WbSceneObjectMesh> subSceneObjectMeshes = createSubStageData(subMeshObjects);
			
			WbSubmissionData subData = new WbSubmissionData();
			subData.SetValues(missionData);
			subData.Create(subData);

			// Merges all submission meshes into one collider mesh. Triangle indices are shifted by
			// the vertices already added. If mesh A has 4 vertices, mesh B's triangle [0, 1, 2]
			// becomes [4, 5, 6].
			Mesh singleSubMesh = new Mesh();
			List<Vector3> subVertecies = new List<Vector3>();
			List<int> subTriangles = new List<int>();
			int indexOffset = 0;
			foreach(WbSceneObjectMesh sceneObject in subSceneObjectMeshes) {
				subData.Add(sceneObject.mesh);
				
				foreach(Vector3 vert in sceneObject.mesh.vertices) {
					subVertecies.Add(vert);
				}
					
				foreach(int tris in sceneObject.mesh.triangles) {
					subTriangles.Add(tris + indexOffset);
				}
				
				indexOffset += sceneObject.mesh.vertexCount;
			}
			
			// Below 64000 vertices, the merged mesh is welded at a 0.05 tolerance and stored.
			// Otherwise an empty mesh is stored, so each submission still has its collider entry.
			if(subVertecies.Count < 64000) {
				singleSubMesh.vertices = subVertecies.ToArray();
				singleSubMesh.triangles = subTriangles.ToArray();
				singleSubMesh = MeshExtensions.WeldVerteces(singleSubMesh, 0.05f);
				subData.Add(singleSubMesh);
			} else {
				Debug.LogError("Collider Mesh has more than 64000 Verteces");
				subData.Add(new Mesh());
			}
			
			subData.SubStageMeshes = subSceneObjectMeshes;
			missionData.SubmissionsMeshData.AddSublist(subData);
		}
		
		return missionData;
	}
	
	/// <summary>
	/// Copies a submission's core values, the vehicle requirements gathered from its condition
	/// tree, reflected SubmissionParameter fields and its conditions, recursively, into save data.
	/// </summary>
	public WbSubMissionData createSubmissionData(WbSubMission submission)
	{
		WbSubMissionData data = new WbSubMissionData();
		data.submissionId = submission.submissionId;
		data.profit = submission.profit;
		data.difficulty = submission.difficulty;
		
		if(submission.setExperience == WbSubMissionSetExperience.Auto) {
			// In Auto mode, experience is derived from profit and written back to the submission
			// as well. For example, 250 × 0.4 = 100.
			submission.experience = Mathf.RoundToInt(submission.profit * submission.profitToExperience);
			data.experience = submission.experience;
		} else {
			data.experience = submission.experience;
		}
		
		// All three lists come from the same pre-order walk with the same None filter, so index i
		// refers to the same condition in each.
		List<WbVehicleFunctionCategory> requiredFunctions = new List<WbVehicleFunctionCategory>();
		getRequiredVehicleFunctionCategories(ref requiredFunctions, submission.conditions);
		List<WbVehicleFunctionSubCategory> requiredSubFunctions = new List<WbVehicleFunctionSubCategory>();
		getRequiredVehicleFunctionSubCategories(ref requiredSubFunctions, submission.conditions);
		List<float> requiredWorkingHeights = new List<float>();
		getRequiredVehicleWorkingHeights(ref requiredWorkingHeights, submission.conditions);
		
		// The first excavator entry that needs more than 1 of working height adds one forklift
		// requirement with the same height. For example, [Excavator] with [2.5] appends Forklift,
		// WorkingHeightLift and 2.5, and the loop then stops.
		for (int i = 0; i < requiredFunctions.Count; i++)
		{
			if (requiredFunctions[i] == WbVehicleFunctionCategory.Excavator && requiredWorkingHeights[i] > 1f)
			{
				requiredFunctions.Add(WbVehicleFunctionCategory.Forklift);
				requiredSubFunctions.Add(WbVehicleFunctionSubCategory.WorkingHeightLift);
				requiredWorkingHeights.Add(requiredWorkingHeights[i]);
				break;
			}
		}
		
		data.requiredVehicleFunctionCategories = requiredFunctions;
		data.requiredVehicleFunctionSubCategories = requiredSubFunctions;
		data.requiredVehicleWorkingHeights = requiredWorkingHeights;
		
		List<string> requiredVehicles = new List<string>();
		getRequiredVehicles(ref requiredVehicles, submission.conditions);
		data.requiredVehicles = requiredVehicles;
		
		FieldInfo[] subMemberInfos = typeof(WbSubMission).GetFields(BindingFlags.Public | BindingFlags.Instance);
		foreach(FieldInfo memInfo in subMemberInfos) {
			if (memInfo.GetCustomAttributes(typeof(NotSerializedInMission), false).Length > 0) continue;
			
			object[] paramAttribs = memInfo.GetCustomAttributes(typeof(SubmissionParameter), false);
			
			if(paramAttribs.Length > 0) {
				object fieldValue = memInfo.GetValue(submission);
				if (fieldValue != null) {
					WbMissionParameterData param = new WbMissionParameterData();
					param.key = memInfo.Name;
					param.value = WbUtility.getString(fieldValue);
					
					if(data.parameter == null) {
						data.parameter = new List<WbMissionParameterData>();
					}
					data.parameter.Add(param);
				}
			}
		}
		
		foreach(WbMissionCondition condition in submission.conditions) {
			WbMissionConditionData conditionData = createConditionData(condition);
			
			if(data.conditions == null) {
				data.conditions = new List<WbMissionConditionData>();
			}
			
			data.conditions.Add(conditionData);
		}

		return data;
	}
	
	/// <summary>
	/// Converts one condition and, recursively, its child conditions and actions into save data.
	/// The type is stored as the full type name.
	/// </summary>
	public WbMissionConditionData createConditionData(WbMissionCondition condition)
	{
		WbMissionConditionData data = new WbMissionConditionData();

		data.conditionId = condition.conditionId;
		data.showInMissionOverview = condition.ShowInMissionOverview;
		data.showInMissionObjective = condition.ShowInMissionObjective;
		data.priority = condition.priority;
		data.type = condition.GetType().ToString();
		// onEditorSave runs before the vehicle fields and public fields are read, so values it
		// updates are the ones written.
		condition.onEditorSave();
		data.requiredVehicleFunctionCategory = condition.requiredVehicleFunctionCategory;
		data.requiredVehicleFunctionSubCategory = condition.requiredVehicleFunctionSubCategory;
		data.workingHeight = condition.workingHeight;
		
		data.requiredVehicle = condition.requiredVehicle;
		
		data.conditionSpriteName = condition.getConditionSpriteName();

		// Reads all public instance fields, including inherited ones. No parameter attribute is
		// needed, and only NotSerializedInMission excludes a field.
		FieldInfo[] conditionMemberInfos = condition.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
		foreach(FieldInfo memInfo in conditionMemberInfos) {
			if (memInfo.GetCustomAttributes(typeof(NotSerializedInMission), false).Length > 0) continue;
			
			object fieldValue = memInfo.GetValue(condition);
					
			// Equals(null) also catches destroyed UnityEngine.Object references, which are not C#
			// null but compare equal to null.
			if(fieldValue != null && !fieldValue.Equals(null)) {
				
				WbMissionParameterData param = new WbMissionParameterData();
				param.key = memInfo.Name;
				param.value = WbUtility.getString(fieldValue);
				
				if(data.parameter == null) {
					data.parameter = new List<WbMissionParameterData>();
				}
				
				data.parameter.Add(param);
			}
		}

		foreach(WbMissionCondition child in condition.childConditions) {
			WbMissionConditionData childData = createConditionData(child);
			
			if(data.conditions == null) {
				data.conditions = new List<WbMissionConditionData>();
			}
			
			data.conditions.Add(childData);
		}
		
		foreach(WbMissionAction action in condition.actions) {
			WbMissionActionData actionData = createActionData(action);
			
			if(data.actions == null) {
				data.actions = new List<WbMissionActionData>();
			}

			data.actions.Add(actionData);
		}

		return data;
	}
	
	public WbMissionActionData createActionData(WbMissionAction action)
	{
		WbMissionActionData data = new WbMissionActionData();
		data.actionId = action.actionId;
		data.type = action.GetType().ToString();
		action.onEditorSave();
		
		// DeclaredOnly limits actions to fields declared on the concrete action class, so
		// inherited public fields are not written.
		FieldInfo[] actionMemberInfos = action.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		foreach(FieldInfo memInfo in actionMemberInfos) {
			if (memInfo.GetCustomAttributes(typeof(NotSerializedInMission), false).Length > 0) continue;
			
			object fieldValue = memInfo.GetValue(action);
					
			if(fieldValue != null) {

				WbMissionParameterData param = new WbMissionParameterData();
				param.key = memInfo.Name;
				param.value = WbUtility.getString(fieldValue);
				
				if(data.parameter == null) {
					data.parameter = new List<WbMissionParameterData>();
				}
				
				data.parameter.Add(param);
			}
		}
		
		return data;
	}
	
	/// <summary>
	/// Writes prefab placement data and combined meshes for the final stage into missionData.
	/// Prefab records go into six parallel lists with one index per recorded child. Meshes are
	/// taken only from objects under a parent whose name contains "Final" and none whose name
	/// contains "Construction".
	/// </summary>
	public void createFinalStageData(WbMissionData missionData, GameObject parent)
	{
		if(constructionKitActivator != null) {
			constructionKitActivator.loadFinalStage();
		}
		
		List<string> prefabNameList = new List<string>();
		List<string> parentObjectNameList = new List<string>();
		List<Vector3> positionList = new List<Vector3>();
		List<Quaternion> rotationList = new List<Quaternion>();
		List<string> materialList = new List<string>();
		List<string> uIDs = new List<string>();
		
		// GetComponentsInChildren without includeInactive skips inactive objects. The root itself
		// is in the result and is skipped inside the loop.
		Transform[] children = finalStageGo.GetComponentsInChildren<Transform>();
		int count = children.Length;
	    int index = 0;
		foreach(Transform child in children) {
			EditorUtility.DisplayProgressBar("Save FinalStage", string.Empty, (float)index / count);
			
			if(child.gameObject == finalStageGo) continue;
			
			GameObject childGo = child.gameObject;
			
			if(WbMissionPrefabHelper.isIgnoreInFinalStage(childGo)) {
				continue;
			}
			
			string pathInResources = WbMissionPrefabHelper.getPrefabPath(childGo);
			
			// Only children that resolve to a prefab path are recorded. Nested parts of a recorded
			// prefab are visited too and are only recorded when they resolve to a path themselves.
			if(pathInResources.Length > 0) {
				prefabNameList.Add(pathInResources);
				// The position is stored relative to the final stage root, while the rotation is
				// local to the direct parent.
				positionList.Add(finalStageGo.transform.InverseTransformPoint(child.position));
				rotationList.Add(child.localRotation);
				Transform parentObject = child.parent;
				string parentObjectName = string.Empty;
				// Builds the parent path up to the object named FinalStage. For
				// FinalStage/Final/Walls/Door, Door gets "Final/Walls/". loadXML splits this on
				// '/' and skips the empty last piece.
				while(parentObject != null && parentObject.name != "FinalStage") {
					parentObjectName = parentObject.name + "/" + parentObjectName;
					parentObject = parentObject.parent;
				}
				
				parentObjectNameList.Add(parentObjectName);
				
				uIDs.Add(WbMissionPrefabHelper.gameObjectToGUID(childGo, true));
			
				string materialPath = string.Empty;
				// The material comes from the object's own renderer. Otherwise it comes from
				// direct children, and when several have renderers the last one wins.
				Renderer renderer = childGo.renderer;
				if(renderer != null) {
					materialPath = WbMissionPrefabHelper.getMaterialPath(renderer);
				} else {
					foreach(Transform childGoChild in child) {
						renderer = childGoChild.gameObject.renderer;
						if(renderer != null) {
							materialPath = WbMissionPrefabHelper.getMaterialPath(renderer);
						}
					}
				}
				
				materialList.Add(materialPath);
			}
			
			index++;
		}
		missionData.finalStateData.prefabNames = prefabNameList;
		missionData.finalStateData.positions = positionList;
		missionData.finalStateData.rotations = rotationList;
		missionData.finalStateData.prefabMaterials = materialList;
		missionData.finalStateData.uIDs = uIDs;
		missionData.finalStateData.objectHierarchy = parentObjectNameList;
		
		
		
		MeshFilter[] meshFilters = parent.GetComponentsInChildren<MeshFilter>(false);
		int meshFilterCount = meshFilters.Count();
		int meshFilterIndex = 0;
		
		List<MeshFilter> meshFiltersToProcess = new List<MeshFilter>();
		foreach(MeshFilter meshFilter in meshFilters) {
			EditorUtility.DisplayProgressBar("Save FinalStage Meshes", "Processing: " + meshFilter.gameObject.name, (float)meshFilterIndex / meshFilterCount );
			
			GameObject meshFilterGo = meshFilter.gameObject;
			
			bool constructionStage = false;
			bool hasFinalStageParent = false;
			bool ignoreInFinalStage = false;
			Transform meshFilterParent = meshFilterGo.transform;
			// Walks up from the mesh object to the final stage root. Any ignored level marks it as
			// ignored. A name containing "Construction", compared case-insensitively, stops the
			// walk and excludes the mesh. A name containing "Final" marks it as belonging to the
			// final stage.
			while(meshFilterParent != null) {
				if(meshFilterParent == finalStageGo.transform) break;
				
				if(WbMissionPrefabHelper.isIgnoreInFinalStage(meshFilterParent.gameObject)) {
					ignoreInFinalStage = true;
				}
				
				if(meshFilterParent.gameObject.name.IndexOf("Construction", 0, StringComparison.CurrentCultureIgnoreCase) != -1) {
					constructionStage = true;
					break;
				}
				
				if(meshFilterParent.gameObject.name.IndexOf("Final", 0, StringComparison.CurrentCultureIgnoreCase) != -1) {
					hasFinalStageParent = true;
				}
				
				meshFilterParent = meshFilterParent.parent;
			}
			
			if(constructionStage || !hasFinalStageParent || ignoreInFinalStage) continue;
			
			// Skips objects that are active themselves but sit under an inactive parent.
			if(meshFilterGo.activeSelf && !meshFilterGo.activeInHierarchy) continue;
			
			MeshRenderer mr = meshFilter.GetComponent<MeshRenderer>();
			if (!mr) {
				Debug.LogError("No MeshRenderer found!");
				continue;
			}

			meshFiltersToProcess.Add(meshFilter);
			meshFilterIndex++;
		}

		
		// Combines the chosen meshes relative to the final stage root and also stores each
		// combined mesh in FinalStageMeshData.
		missionData.FinalStageMeshes = WbMeshCombiner.GetCombinedMeshes(finalStageGo, new List<WbSceneObjectMesh>(), meshFiltersToProcess.ToArray());
		foreach (WbSceneObjectMesh obj in missionData.FinalStageMeshes)
		{
			missionData.FinalStageMeshData.Add(obj.mesh);
		}
	}
	
	/// <summary>
	/// Depth-first list of a transform's object and all its descendants. An inactive object ends
	/// the walk for its whole subtree. For A (active) with child B (inactive) and grandchild C,
	/// only A is returned.
	/// </summary>
	private List<GameObject> getActiveGos(Transform t)
	{
		List<GameObject> activeGos = new List<GameObject>();
		if(t.gameObject.activeSelf) {
			activeGos.Add(t.gameObject);
			for (int i = 0; i < t.childCount; i++)
			{
				activeGos.AddRange(getActiveGos(t.GetChild(i)));
			}
		}
		
		return activeGos;
	}

	/// <summary>
	/// Collects enabled mesh renderers' filters from the given objects and their active
	/// descendants, then combines them relative to finalStageGo for one submission.
	/// </summary>
	public List<WbSceneObjectMesh> createSubStageData(List<GameObject> objects)
	{
		List<MeshFilter> meshFilters = new List<MeshFilter>();
		foreach(GameObject obj in objects) {
			MeshFilter toAdd = obj.GetComponent<MeshFilter>();
			if(toAdd != null && toAdd.gameObject.GetComponent<MeshRenderer>() != null && toAdd.gameObject.GetComponent<MeshRenderer>().enabled) {
				meshFilters.Add(toAdd);
			}

			List<GameObject> allChildrenGos = getActiveGos(obj.transform);
			foreach(GameObject child in allChildrenGos) {
				MeshFilter childMeshFilter = child.GetComponent<MeshFilter>();
				if(childMeshFilter != null && childMeshFilter.gameObject.GetComponent<MeshRenderer>() != null && childMeshFilter.gameObject.GetComponent<MeshRenderer>().enabled) {
					meshFilters.Add(childMeshFilter);
				}
			}
		}

		int meshFilterCount = meshFilters.Count();
		int meshFilterIndex = 0;

		List<MeshFilter> meshFiltersToProcess = new List<MeshFilter>();
		foreach(MeshFilter meshFilter in meshFilters) {
			EditorUtility.DisplayProgressBar("Save Submission Meshes", "Processing: " + meshFilter.gameObject.name, (float)meshFilterIndex / meshFilterCount);
			
			GameObject meshFilterGo = meshFilter.gameObject;

			if(!meshFilterGo.activeSelf) continue;
			
			MeshRenderer mr = meshFilter.GetComponent<MeshRenderer>();
			if (!mr) {
				Debug.LogError("No MeshRenderer found!");
				continue;
			}

			meshFiltersToProcess.Add(meshFilter);
			meshFilterIndex++;
		}

		return WbMeshCombiner.GetCombinedMeshes(finalStageGo, new List<WbSceneObjectMesh>(), meshFiltersToProcess.ToArray());
	}

	/// <summary>
	/// Renumbers ids in GetComponentsInChildren order as S0, S1…, C0, C1… and A0, A1…. Only objects
	/// found by that call, which skips inactive ones by default, receive new ids.
	/// </summary>
	public void setIDs(WbMission mission)
	{
		submissionSaveCount = 0;
		conditionSaveCount = 0;
		actionSaveCount = 0;
		
		WbSubMission[] subMissions = mission.GetComponentsInChildren<WbSubMission>();
		WbMissionCondition[] conditions = mission.GetComponentsInChildren<WbMissionCondition>();
		WbMissionAction[] actions = mission.GetComponentsInChildren<WbMissionAction>();
		
		foreach (WbSubMission sub in subMissions)
		{
			sub.submissionId = "S" + submissionSaveCount;
			submissionSaveCount++;
		}
		
		foreach (WbMissionCondition con in conditions)
		{
			con.conditionId = "C" + conditionSaveCount;
			conditionSaveCount++;
		}
		
		foreach (WbMissionAction act in actions)
		{
			act.actionId = "A" + actionSaveCount;
			actionSaveCount++;
		}
	}

	/// <summary>
	/// Pre-order walk over a condition tree. Each condition refreshes its requirements first. Only
	/// categories other than None are added, so duplicates are kept.
	/// </summary>
	public void getRequiredVehicleFunctionCategories(ref List<WbVehicleFunctionCategory> list, List<WbMissionCondition> conditions)
	{
		foreach (var condition in conditions)
		{
			condition.updateRequiredVehicleFuntions();
			WbVehicleFunctionCategory category = condition.requiredVehicleFunctionCategory;
			if (category != WbVehicleFunctionCategory.None)
			{
				list.Add(category);
			}
			getRequiredVehicleFunctionCategories(ref list, condition.childConditions);
		}
	}

	/// <summary>
	/// Adds the subcategory under the same None test on the category, keeping this list parallel to
	/// the category list.
	/// </summary>
	public void getRequiredVehicleFunctionSubCategories(ref List<WbVehicleFunctionSubCategory> list, List<WbMissionCondition> conditions)
	{
		foreach (var condition in conditions)
		{
			condition.updateRequiredVehicleFuntions();
			WbVehicleFunctionCategory category = condition.requiredVehicleFunctionCategory;
			WbVehicleFunctionSubCategory subCategory = condition.requiredVehicleFunctionSubCategory;
			
			if (category != WbVehicleFunctionCategory.None)
			{
				list.Add(subCategory);
			}
			getRequiredVehicleFunctionSubCategories(ref list, condition.childConditions);
		}
	}

	/// <summary>
	/// Adds the working height under the same None test, keeping it parallel to the category list.
	/// </summary>
	public void getRequiredVehicleWorkingHeights(ref List<float> list, List<WbMissionCondition> conditions)
	{
		foreach (var condition in conditions)
		{
			condition.updateRequiredVehicleFuntions();
			WbVehicleFunctionCategory category = condition.requiredVehicleFunctionCategory;
			if (category != WbVehicleFunctionCategory.None)
			{
				list.Add(condition.WorkingHeight);
			}
			getRequiredVehicleWorkingHeights(ref list, condition.childConditions);
		}
	}
	
	/// <summary>
	/// Unlike the lists above, vehicle names are only added when non-empty and not already present.
	/// </summary>
	public void getRequiredVehicles(ref List<string> list, List<WbMissionCondition> conditions)
	{
		foreach (var condition in conditions)
		{
			condition.updateRequiredVehicleFuntions();
			string vehicle = condition.requiredVehicle;
			if (!string.IsNullOrEmpty(vehicle))
			{
				list.AddIfNotContained(vehicle);
			}
			getRequiredVehicles(ref list, condition.childConditions);
		}
	}
	
	/// <summary>
	/// Validates the mission, builds the data, writes the file, then reopens and reads it back to
	/// confirm it parses. Returns true only if every step passes. An empty path means auto-save to
	/// savePath/&lt;missionId&gt;.wbm, which requires a mission id.
	/// </summary>
	public bool saveXML(string path = "")
	{
		if(mission == null) return false;

		// A moved or rotated mission root is refused outright rather than saved with an offset.
		if (mission.transform.position != Vector3.zero || mission.transform.rotation != Quaternion.identity)
		{
			EditorUtility.DisplayDialog("Mission Transform", "Transform if mission is moved! Please reset it!", "OK");
			return false;
		}
		
		bool autoSave = false;
		if(path == string.Empty) {
			autoSave = true;
			
			if(!string.IsNullOrEmpty(mission.missionId)) {
				path = savePath + Path.DirectorySeparatorChar + mission.missionId + ".wbm";
			} else {
				EditorUtility.DisplayDialog("Mission Id not set", "Mission can't be auto saved without a mission id. Please set a Mission Id and save again!", "OK");
				EditorUtility.ClearProgressBar();
				return false;
			}
		}
		
		// With an explicit path, a missing id only warns, and the user can continue.
		if(string.IsNullOrEmpty(mission.missionId)) {
			if(!EditorUtility.DisplayDialog("Mission Id not set", "Please set a Mission Id!", "Continue", "Cancel")) {
				return false;
			}
		}
		
		if(string.IsNullOrEmpty(mission.author)) {
			EditorUtility.DisplayDialog("Mission Author not set", "Please set an Author!", "OK");
			return false;
		}
		
		if (mission.type == WbMissionType.Undefined) {
			EditorUtility.DisplayDialog("Mission Type not set", "Please set an Mission Type!", "OK");
			return false;
		}
		
		// A building type is required only when the mission has a construction site.
		if (mission.constructionSiteSize != WbConstructionSiteSize.Empty && mission.buildingType == WbBuildingType.Undefined) {
			EditorUtility.DisplayDialog("Mission Building Type not set", "Please set an Mission Building. This is required if the mission is on a construction site!", "OK");
			return false;
		}
		
		WbMissionData missionData = createMissionData(mission, path);
		
		// Preview images are looked up beside the target by replacing its extension, so /m/M1.wbm
		// looks for /m/M1MissionPreview.png and /m/M1MissionPreviewThumb.png.
		if(File.Exists(path.Replace(Path.GetExtension(path), "MissionPreview.png"))) {
			missionData.MissionPreviewChunk.Add(missionData.GetMissionPreview(path));
		}
		
		if(File.Exists(path.Replace(Path.GetExtension(path), "MissionPreviewThumb.png"))) {
			missionData.MissionPreviewThumbChunk.Add(missionData.GetMissionPreviewThumb(path));
		}

		missionData.DoWrite();

		missionData.Close();
		// Reopening the written file and calling GetData checks that it can be read back. A null
		// result reports an error and returns false.
		missionData.Open(missionData.fileInfo.FullName);
		WbMissionData gameData = missionData.GetData<WbMissionData>();
		if (gameData == null)
		{
			ShowNotification(new GUIContent("Error while saving Mission: " + missionData.missionId));
			EditorUtility.ClearProgressBar();
			return false;
		}

		missionData.Close();
		
		if(autoSave) {
			ShowNotification(new GUIContent("Mission saved successfully: " + missionData.missionId));
		} else {
			ShowNotification(new GUIContent("Mission saved successfully!"));
		}
		EditorUtility.ClearProgressBar();
		// Refreshes the asset database so files written inside the project show up in it.
		AssetDatabase.Refresh();
		return true;
	}

	/// <summary>
	/// Opens the window, confirms that the current mission may be discarded, then deletes it
	/// without a second dialog. It then loads a chosen .wbm file into a new mission object and
	/// rebuilds the final stage prefabs. The chosen path is kept as the starting folder for the
	/// next file panel.
	/// </summary>
	public static void loadXML()
	{
		open();
		
		if (instance.mission != null && !EditorUtility.DisplayDialog("Mission", "Current Mission will be deleted from Mission Editor. Make sure you saved it!", "Continue", "Cancel")) {
			return;
		}
		
		instance.deleteMission(false);
		
		instance.loadPath = EditorUtility.OpenFilePanel("Open Mission", instance.loadPath, "wbm"); 
		if(instance.loadPath.Length > 0) {
			EditorUtility.DisplayProgressBar("Loading Mission", string.Empty, 0);
			if(instance.missionGo != null) {
				DestroyImmediate(instance.missionGo);
				instance.mission = null;
			}
			
			// A temporary reader extracts the data, and the data object then opens the same file
			// itself so its chunks, such as the final stage data, can be read. It is closed at the
			// end.
			WbMissionData missionFile = new WbMissionData();
			missionFile.Open(instance.loadPath);
			WbMissionData missionData = missionFile.GetData<WbMissionData>();
			missionFile.Close();
			missionData.Open(instance.loadPath);
			
			FileInfo fileInfo = new FileInfo(instance.loadPath);
			missionData.missionFilePath = fileInfo.FullName.Replace(fileInfo.Extension, string.Empty);
			
			GameObject missionGo = new GameObject("Mission");
			WbMission mission = missionGo.AddComponent<WbMission>();
			
			// The site size is set and the ground plane created before createMission fills the
			// rest of the mission into the same object.
			mission.constructionSiteSize = missionData.missionSize;
			if(mission.constructionSiteSize != WbConstructionSiteSize.Empty) {
				instance.addAndSelectGroundPlane(mission, mission.constructionSiteSize);
			}
			
			instance.mission = missionData.createMission(null, mission, string.Empty, string.Empty, 0, null);
			instance.missionGo = instance.mission.gameObject;
			
			if(instance.mission.missionData != null) {
				WbFinalStateData finalStageData = instance.mission.missionData.finalStateData.GetData<WbFinalStateData>();
				
				if(finalStageData != null) {
					List<string> prefabNames = finalStageData.prefabNames;
					List<Vector3> positions = finalStageData.positions;
					List<Quaternion> rotations = finalStageData.rotations;
					List<string> uIDs = finalStageData.uIDs;
					List<string> hierarchies = finalStageData.objectHierarchy;
					
					if(prefabNames.Count > 0) {
						EditorUtility.DisplayProgressBar("Loading Mission", string.Empty, 0.25f);
						instance.addFinalStage();
						// The final stage stays inactive while its prefabs are placed and is
						// activated again once all are in.
						instance.finalStageGo.SetActive(false);
						
						int i = 0;
						foreach(string prefabName in prefabNames) {
							GameObject go = WbMissionPrefabHelper.instantiatePrefab(prefabName);
							// A prefab that cannot be instantiated still advances i, so the
							// parallel position, rotation, uID and hierarchy lists stay aligned.
							if(go == null) {
								Debug.Log("Could not find " + prefabName);
								i++;
							} else {
								Transform goTransform = go.transform;
								
								// Missing parents along the saved path are created with zero local
								// position and rotation. "Final/Walls/" splits into "Final",
								// "Walls" and an empty piece, which is skipped.
								string[] childHierarchy = hierarchies[i].Split(new char[]{ '/' });
								Transform parent = instance.finalStageGo.transform;
								foreach(string parentName in childHierarchy) {
									if(parentName != string.Empty) 
									{
										Transform parentTransform = parent.FindChild(parentName);
										if(parentTransform == null) {
											GameObject parentGo = new GameObject(parentName);
											parentTransform = parentGo.transform;
											parentTransform.parent = parent;
											parentTransform.localPosition = Vector3.zero;
											parentTransform.localRotation = Quaternion.identity;
										}
										
										parent = parentTransform;
									}
								}
								
								EditorUtility.DisplayProgressBar("Loading Mission", string.Empty, 0.5f);
								
								goTransform.parent = parent;
								go.transform.localPosition = positions[i];
								go.transform.localRotation = rotations[i];
								// Links the placed instance to the uID saved for it.
								WbMissionPrefabHelper.addGuidConnection(go, uIDs[i]);
								i++;
							}
						}
						
						instance.finalStageGo.SetActive(true);
					}
				}
				
				// Conditions, then actions, run their editor setup once the whole hierarchy,
				// including the final stage, exists.
				WbMissionCondition[] conditions = instance.mission.gameObject.GetComponentsInChildren<WbMissionCondition>();
				foreach(WbMissionCondition condition in conditions) {
					condition.initOnEditorMissionCreate();
				}
				
				EditorUtility.DisplayProgressBar("Loading Mission", string.Empty, 0.75f);
				
				WbMissionAction[] actions = instance.mission.gameObject.GetComponentsInChildren<WbMissionAction>();
				foreach(WbMissionAction action in actions) {
					action.initOnEditor(true);
				}
				
				EditorUtility.DisplayProgressBar("Loading Mission", string.Empty, 1f);
			}
			
			missionData.Close();
			EditorUtility.ClearProgressBar();
		} 
	}
	
	/// <summary>
	/// Calls makeCompatible on every active WbConditionSetObject under the mission. It logs the
	/// finish message even when no mission is bound.
	/// </summary>
	public void makeMissionCompatible()
	{
		if(missionGo != null) {
			WbConditionSetObject[] setObjectConditions = missionGo.GetComponentsInChildren<WbConditionSetObject>();
			foreach(WbConditionSetObject condition in setObjectConditions) {
				condition.makeCompatible();
			}
		}
		
		Debug.Log("Finished Compatibility Run!");
	}
}
