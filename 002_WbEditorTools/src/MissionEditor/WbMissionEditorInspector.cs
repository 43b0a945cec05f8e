/*
 * Shows and edits the selected mission element (condition, action, submission or mission) in one
 * shared borderless popup. The static open method reuses or creates that window and stores the
 * object in the typed field that matches it. For digging, rolling and unload-bulk conditions and
 * set-digging-terrain actions it also builds an embedded terrain editor. OnGUI draws a draggable
 * header, then lets drawDefaultFields walk the object's public fields by reflection, choosing a
 * widget per field from its custom attributes; generic-typed fields go through ArrayField.
 * Attributes name methods on the edited object that are invoked by reflection for hotkeys, scene
 * drawing, drag and drop and list editing.
 */
using UnityEngine;
using UnityEditor;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;


public class WbMissionEditorInspector : EditorWindow {
	/// <summary>
	/// Handed by ref to the resource manager in setupGuiStyle; whatever it holds afterwards becomes
	/// the background of the list box in ArrayField.
	/// </summary>
	private Texture2D backgroundTexture = new Texture2D(1,1);

	/// <summary>
	/// Heading text drawn at the top of the window; it is replaced on every call to open.
	/// </summary>
	private string header = string.Empty;
	/// <summary>
	/// Used only to pick the title color and to decide, in open, which typed field below receives
	/// the selected object.
	/// </summary>
	public WbMissionEditorNode selectedNode;
	/// <summary>
	/// open sets at most one of condition, action, submission and mission. OnGUI edits the first
	/// non-null one in that order and draws nothing when all are null.
	/// </summary>
	public WbMissionCondition condition;
	public WbMissionAction action;
	public WbSubMission submission;
	public WbMission mission;

	/// <summary>
	/// Raw object passed to open, used by OnSceneGUI for the scene and hotkey callbacks; OnGUI
	/// declares its own local of the same name instead.
	/// </summary>
	private object currentObject;

	public GUIStyle headingStyle = null;
	public GUIStyle dragDropStyle = null;
	private Texture2D dragDrop = null;
	private Texture2D dragDropHover = null;
	public GUIStyle backgroundStyle = null;
	public GUIStyle backgroundElementStyle = null;
	private Texture2D backgroundElementTexture = null;
	public GUIStyle deleteButtonStyle = null;
	private Texture2D deleteButtonTexture = null;
	public GUIStyle addButtonStyle = null;
	private Texture2D addButtonTexture = null;
	public GUIStyle descriptionStyle = null;
	public GUIStyle arrowStyle = null;
	/// <summary>
	/// Set by open so that the next OnGUI clears keyboard focus once.
	/// </summary>
	public bool opend = false;
	/// <summary>
	/// Deferred close request: OnGUI sets it while scripts compile, and Update performs closeWindow
	/// on the next tick.
	/// </summary>
	public bool close = false;
	private Vector2 scrollView = Vector2.zero;

	/// <summary>
	/// The one shared inspector. open creates it only when this compares equal to null, and the
	/// static drawLanguageField methods read its position.
	/// </summary>
	public static WbMissionEditorInspector window = null;
	/// <summary>
	/// True between a MouseDown on the header and the next MouseUp, so the drag continues even when
	/// the mouse leaves the header rect.
	/// </summary>
	private bool dragStarted = false;
	/// <summary>
	/// Offset from the window's top-left corner to the mouse, in screen coordinates, taken at
	/// MouseDown.
	/// </summary>
	private Vector2 diff = Vector2.zero;

	//SceneGUI
	private MissionEditorSceneGUI sceneGuiCallback = null;

	//Text Editor
	public DescriptionLanguage currentLanguage = DescriptionLanguage.German;

	//Advanced FoldOut
	public bool advancedFoldOut = false;
	/// <summary>
	/// Per-draw flag in drawDefaultFields that marks where the "Advanced Options" foldout header
	/// must be drawn; advancedFoldOut above keeps the open/closed state between draws.
	/// </summary>
	public bool advancedFoldOutStarted = false;

	/// <summary>
	/// Embedded editor for the earth logic parent of a digging, rolling or unload-bulk condition or
	/// a set-digging-terrain action. It is destroyed before being replaced, and on close, disable
	/// and destroy.
	/// </summary>
	private WbEarthLogicParentNewEditor diggingEditor = null;

	/// <summary>
	/// Mirrors WbTextManager.currentLanguage: German is "de", English is "en".
	/// </summary>
	public enum DescriptionLanguage{
		German,
		English,
	}

	/// <summary>
	/// Default position arguments of 0 keep the window where it is; a new rect is applied only when
	/// both x and y are non-zero. A window that would run past the bottom of the screen is moved
	/// up: with Screen.height 900, positionY 400 and height 700, the bottom would be 1100, so
	/// positionY becomes 200.
	/// </summary>
	public static void open(UnityEngine.Object selectedObject, WbMissionEditorNode selectedNode, WbMissionEditorMissionHierarchy  hierarchy, string header, float positionX = 0, float positionY = 0, float width = 400, float height = 700) {
		if (window == null) {
			// ShowPopup gives a window without a title bar, so OnGUI provides its own drag
			// handling and close button.
			window = ScriptableObject.CreateInstance<WbMissionEditorInspector>();
			window.ShowPopup();
		}
		window.selectedNode = selectedNode;
		window.header = header;
		// Clears the typed references so nothing from the previous selection survives into this
		// one.
		window.condition = null;
		window.action = null;
		window.submission = null;
		window.mission = null;
		if (selectedNode != null) {
			// The node's kind decides the cast. selectedObject must be of the matching type, or
			// the cast throws InvalidCastException.
			if (selectedNode.isConnectedObjectCondition()) {
				window.condition = (WbMissionCondition) selectedObject;
				// closeWindow resets this flag when the window closes.
				window.condition.isOpendInEditorInspector = true;

				if(window.condition != null){
					// Exact type comparison, so a subclass of WbConditionDigging gets no embedded
					// editor here. When its earth logic parent is null, the existing diggingEditor
					// is left in place.
					if(window.condition.GetType() == typeof(WbConditionDigging)){
						WbEarthLogicParent elp = ((WbConditionDigging)window.condition).earthLogicParent;
						if(elp != null){
							if(window.diggingEditor != null){
								DestroyImmediate(window.diggingEditor);
							}
							// Builds a fresh editor for the earth logic parent, points it at that
							// object and registers the condition with it; OnGUI and OnSceneGUI
							// then forward their drawing to this editor.
							window.diggingEditor = (WbEarthLogicParentNewEditor)Editor.CreateEditor(elp, typeof(WbEarthLogicParentNewEditor));
							window.diggingEditor.editorTarget = elp;
							window.diggingEditor.registerDiggingCondition((WbConditionDigging)window.condition);
						}
					} else if(window.condition.GetType() == typeof(WbConditionRolling)){
						WbEarthLogicParent elp = ((WbConditionRolling)window.condition).earthLogicParent;
						if(elp != null){
							if(window.diggingEditor != null){
								DestroyImmediate(window.diggingEditor);
							}
							window.diggingEditor = (WbEarthLogicParentNewEditor)Editor.CreateEditor(elp, typeof(WbEarthLogicParentNewEditor));
							window.diggingEditor.editorTarget = elp;
							window.diggingEditor.registerRollingCondition((WbConditionRolling)window.condition);
						}
					} else if(window.condition.GetType() == typeof(WbConditionUnloadBulk)){
						WbEarthLogicParent elp = ((WbConditionUnloadBulk)window.condition).earthLogicParent;
						if(elp != null){
							if(window.diggingEditor != null){
								DestroyImmediate(window.diggingEditor);
							}
							window.diggingEditor = (WbEarthLogicParentNewEditor)Editor.CreateEditor(elp, typeof(WbEarthLogicParentNewEditor));
							window.diggingEditor.editorTarget = elp;
							window.diggingEditor.registerUnloadBulkCondition((WbConditionUnloadBulk)window.condition);
						}
					}
				}
				
			} else if (selectedNode.isConnectedObjectAction()) {
				window.action = (WbMissionAction) selectedObject;
				window.action.isOpendInEditorInspector = true;


				if(window.action != null){
					// Among actions, only WbActionSetDiggingTerrain (exact type) gets an embedded
					// terrain editor.
					if(window.action.GetType() == typeof(WbActionSetDiggingTerrain)){
						WbEarthLogicParent elp = ((WbActionSetDiggingTerrain)window.action).earthLogicParent;
						if(elp != null){
							if(window.diggingEditor != null){
								DestroyImmediate(window.diggingEditor);
							}
							window.diggingEditor = (WbEarthLogicParentNewEditor)Editor.CreateEditor(elp, typeof(WbEarthLogicParentNewEditor));
							window.diggingEditor.editorTarget = elp;
							window.diggingEditor.registerSetDiggingTerrainAction((WbActionSetDiggingTerrain)window.action);
						}
					}
				}

			} else if (selectedNode.isConnectedObjectSubmission()) {
				// Submissions need no embedded editor; OnGUI draws their fields with
				// drawDefaultFields alone.
				window.submission = (WbSubMission) selectedObject;
			}
		} else {
			// Without a node, only an object whose exact type is WbMission is accepted. Anything
			// else leaves all typed fields null, and OnGUI then returns without drawing.
			if(selectedObject.GetType() == typeof(WbMission)){
				window.mission = (WbMission) selectedObject;
			}
		}
		window.currentObject = selectedObject;
		// Null when the selected object's type has no MissionEditorSceneGUI attribute; OnSceneGUI
		// then skips the callback.
		window.sceneGuiCallback = (MissionEditorSceneGUI) Attribute.GetCustomAttribute(selectedObject.GetType(), typeof(MissionEditorSceneGUI));
		window.opend = true;
		window.title = "Mission Editor Inspector";
		if (positionX != 0 && positionY != 0) {
			if(positionY+height > Screen.height){
				positionY -= (positionY + height) - Screen.height ;
			}
			window.position = new Rect (positionX, positionY, width, height);
		}
		window.Repaint ();
		// Removing before adding keeps the handler subscribed only once, however often open is
		// called on the same window.
		SceneView.onSceneGUIDelegate -= window.OnSceneGUI;
		SceneView.onSceneGUIDelegate += window.OnSceneGUI;

		//set language
		if(WbTextManager.currentLanguage == "en"){
			window.currentLanguage = DescriptionLanguage.English;
		} else if(WbTextManager.currentLanguage == "de"){
			window.currentLanguage = DescriptionLanguage.German;
		}

	}

	/// <summary>
	/// Only one of condition and action can be set, so only that one has its inspector flag
	/// cleared. Close then lets Unity run OnDisable and OnDestroy.
	/// </summary>
	public void closeWindow() {
		if (this.condition != null) {
			this.condition.isOpendInEditorInspector = false;
		} else if (this.action != null) {
			this.action.isOpendInEditorInspector = false;
		}
		DestroyImmediate(this.diggingEditor);
		this.diggingEditor = null;

		this.advancedFoldOutStarted = false;
		this.Close ();
	}

	/// <summary>
	/// The static window field is not cleared here; open relies on Unity's overloaded null
	/// comparison treating the destroyed instance as null.
	/// </summary>
	public void OnDestroy() {
		if (window != null) {
			SceneView.onSceneGUIDelegate -= window.OnSceneGUI;	
			DestroyImmediate(this.diggingEditor);
			this.diggingEditor = null;
		}
	}

	/// <summary>
	/// Also drops the scene callback, so OnSceneGUI does not call into the edited object after the
	/// window goes away.
	/// </summary>
	public void OnDisable() {
		if (window != null) {
			SceneView.onSceneGUIDelegate -= window.OnSceneGUI;		
			window.sceneGuiCallback = null;
			DestroyImmediate(this.diggingEditor);
			this.diggingEditor = null;
		}
	}

	/// <summary>
	/// Called lazily from OnGUI, because GUI.skin may only be read inside OnGUI. It runs again
	/// whenever headingStyle or the dragDrop texture is null.
	/// </summary>
	void setupGuiStyle() {
		headingStyle = new GUIStyle(EditorStyles.whiteLargeLabel);
		headingStyle.fixedHeight = 25f;
		headingStyle.stretchWidth = false;

		WbMissionEditorResourceManager.getElement(ref dragDrop,"dragAndDrop.png");
		WbMissionEditorResourceManager.getElement(ref dragDropHover,"dragAndDropHover.png");
		dragDropStyle = new GUIStyle(GUI.skin.box);
		dragDropStyle.normal.background = null;
		dragDropStyle.padding = new RectOffset(0,0,0,0);
		dragDropStyle.fixedWidth = 40f;
		dragDropStyle.fixedHeight = 20f;
		dragDropStyle.margin = new RectOffset(0,2,0,0);

		WbMissionEditorResourceManager.getElement(ref backgroundTexture,"listBackground.png");
		backgroundStyle = new GUIStyle(GUI.skin.box);
		backgroundStyle.normal.background = this.backgroundTexture;

		WbMissionEditorResourceManager.getElement(ref backgroundElementTexture,"listElementBackground.png");
		backgroundElementStyle = new GUIStyle(GUI.skin.box);
		backgroundElementStyle.normal.background = this.backgroundElementTexture;
		// A 6-pixel bottom border keeps that strip of the element background from stretching when
		// a row grows.
		backgroundElementStyle.border = new RectOffset(0,0,0,6);
		backgroundElementStyle.margin = new RectOffset(0,0,0,0);
	
		WbMissionEditorResourceManager.getElement(ref deleteButtonTexture,"minus.png");
		deleteButtonStyle = new GUIStyle(GUI.skin.button);
		deleteButtonStyle.fixedHeight = 20f;
		deleteButtonStyle.fixedWidth = 20f;
		deleteButtonStyle.normal.background = this.deleteButtonTexture;
		deleteButtonStyle.margin = new RectOffset(0,0,0,0);

		WbMissionEditorResourceManager.getElement(ref addButtonTexture,"plus.png");
		addButtonStyle = new GUIStyle(GUI.skin.button);
		addButtonStyle.fixedHeight = 20f;
		addButtonStyle.fixedWidth = 20f;
		addButtonStyle.normal.background = this.addButtonTexture;
		// Top overflow 1 and bottom -1 draw the plus background one pixel lower than the button
		// rect.
		addButtonStyle.overflow = new RectOffset(0,0,1,-1);
		addButtonStyle.margin = new RectOffset(0,0,0,0);

		arrowStyle = new GUIStyle(GUI.skin.box);
		// The 7-pixel top padding moves the arrow glyph down to line up with the list heading.
		arrowStyle.padding = new RectOffset (0,0,7,0);
		arrowStyle.border = new RectOffset (0, 0, 0, 0);
		arrowStyle.margin = new RectOffset (0, 0, 0, 0);
		arrowStyle.overflow = new RectOffset (0, 0, 0, 0);
		arrowStyle.alignment = TextAnchor.MiddleCenter;
		arrowStyle.fontSize = 10;
		arrowStyle.normal.background = null;
		arrowStyle.normal.textColor = new Color (0.36f, 0.36f, 0.36f, 1f);

		descriptionStyle = new GUIStyle (GUI.skin.textArea);
		descriptionStyle.normal.background = null;
	}

	/// <summary>
	/// Closing happens here, outside OnGUI, so the window is not destroyed in the middle of its own
	/// GUI pass.
	/// </summary>
	public void Update () {
		if(close){
			close = false;
			closeWindow ();
		}
		
	}

	/// <summary>
	/// Each event first handles undo, compile and hotkey events and picks the object to edit. It
	/// then draws the colored, draggable header and the reflected fields inside a scroll view.
	/// After that come the terrain editor and its warnings, and the description box for conditions.
	/// Finally it marks the object dirty if anything changed.
	/// </summary>
	public void OnGUI() {
		//fix undo
		Event currentEvent = Event.current;
		if (currentEvent.type == EventType.ValidateCommand) {
			switch (Event.current.commandName) {
				// A ValidateCommand event for undo or redo ends this pass before anything is
				// drawn.
				case "UndoRedoPerformed":
					return;
			}
		}

		//close at compile
		if(EditorApplication.isCompiling){
			// Only sets the flag; Update closes the window on its next call.
			close = true;
		}

		if (opend) {
			// Clearing focus once on open stops keystrokes from going to a text field that was
			// focused before.
			GUIUtility.keyboardControl = 0; //disable keyboard input for extra text fields (for typing back)
			opend = false;
		}

		//get current object
		UnityEngine.Object currentObject = null; 
		// Priority order matches open: condition, action, submission, then mission.
		if (this.condition != null) {
			currentObject = this.condition;
		} else if (this.action != null) {
			currentObject = this.action;
		} else if(this.submission != null){
			currentObject = this.submission;
		} else if(this.mission != null){
			currentObject = this.mission;
		} else {
			return;
		}
 
		//HotkeyAction
		HotkeyAction hk = (HotkeyAction) Attribute.GetCustomAttribute(currentObject.GetType(), typeof(HotkeyAction));
		if (hk != null) {
			if(currentEvent.type == EventType.KeyDown){
				List<KeyCode> listOfKeyCodes = new List<KeyCode>();
				if(currentEvent.alt){
					listOfKeyCodes.Add(KeyCode.LeftAlt);
					listOfKeyCodes.Add(KeyCode.RightAlt);
				}
				if(currentEvent.control){
					listOfKeyCodes.Add(KeyCode.LeftControl);
					listOfKeyCodes.Add(KeyCode.RightControl);
				}
				if(currentEvent.shift){
					listOfKeyCodes.Add(KeyCode.LeftShift);
					listOfKeyCodes.Add(KeyCode.RightShift);
				}
				listOfKeyCodes.Add(currentEvent.keyCode);
				currentObject.GetType ().GetMethod(hk.methodName).Invoke(currentObject,new object[] {listOfKeyCodes,Selection.gameObjects});
				currentEvent.Use();
			}
		}

		// Lazy style setup; see setupGuiStyle.
		if (headingStyle == null || dragDrop == null) {
			setupGuiStyle();
		}

		// r is the header area. It is used both for the colored splitter line and as the area that
		// accepts drag gestures.
		Rect r = EditorGUILayout.BeginVertical ();

		Color titleColor = Color.gray; 
		if (this.selectedNode != null) {
			if (this.selectedNode.isConnectedObjectCondition ()) {
				titleColor = WbMissionEditorColors.conditionColor;
			} else if (this.selectedNode.isConnectedObjectAction ()) {
				titleColor = WbMissionEditorColors.actionColor;
			} else if (this.selectedNode.isConnectedObjectSubmission ()) {
				titleColor = WbMissionEditorColors.submissionColor;
			}
		} else {
			if (currentObject.GetType() == typeof(WbMission)) {
				titleColor = WbMissionEditorColors.missionColor;
			}
		}
		WbEditorSplitter.Splitter (r, titleColor);
		EditorGUILayout.Space ();

		EditorGUILayout.BeginHorizontal ();
		EditorGUILayout.LabelField(header, headingStyle);
		GUILayout.FlexibleSpace ();

		// The debug-only button selects this editor window itself in the Unity inspector.
		if(WbMissionEditorMissionHierarchy.instance.debug && WbEditorGUI.ButtonUnexpanded("Select Window")){
			Selection.activeObject = this;
		}
		if(WbEditorGUI.ButtonUnexpanded("x")){
			this.closeWindow ();
		}
		EditorGUILayout.EndHorizontal ();
		EditorGUILayout.Space ();
		EditorGUILayout.EndVertical ();
		// Moves the borderless window by hand. At MouseDown the offset is stored; on each
		// MouseDrag the window is moved so that offset stays constant. For example, window x 100
		// and mouse x 130 give diff.x 30; dragging the mouse to 250 moves the window to x 220.
		if (r.Contains (currentEvent.mousePosition) || dragStarted) {
			if (currentEvent.type == EventType.MouseDown) {
				Vector2 globalPos = GUIUtility.GUIToScreenPoint (currentEvent.mousePosition);
				diff = new Vector2 (globalPos.x - position.x, globalPos.y - position.y);
				dragStarted = true;
				currentEvent.Use ();
			}
			if (currentEvent.type == EventType.MouseDrag) {
				Vector2 globalPos = GUIUtility.GUIToScreenPoint (currentEvent.mousePosition);
				position = new Rect (globalPos.x - diff.x, globalPos.y - diff.y, position.width, position.height);
				currentEvent.Use ();
			}
			if (currentEvent.type == EventType.MouseUp) {
				dragStarted = false;
				currentEvent.Use ();
			}
		}


		scrollView = EditorGUILayout.BeginScrollView (scrollView);
		if(currentObject != null){
			drawDefaultFields (currentObject);
		}

		//draw digging editor
		if(window.condition != null){
			if(window.condition.GetType() == typeof(WbConditionDigging)){
				WbConditionDigging diggingCondition = (WbConditionDigging)window.condition;

				// Warns, in red, until the polygon has at least 4 mark points and until target
				// heights have been stored. The terrain editor is drawn either way.
				if(diggingCondition.markPointIndices ==null || diggingCondition.markPointIndices.Count < 4){
					GUI.color = Color.red;
					WbEditorGUI.TextArea("Please add a polygon with at least 4 points to mark the area where the player has to digg!");
					GUI.color = Color.white;
				}

				if(diggingCondition.targetHeights == null || diggingCondition.targetHeights.Length == 0){
					GUI.color = Color.red;
					WbEditorGUI.TextArea("No digging data saved in this condition yet!");
					GUI.color = Color.white;
				}
				if(diggingEditor != null) {
					diggingEditor.OnInspectorGUI();
				}

			} else if(window.condition.GetType() == typeof(WbConditionRolling)){
				WbConditionRolling rollingCondition = (WbConditionRolling)window.condition;
				
				// Same checks as digging, but stored data means targetCompression here.
				if(rollingCondition.markPointIndices ==null || rollingCondition.markPointIndices.Count < 4){
					GUI.color = Color.red;
					WbEditorGUI.TextArea("Please add a polygon with at least 4 points to mark the area where the player has to roll!");
					GUI.color = Color.white;
				}
				
				if(rollingCondition.targetCompression == null || rollingCondition.targetCompression.Length == 0){
					GUI.color = Color.red;
					WbEditorGUI.TextArea("No rolling data saved in this condition yet!");
					GUI.color = Color.white;
				}
				if(diggingEditor != null) {
					diggingEditor.OnInspectorGUI();
				}

			} else if(window.condition.GetType() == typeof(WbConditionUnloadBulk)){
				WbConditionUnloadBulk unloadBulkCondition = (WbConditionUnloadBulk)window.condition;
				
				// When the bulk is delivered to the sandbox, neither the polygon warning nor the
				// terrain editor is shown.
				if(!unloadBulkCondition.deliverToSandbox){
					if(unloadBulkCondition.markPointIndices ==null || unloadBulkCondition.markPointIndices.Count < 4){
						GUI.color = Color.red;
						WbEditorGUI.TextArea("Please add a polygon with at least 4 points to mark the area where the player has to unload bulk!");
						GUI.color = Color.white;
					}
					if(diggingEditor != null) {
						diggingEditor.OnInspectorGUI();
					}
				}
				
			} 

		} else if(window.action != null){
			// The set-digging-terrain action shows only the embedded terrain editor, with no
			// warnings.
			if(window.action.GetType() == typeof(WbActionSetDiggingTerrain)){
				if(diggingEditor != null) {
					diggingEditor.OnInspectorGUI();
				}
			}
		} 

		EditorGUILayout.EndScrollView ();

		//Text Editor for Description
		if(this.condition != null){
			WbEditorSplitter.Splitter(WbMissionEditorColors.conditionColor, 1f);
			EditorGUILayout.LabelField("Description");
			using(new WbEditorGUIHorizontalBlock()){
				EditorGUILayout.TextArea(this.condition.getDescription(), descriptionStyle);
				this.currentLanguage = (DescriptionLanguage)EditorGUILayout.EnumPopup(this.currentLanguage,GUILayout.Width(70));
				if(this.currentLanguage == DescriptionLanguage.German){
					WbTextManager.currentLanguage = "de";
				} else if(this.currentLanguage == DescriptionLanguage.English){
					WbTextManager.currentLanguage = "en";
				}
			}
		}


		// Marks the selected asset dirty after any change in this pass, including values written
		// directly by reflection.
		if (GUI.changed) {
			EditorUtility.SetDirty(currentObject);
		}

		// Asks for another repaint after every event, so the window redraws continuously while
		// open; tooltips and drag highlights depend on this.
		Repaint ();
	}

	/// <summary>
	/// Visits the object's public instance fields in GetFields order and draws each one that is not
	/// hidden. Generic-typed fields go to ArrayField. Other fields get, in priority order: a
	/// language-key row, an inspector button, a slider, a selectable label, an on/off switch, an
	/// enum popup, or a PropertyField. A Description attribute adds a help icon after any of these.
	/// </summary>
	public void drawDefaultFields(UnityEngine.Object currentObject){
		Vector2 mousePos = Event.current.mousePosition;
		
		EditorGUILayout.Space ();

		SerializedObject obj = new SerializedObject (currentObject);
		obj.Update ();

		// The foldout header appears before the first field declared on WbMissionCondition, or
		// before the first field at all when the object's exact type is WbMissionCondition. Every
		// later field in GetFields order counts as advanced and is hidden while the foldout is
		// collapsed.
		this.advancedFoldOutStarted = false;
		bool advancedStarted = false;
		FieldInfo[] infos = currentObject.GetType ().GetFields(BindingFlags.Public|BindingFlags.Instance);

		foreach (FieldInfo info in infos) {
			if (info != null && Attribute.GetCustomAttribute(info,typeof(HideInMissionEditorInspector)) == null ) {


				//editor only
				if(	Attribute.GetCustomAttribute (info, typeof(WbMissionEditorOnly)) != null && !WbMissionEditorMissionHierarchy.instance.WbEditor) {
					continue;
				}

				if (info.DeclaringType == typeof(WbMissionCondition) || info.ReflectedType == typeof(WbMissionCondition)) {
					if (!this.advancedFoldOutStarted && !advancedStarted) {
						this.advancedFoldOutStarted = true;
						advancedStarted = true;
					}
				}
				
				if (this.advancedFoldOutStarted) {
					// Drawn once per pass; the double indent applies to every advanced field after
					// it until indentLevel is reset at the end.
					this.advancedFoldOut = WbEditorGUI.Foldout(this.advancedFoldOut,"Advanced Options");
					this.advancedFoldOutStarted = false;
					EditorGUILayout.Space ();
					EditorGUI.indentLevel++;
					EditorGUI.indentLevel++;
				}

				// Ordinary fields always draw; advanced fields draw only while the foldout is
				// open.
				if(!advancedStarted || this.advancedFoldOut){

					MissionEditorObjectsNotEditable notEditable = (MissionEditorObjectsNotEditable)Attribute.GetCustomAttribute (info, typeof(MissionEditorObjectsNotEditable));
					// A non-editable field is drawn disabled, and GUI.enabled is set back to true
					// after the field.
					if  (notEditable != null)
						GUI.enabled = false;

					EditorGUILayout.BeginHorizontal();
					EditorGUILayout.BeginVertical();
					bool callDefaultArrayField = false;
					if(info.FieldType.IsGenericType){

						SerializedProperty prop = obj.FindProperty (info.Name);
						// Drop callback for list fields. Prefab assets yield null. A prefab
						// instance yields the Resources-relative path of its prefab, without
						// extension: "Assets/Game/Resources/Vehicles/Truck.prefab" has "Resources"
						// at 12, so the slice starts at 22 (past "Resources/") and runs to
						// ".prefab" at 36, giving "Vehicles/Truck".
						this.ArrayField(currentObject, info, prop,typeof(GameObject),delegate(UnityEngine.Object droppedObject){
							PrefabType pType = PrefabUtility.GetPrefabType(droppedObject);
							if(pType == PrefabType.Prefab){
								return null;
							}else if(pType == PrefabType.PrefabInstance){
								UnityEngine.Object parent = PrefabUtility.GetPrefabParent(droppedObject);
								string fullPath = AssetDatabase.GetAssetPath(parent);
								int resourcesIndex = fullPath.IndexOf("Resources");
								int prefabIndex = fullPath.IndexOf(".prefab");
								if(resourcesIndex > 0 && prefabIndex > 0){
									fullPath = fullPath.Substring(resourcesIndex+10,prefabIndex-(resourcesIndex+10));
									return fullPath;
								}
							}
							return null;
						});

						callDefaultArrayField = true;
					} 

					if(!callDefaultArrayField){

						LanguageID langID = (LanguageID) Attribute.GetCustomAttribute (info, typeof(LanguageID));
						ShowSpecialIfTrue showSpecial = (ShowSpecialIfTrue) Attribute.GetCustomAttribute(info, typeof(ShowSpecialIfTrue));
						InspectorButton invokeButtonClick= (InspectorButton) Attribute.GetCustomAttribute(info, typeof(InspectorButton));
						MissionEditorSlider sliderMinMax= (MissionEditorSlider) Attribute.GetCustomAttribute(info, typeof(MissionEditorSlider));
						MissionEditorFieldName fieldName = (MissionEditorFieldName) Attribute.GetCustomAttribute(info, typeof(MissionEditorFieldName));
						MissionEditorSelectableLabel selectableLabel =(MissionEditorSelectableLabel) Attribute.GetCustomAttribute(info, typeof(MissionEditorSelectableLabel));

						string fName = (fieldName != null) ? fieldName.name : info.Name;
						bool drawField = false;

						// The named method on the declaring type returns whether the field gets
						// the special language-key row instead of normal widgets. With drawField
						// true but no LanguageID attribute, the field draws nothing.
						if (showSpecial != null) {
							drawField = (bool)info.DeclaringType.GetMethod (showSpecial.methodName).Invoke (currentObject, new object[0]); 
						}

						//editor only language
						if(langID != null){
							// Outside WbEditor mode drawField is forced false, so a language-ID
							// field falls through to the ordinary widgets below.
							if(WbMissionEditorMissionHierarchy.instance != null && !WbMissionEditorMissionHierarchy.instance.WbEditor){
								drawField = false;
							}
						}

						if(drawField){

							if(langID != null){
								EditorGUILayout.BeginHorizontal();
								SerializedProperty property = obj.FindProperty (info.Name);
								drawLanguageField (fName, property, this, mousePos);
								EditorGUILayout.EndHorizontal();
							}

						} else {

							bool doPropertyField = true;
							
							
							ShowIfTrue showIf= (ShowIfTrue) Attribute.GetCustomAttribute(info, typeof(ShowIfTrue));
							if (showIf != null) {
								// The named bool method on the declaring type decides whether the
								// field is visible at all.
								doPropertyField = (bool)info.DeclaringType.GetMethod (showIf.methodName).Invoke (currentObject, new object[0]);
							}
							
							// The callback is passed by name to the enum popup, and is invoked
							// directly with the new value after a PropertyField edit.
							OnValueChangedCallback onValueChangedCallback = (OnValueChangedCallback) Attribute.GetCustomAttribute(info, typeof(OnValueChangedCallback));
							

							if(doPropertyField){

								EditorGUILayout.BeginHorizontal ();
								
								// The button acts on the attribute's exact type: bool toggles the
								// field, MonoBehaviour selects the component's GameObject if set,
								// GameObject selects it directly.
								if(invokeButtonClick != null){
									
									if (WbEditorGUI.ButtonUnexpanded (invokeButtonClick.text)) {
										if(invokeButtonClick.type == typeof(bool)){
											info.SetValue(currentObject, !(bool)info.GetValue(currentObject));
										}
										if(invokeButtonClick.type == typeof(MonoBehaviour)){
											object o = info.GetValue(currentObject);
											if(o != null){
												Selection.activeGameObject = ((MonoBehaviour)o).gameObject;
											}
										}
										if(invokeButtonClick.type == typeof(GameObject)){
											Selection.activeGameObject = (GameObject)info.GetValue(currentObject);
										}
									}
								} else if(sliderMinMax != null){
									// The slider path unboxes the field as float; a field of any
									// other type throws here.
									float val = (float)info.GetValue(currentObject);
									info.SetValue(currentObject,WbEditorGUI.Slider(fName,val,sliderMinMax.minValue, sliderMinMax.maxValue, sliderMinMax.minValueToShow, sliderMinMax.maxValueToShow, sliderMinMax.labelAfterInput));
								} else if(selectableLabel != null){
									// The string is shown selectable for copying, but cannot be
									// edited.
									string val = (string)info.GetValue(currentObject);

									EditorGUILayout.BeginHorizontal();
									EditorGUILayout.PrefixLabel(fName);
									EditorGUILayout.SelectableLabel(val);
									EditorGUILayout.EndHorizontal();
								

								} else {
									
									ShowOnlyEnumValues onlyEnumValues = (ShowOnlyEnumValues) Attribute.GetCustomAttribute(info, typeof(ShowOnlyEnumValues));
									
									//general: bool
									if(info.FieldType == typeof(bool)){
										// Bools and enums are written straight to the object by
										// reflection rather than through the SerializedObject,
										// which is why OnGUI marks the object dirty itself.
										bool value = (bool)info.GetValue(currentObject);
										info.SetValue(currentObject,WbEditorGUI.OnOffSwitch(fName, value));
									}
									//general: enum
									else if(info.FieldType.IsEnum){
										string[] values = null;
										string callback = string.Empty;
										
										// include shows only the listed names. Otherwise the
										// listed names are removed from all names: enum {A, B, C}
										// excluding "B" shows ["A", "C"]. values stays null
										// without the attribute.
										if(onlyEnumValues != null){
											if(onlyEnumValues.include) {
												values = onlyEnumValues.values;
											} else {
												List<string> currentEnumValues = new List<string>();
												foreach(string enumValue in Enum.GetNames(info.FieldType)){
													if(!onlyEnumValues.values.Contains(enumValue)){
														currentEnumValues.Add(enumValue);
													}
												}
												values = currentEnumValues.ToArray();
											}
										}

										if(onValueChangedCallback != null){
											callback = onValueChangedCallback.methodName;
										}

										info.SetValue(currentObject,WbEditorGUI.EnumPopup(fName, (Enum)info.GetValue(currentObject), currentObject, callback, values));

									} else {
										//others
										SerializedProperty property = obj.FindProperty (info.Name);
										if(property != null){
											// GUI.changed is saved and reset so the check below
											// sees only this field's edit; the outer value is
											// restored afterwards.
											bool guiCHanged = GUI.changed;
											GUI.changed = false;
											EditorGUILayout.PropertyField (property, new GUIContent(fName,string.Empty),GUILayout.ExpandWidth(true));
											// Applied before the callback so that GetValue passes
											// it the edited value.
											obj.ApplyModifiedProperties();

											if(GUI.changed){
												if(onValueChangedCallback != null){
													MethodInfo mInfo = currentObject.GetType().GetMethod(onValueChangedCallback.methodName);
													if(mInfo!=null){
														mInfo.Invoke(currentObject,new object[]{
															info.GetValue(currentObject)
														});
													} else {
														Debug.Log("Callback Method '"+onValueChangedCallback.methodName+"' not found!");
													}
												}
											}

											GUI.changed = guiCHanged;

											// Dropping onto the field calls the named method with
											// the first dragged object, index 0 and true. Once
											// such a field is reached, a DragPerform event is
											// consumed even when it lands outside the field.
											DragAndDropAction ddA = (DragAndDropAction) Attribute.GetCustomAttribute(info, typeof(DragAndDropAction));
											if(ddA != null){
												Rect r = GUILayoutUtility.GetLastRect();
												Event evt = Event.current; 
												if (evt.type == EventType.DragPerform){
													 if(r.Contains(evt.mousePosition)){
														currentObject.GetType ().GetMethod(ddA.methodName).Invoke(currentObject, new object[] {
															DragAndDrop.objectReferences[0],
															0,
															true
														});
													}
													evt.Use();
												} else if(evt.type == EventType.DragUpdated){
													if(r.Contains(evt.mousePosition)){
														DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
														evt.Use();
													}
												}
											}
										}
									}
								}

								

								Description desc = Attribute.GetCustomAttribute(info, typeof(Description)) as Description;
								// Instructions 
								if(desc != null){
									// The tooltip shows only during Repaint while the mouse is
									// over the question-mark button. A texture is loaded only when
									// the attribute names one.
									GUILayout.Button(string.Empty, WbEditorStyles.QuestionMarkStyle, GUILayout.Width(20));
									Rect r = GUILayoutUtility.GetLastRect ();
									if(Event.current.type == EventType.Repaint && r.Contains(Event.current.mousePosition)) {
										Texture2D infoTex = null;
										if(desc.textureName.Length > 0){
											WbMissionEditorResourceManager.getElement(ref infoTex,desc.textureName);
										}
										WbEditorGUI.Tooltip (desc.text, infoTex);
									} else {
										WbEditorGUI.TooltipClose (desc.text);
									}
								}
								
								EditorGUILayout.EndHorizontal();
							}
							EditorGUILayout.Space ();
						}
					}
					EditorGUILayout.EndVertical();
					
					EditorGUILayout.EndHorizontal();
					
					GUI.enabled = true;
				}

			}
		}

		if (this.advancedFoldOutStarted) {
			EditorGUI.indentLevel--;
			EditorGUI.indentLevel--;
		}

		obj.ApplyModifiedProperties ();
		// Resets indentation to 0 at the end of every pass, which also ends the advanced-section
		// indent.
		EditorGUI.indentLevel = 0;
	}

	/// <summary>
	/// Looks up the toolbar search-field styles from the current skin and a large white label with
	/// a fixed 25-pixel height.
	/// </summary>
	void setupGUIStyle() {
		this.searchField = GUI.skin.FindStyle ("ToolbarSeachTextField");
		this.searchDelete = GUI.skin.FindStyle ("ToolbarSeachCancelButton");
		this.largeWhiteLabel = EditorStyles.whiteLargeLabel;
		this.largeWhiteLabel.fixedHeight = 25f;
	}


	public void drawLanguageIdInput(SerializedProperty property){
	}

	private int selectedSection = -1;
	private int selectedID = -1;
	private int selectedSearchID = -1;
	private WbTextData textData = null;
	private bool advancedSearch = false;
	private int searchTextLanguage = 0;

	private string[] searchLanguages = new string[]{"de","en"};
	private List<string> searchedIds = new List<string>();
	private string searchString = string.Empty;
	private string newId = string.Empty;
	private string newDe = string.Empty;
	private string newEn = string.Empty;
	private string newSection = string.Empty;
	private GUIStyle searchField = null;
	private GUIStyle searchDelete = null;
	private GUIStyle largeWhiteLabel = null;

	/// <summary>
	/// Draws a collapsible list. The heading and arrow toggle isExpanded, and each element row has
	/// a drop target, its index, a PropertyField and a delete button. The footer can hold Select
	/// All, a drop box for many objects, delete-all and add. Each of these uses a method named by
	/// an attribute on the field and is invoked on obj through the field's declaring type. The
	/// caller's indent level and GUI.enabled are restored at the end.
	/// </summary>
	public void ArrayField(object obj, FieldInfo listField, SerializedProperty list, System.Type displayType, WbMissionEditorInspectorDropCallback callback){
		Event currentEvent = Event.current;
		bool guiEnabled = GUI.enabled;
		//remember the indentLevel to restore it at the end
		int currentEditorIndentLevel = EditorGUI.indentLevel;
		
		bool optionsChanged = true; //if true, redraw array
		int arrayDepth = list.depth;
		// An empty list is forced open, so the footer buttons for adding stay reachable.
		if (list.arraySize == 0) {
			list.isExpanded = true;
		}


		DragAndDropAction dDA = (DragAndDropAction) Attribute.GetCustomAttribute(listField, typeof(DragAndDropAction));
		ListAddEmptyAction lAEA = (ListAddEmptyAction) Attribute.GetCustomAttribute(listField, typeof(ListAddEmptyAction));
		ListAddDragDropAction lADDA = (ListAddDragDropAction) Attribute.GetCustomAttribute(listField, typeof(ListAddDragDropAction));
		ListDeleteAction lDA = (ListDeleteAction) Attribute.GetCustomAttribute(listField, typeof(ListDeleteAction));
		ListDeleteAllAction lDAA = (ListDeleteAllAction) Attribute.GetCustomAttribute(listField, typeof(ListDeleteAllAction));
		MissionEditorFieldName fieldName = (MissionEditorFieldName) Attribute.GetCustomAttribute(listField, typeof(MissionEditorFieldName));
		MissionEditorListObjectsNotEditable notEditable = (MissionEditorListObjectsNotEditable) Attribute.GetCustomAttribute(listField, typeof(MissionEditorListObjectsNotEditable));
		SelectAll selectAll = (SelectAll) Attribute.GetCustomAttribute(listField, typeof(SelectAll));
		
		EditorGUILayout.Space ();
		EditorGUILayout.Space ();
		EditorGUILayout.BeginHorizontal();
		
		string fName = (fieldName != null) ? fieldName.name : list.name;
		// The heading is a button: clicking the list name toggles it, just like the arrow.
		if (GUILayout.Button (fName,headingStyle)) {
			list.isExpanded = !list.isExpanded;
		}
		if (list.isExpanded) {
			if (GUILayout.Button(new GUIContent("▼","Collapse Content"),arrowStyle)) {
				list.isExpanded = !list.isExpanded;
			}
		} else {
			if (GUILayout.Button(new GUIContent("▲","Expand Content"),arrowStyle)) {
				list.isExpanded = !list.isExpanded;
			}
		}
		

		//info
		Description desc = Attribute.GetCustomAttribute(listField, typeof(Description)) as Description;
		
		
		if(desc != null){
			Rect r = EditorGUILayout.BeginVertical ();
			r.width = 20f;
			GUILayout.Button(string.Empty, WbEditorStyles.QuestionMarkStyle);
			EditorGUILayout.EndVertical();
			if(Event.current.type == EventType.Repaint && r.Contains(Event.current.mousePosition)) {
				WbEditorGUI.Tooltip (desc.text);
			} else {
				WbEditorGUI.TooltipClose (desc.text);
			}
		}

		
		EditorGUILayout.EndHorizontal();
		
		EditorGUILayout.Space ();

		if (list.isExpanded) {
			
			var vPos = EditorGUILayout.BeginVertical();
			GUI.Box(vPos,string.Empty,backgroundStyle);
			// i advances only when the row was not deleted. After a deletion the same index is
			// visited again, now holding the next element: deleting index 2 of 5 leaves 4
			// elements, and i stays 2.
			for(int i = 0;i< list.arraySize;){
				SerializedProperty element = list.GetArrayElementAtIndex(i);
                // Skips entries that are not nested deeper than the list property itself.
                if (arrayDepth >= element.depth){
                    i++;
                    continue;
                }
				
				
				if(element.name == "size"){
					i++;
					continue;
				}
				
				var backgroundPosition = EditorGUILayout.BeginVertical();
				EditorGUILayout.BeginHorizontal();
				GUI.Box(backgroundPosition, string.Empty, backgroundElementStyle);
				
				
				var dragDropBox = EditorGUILayout.BeginHorizontal();
				
				GUILayout.Space(40);
				
				EditorGUILayout.BeginVertical();
				Texture2D ddT = dragDrop;
				// Dropping onto a row calls the field's DragAndDropAction method with the first
				// dragged object, the row index and true. Without that attribute it logs an error
				// instead.
				if((Event.current.type == EventType.DragPerform)){
					if(dragDropBox.Contains(currentEvent.mousePosition)){
						if(dDA != null){
							listField.DeclaringType.GetMethod(dDA.methodName).Invoke(obj, new object[] {
								DragAndDrop.objectReferences[0],
								i,
								true
							});
						} else {
							Debug.LogError("No Callback for Drag and Drop defined");
						}
						currentEvent.Use();
					}
				} else if((Event.current.type == EventType.DragUpdated)){
					if(dragDropBox.Contains(currentEvent.mousePosition)){
						DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
						currentEvent.Use();
					}
				} else if(Event.current.type == EventType.Repaint){
					// The hover texture shows only while a copy-drag is over this row.
					if(DragAndDrop.visualMode == DragAndDropVisualMode.Copy){
						if(dragDropBox.Contains(currentEvent.mousePosition)){
							ddT = dragDropHover;
						} else {
							ddT = dragDrop;
						}
					} else {
						ddT = dragDrop;
					}
				}
				GUI.Box(dragDropBox,ddT,dragDropStyle);
				EditorGUILayout.EndVertical();
				// Shows the element's position in the list.
				GUILayout.Label("" + i,GUILayout.Width(30));
				
				EditorGUILayout.BeginVertical ();

				EditorGUILayout.BeginHorizontal();
				if(notEditable != null){
					GUI.enabled = false;
				}
				optionsChanged = EditorGUILayout.PropertyField (element, GUIContent.none, true,GUILayout.MinWidth(20));
				if(notEditable != null){
					GUI.enabled = true;
				}
				EditorGUILayout.EndHorizontal();

				if (element.isExpanded) {
					GUILayout.Space (10);
				}

				EditorGUILayout.EndVertical ();
				
				EditorGUILayout.EndHorizontal();
			
				// With a ListDeleteAction the named method removes index i. Otherwise the element
				// is removed from the serialized array directly.
				if(GUILayout.Button(String.Empty,deleteButtonStyle)){
					if(lDA != null){
						listField.DeclaringType.GetMethod(lDA.methodName).Invoke(obj, new object[] {
							i
						});
					} else {
						list.DeleteArrayElementAtIndex(i);
					}
				} else {
					i++;
				}
				
				EditorGUILayout.EndHorizontal();
				EditorGUILayout.EndVertical();
			}
			EditorGUILayout.EndVertical();
			
			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			
			if(selectAll != null){
				if(WbEditorGUI.ButtonUnexpanded("Select All")){
					listField.DeclaringType.GetMethod(selectAll.methodName).Invoke(obj, new object[] {
					});
				}
			}
			
			
			//Drag and drop Box
			if(lADDA != null){
				var dragDropBox = EditorGUILayout.BeginHorizontal ();
				GUILayout.Space(40);
				EditorGUILayout.BeginVertical();
				GUILayout.Space(20);
				Texture2D ddT = dragDrop;
				if((Event.current.type == EventType.DragPerform)){
					if(dragDropBox.Contains(currentEvent.mousePosition)){
						listField.DeclaringType.GetMethod(lADDA.methodName).Invoke(obj, new object[] {
							DragAndDrop.objectReferences
						});
						currentEvent.Use();
					} 
				} else if((Event.current.type == EventType.DragUpdated)){
					if(dragDropBox.Contains(currentEvent.mousePosition)){
						DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
						currentEvent.Use();
					} 
				} else if(Event.current.type == EventType.Repaint){
					if(DragAndDrop.visualMode == DragAndDropVisualMode.Copy){
						if(dragDropBox.Contains(currentEvent.mousePosition)){
							ddT = dragDropHover;
						} else {
							ddT = dragDrop;
						}
					} else {
						ddT = dragDrop;
					}
				}
				GUI.Box(dragDropBox,ddT,dragDropStyle);
				EditorGUILayout.EndVertical();
				EditorGUILayout.EndHorizontal();
			}
			
			if(lDAA != null && list.arraySize > 0){
				// Shown only for non-empty lists. Because of the short-circuit, the confirmation
				// dialog opens only after the button is clicked, and deletion runs only on "Ok".
				if(GUILayout.Button(string.Empty, deleteButtonStyle) && EditorUtility.DisplayDialog("Delete Objects", "Really delete all Objects from list?", "Ok","Cancel")){
					listField.DeclaringType.GetMethod(lDAA.methodName).Invoke(obj, new object[] {
					});
				}
			}
			if(lAEA != null){
				// The plus button calls the ListAddEmptyAction method with no arguments.
				if(GUILayout.Button(string.Empty, addButtonStyle)){
					listField.DeclaringType.GetMethod(lAEA.methodName).Invoke(obj, new object[] {
					});
				}
			}
			
			
			
			EditorGUILayout.EndHorizontal();
		}
		
		
		GUILayout.Space (20);
		EditorGUI.indentLevel = currentEditorIndentLevel;
		GUI.enabled = guiEnabled;
	}

	/// <summary>
	/// Unity calls this a few times per second, which keeps the shared window repainting even
	/// without input.
	/// </summary>
	public void OnInspectorUpdate() {
		if (window != null) {
			window.Repaint ();
		}
	}

	/// <summary>
	/// Runs for every scene view repaint while subscribed by open. It forwards to the embedded
	/// terrain editor, then calls the MissionEditorSceneGUI method named on the selected object's
	/// type with no arguments. Hotkeys then work as in OnGUI, but here the event is not consumed.
	/// </summary>
	public void OnSceneGUI(SceneView scene){
		if (this.diggingEditor != null) {
			this.diggingEditor.OnSceneGUI();
		}
		if (sceneGuiCallback != null && currentObject != null) {
			currentObject.GetType().GetMethod(sceneGuiCallback.methodName).Invoke(currentObject,new object[]{});
		}

		//hotkeys
		HotkeyAction hk = (HotkeyAction) Attribute.GetCustomAttribute(currentObject.GetType(), typeof(HotkeyAction));
		if (hk != null) {
			Event currentEvent = Event.current;
			if(currentEvent.type == EventType.KeyDown){
				List<KeyCode> listOfKeyCodes = new List<KeyCode>();
				if(currentEvent.alt){
					listOfKeyCodes.Add(KeyCode.LeftAlt);
					listOfKeyCodes.Add(KeyCode.RightAlt);
				}
				if(currentEvent.control){
					listOfKeyCodes.Add(KeyCode.LeftControl);
					listOfKeyCodes.Add(KeyCode.RightControl);
				}
				if(currentEvent.shift){
					listOfKeyCodes.Add(KeyCode.LeftShift);
					listOfKeyCodes.Add(KeyCode.RightShift);
				}
				listOfKeyCodes.Add(currentEvent.keyCode);
				currentObject.GetType ().GetMethod(hk.methodName).Invoke(currentObject,new object[] {listOfKeyCodes,Selection.gameObjects});
			}
		}
	}

	/// <summary>
	/// Receives the object dropped on a list and returns the value to use for it; the callback
	/// built in drawDefaultFields returns a resource path or null.
	/// </summary>
	public delegate object WbMissionEditorInspectorDropCallback(UnityEngine.Object obj);

	/// <summary>
	/// Shows the key read-only plus a button that opens the language key manager. When a key is
	/// chosen there, it is written into the property and applied, keyboard focus is cleared and
	/// callingWindow is repainted.
	/// </summary>
	public static void drawLanguageField(string labelName, SerializedProperty property, EditorWindow callingWindow, Vector2 globalMousePos){
		GUI.enabled = false;
		EditorGUILayout.TextField(labelName, property.stringValue);
		GUI.enabled = true;
		if(GUILayout.Button(new GUIContent(string.Empty, "Open Language Key Manager"), WbEditorStyles.LanguageManagerButtonStyle)){
			// Opens 30 units right of and below the mouse, measured from the shared inspector
			// window's origin, so the static window must exist.
			WbMissionEditorLanguageWindow.open(property.stringValue, window.position.x + globalMousePos.x + 30f, window.position.y + globalMousePos.y + 30f, 500f, 750f);
			WbMissionEditorLanguageWindow.instance.OnChosen += delegate(string retValue){
				property.stringValue = retValue;
				property.serializedObject.ApplyModifiedProperties();
				GUIUtility.keyboardControl = 0;
				if(callingWindow != null){
					callingWindow.Repaint();
				}
			};
		}
	}

	/// <summary>
	/// Rect-based variant: the text field takes the width minus 25, and a 20-wide button follows
	/// right after it. A width of 300 gives a 275-wide field and the button at x + 275. Without a
	/// calling window, both popup coordinates are set to half of Screen.width.
	/// </summary>
	public static void drawLanguageField(string labelName, Rect position, SerializedProperty property, EditorWindow callingWindow, Vector2 globalMousePos){
		GUI.enabled = false;
		Rect r1 = position;
		r1.width -= 25f;
		EditorGUI.TextField(r1, labelName, property.stringValue);
		GUI.enabled = true;
		Rect r2 = position;
		r2.x += r1.width;
		r2.width = 20f;
		if(GUI.Button(r2, new GUIContent(string.Empty, "Open Language Key Manager"), WbEditorStyles.LanguageManagerButtonStyle)){
			Vector2 callingWindowPosition = new Vector2(0f,0f);
			if(callingWindow != null){
				callingWindowPosition.x = window.position.x + globalMousePos.x + 30f;
				callingWindowPosition.y = window.position.y + globalMousePos.y + 30f;
			} else {
				callingWindowPosition.x = Screen.width *0.5f;
				callingWindowPosition.y = Screen.width *0.5f;
			}
			WbMissionEditorLanguageWindow.open(property.stringValue, callingWindowPosition.x, callingWindowPosition.y, 500f, 750f);
			WbMissionEditorLanguageWindow.instance.OnChosen += delegate(string retValue){
				property.stringValue = retValue;
				property.serializedObject.ApplyModifiedProperties();
				GUIUtility.keyboardControl = 0;
				if(callingWindow != null){
					callingWindow.Repaint();
				}
			};
		}
	}
}
