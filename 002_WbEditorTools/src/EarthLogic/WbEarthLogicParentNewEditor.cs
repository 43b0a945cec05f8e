/*
 * Provides a custom inspector and scene-view editor for a WbEarthLogicParent terrain: it edits
 * per-vertex heights, compression marks and colours, and moves that data to and from one
 * registered digging, rolling or unload-bulk condition or set-digging-terrain action. A caller
 * first sets editorTarget and registers one of those objects through a register method, which
 * clears the other three and rebuilds the target's polygon from the stored mark indices.
 * OnInspectorGUI shows either a Setup panel (save, load, clear, reset) or a Tools panel (brush
 * sliders, polygon tool, paint swatches). OnSceneGUI raycasts the mouse into the scene and uses
 * the target's Kdtree to find vertices under the brush, applying the chosen tool while the left
 * button is held. Brush radius, strength and paint colour live in WbEarthLogicParentEditor's
 * static fields, and polyPoints and markPointIndices on the target are kept index-aligned on every
 * scene pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;

public class WbEarthLogicParentNewEditor : Editor
{
    public static float radius = 1f;
    public static float strength = -0.05f;
    public static float rotation = 45f;
    public static Color paintColor = Color.black;
    /// <summary>
    /// Static, so the value outlives individual editor instances; the polygon tool's switch reads
    /// and writes this field, while the circle brush uses WbEarthLogicParentEditor.doSmoothing.
    /// </summary>
    public static bool doSmoothing = true;
    /// <summary>
    /// Must be assigned by whoever creates this editor; while it is null both OnInspectorGUI and
    /// OnSceneGUI return at once and draw nothing.
    /// </summary>
    public WbEarthLogicParent editorTarget;
    /// <summary>
    /// Setup shows the save/load/clear panel and removes the brush projector; Tools enables
    /// brushes, polygon handles and event handling in the scene view.
    /// </summary>
    private WbEarthLogicNewToolMode selectedToolMode = WbEarthLogicNewToolMode.Setup;
    private WbEarthLogicEditTool selectedEditTool;
    /// <summary>
    /// Brush outline created lazily from a Resources prefab in OnSceneGUI, hidden from the
    /// hierarchy, and destroyed on disable, in Setup mode, or when a non-brush tool is picked.
    /// </summary>
    private Projector projector;
    /// <summary>
    /// The register methods leave at most one of these four non-null; Save and Load test them in
    /// this order: digging, rolling, unload bulk, action.
    /// </summary>
    public WbConditionDigging diggingCondition = null;
    public WbConditionRolling rollingCondition = null;
    public WbConditionUnloadBulk unloadBulkCondition = null;
    public WbActionSetDiggingTerrain setDiggingTerrainAction = null;
    /// <summary>
    /// Offset added to the current y of each vertex inside the polygon, not an absolute height; the
    /// slider limits it to -5..5, or -10..5 for a drilling digging condition.
    /// </summary>
    private float setHeight;
    /// <summary>
    /// Recomputed on every inspector pass: true when any of the three conditions is registered,
    /// false for the action or nothing; passed straight into the setPosition calls.
    /// </summary>
    private bool setTargetHeight = true;
    public bool hitPointSaved;
    /// <summary>
    /// Frozen brush centre used during an Alt+Shift right-drag, so the circle stays put while the
    /// mouse moves to change radius and strength; released once Alt or Shift is let go.
    /// </summary>
    public Vector3 savedHitPoint = Vector3.zero;
    /// <summary>
    /// Anchor for drag deltas, reset on every right mouse down so the first drag step measures from
    /// the click point.
    /// </summary>
    private Vector2 lastMousePosition = Vector2.zero;
    /// <summary>
    /// Limits for the radius and strength sliders and for the clamp applied during Alt+Shift drag
    /// adjustment.
    /// </summary>
    private float radiusMin = 0.1f;
    private float radiusMax = 3f;
    private float strengthMin = -0.1f;
    private float strengthMax = 0.1f;
    /// <summary>
    /// True from a left mouse down until mouse up, mouse move or an Ignore event; while it is true
    /// the brush is applied on every scene event.
    /// </summary>
    private bool startForming;
    /// <summary>
    /// Parallel to editorTarget.polyPoints: slot i holds the terrain vertex nearest polygon point
    /// i, or null until a match is found.
    /// </summary>
    private List<WbEarthLogicVertex> polygonPoints = new List<WbEarthLogicVertex>();
    /// <summary>
    /// Unity transform tool active before this editor opened, restored in OnDisable.
    /// </summary>
    private Tool lastTool = Tool.None;

    private void OnEnable()
    {
        // Hides the move/rotate/scale gizmo so left clicks in the scene reach the terrain tools
        // instead of the object's handles.
        lastTool = Tools.current;
        Tools.current = Tool.None;
    }

    private void OnDisable()
    {
        Tools.current = lastTool;
        // Unity keeps the hidden-tools flag in a private static field, so it is reset through
        // reflection to make the transform handles visible again.
        var hiddenField = typeof(Tools).GetField("s_Hidden", BindingFlags.NonPublic | BindingFlags.Static);
        hiddenField.SetValue(null, false);
        // Removes the hidden projector object so it does not stay in the scene after the editor
        // closes.
        if (projector != null)
        {
            DestroyImmediate(projector.gameObject);
        }
    }

    /// <summary>
    /// Draws the mode toolbar and then either the Setup panel or the Tools panel; the buttons act
    /// immediately on the target and on the registered condition or action.
    /// </summary>
    public override void OnInspectorGUI()
    {
        if (editorTarget == null)
        {
            return;
        }
        if (diggingCondition != null || rollingCondition != null || unloadBulkCondition != null)
        {
            setTargetHeight = true;
        }
        else
        {
            setTargetHeight = false;
        }

        Event evt = Event.current;
        selectedToolMode = (WbEarthLogicNewToolMode) WbEditorGUI.EnumToolbar(selectedToolMode, GUILayout.Height(35));
        WbEditorSplitter.Splitter(Color.white, 2f);
        if (selectedToolMode == WbEarthLogicNewToolMode.Setup)
        {
            EditorGUILayout.BeginHorizontal();
            // Save copies the terrain's current per-vertex state into the registered object;
            // arrays are sized to EarthVertices.Count and filled in list order, so index i always
            // refers to the same vertex that Load later checks by length.
            if (GUILayout.Button("Save", GUILayout.Width(300)))
            {
                if (diggingCondition != null)
                {
                    // A new list is created so later polygon edits on the terrain do not change
                    // the saved condition.
                    diggingCondition.markPointIndices = new List<int>(editorTarget.markPointIndices);
                    diggingCondition.targetHeights = new float[editorTarget.EarthVertices.Count];
                    diggingCondition.targetHeightsSet = new bool[editorTarget.EarthVertices.Count];
                    int i = 0;
                    foreach (WbEarthLogicVertex vertex in editorTarget.EarthVertices)
                    {
                        diggingCondition.targetHeights[i] = vertex.targetHeight;
                        diggingCondition.targetHeightsSet[i] = vertex.targetHeightSet;
                        i++;
                    }
                }
                else if (rollingCondition != null)
                {
                    rollingCondition.markPointIndices = new List<int>(editorTarget.markPointIndices);
                    rollingCondition.targetCompression = new bool[editorTarget.EarthVertices.Count];
                    rollingCondition.targetCompressionSet = new bool[editorTarget.EarthVertices.Count];
                    int i = 0;
                    foreach (WbEarthLogicVertex vertex in editorTarget.EarthVertices)
                    {
                        rollingCondition.targetCompression[i] = vertex.targetCompression;
                        rollingCondition.targetCompressionSet[i] = vertex.targetCompression;
                        i++;
                    }
                }
                else if (unloadBulkCondition != null)
                {
                    unloadBulkCondition.markPointIndices = new List<int>(editorTarget.markPointIndices);
                }
                else if (setDiggingTerrainAction != null)
                {
                    setDiggingTerrainAction.heights = new float[editorTarget.EarthVertices.Count];
                    setDiggingTerrainAction.colors = new Color[editorTarget.EarthVertices.Count];
                    int i = 0;
                    foreach (WbEarthLogicVertex vertex in editorTarget.EarthVertices)
                    {
                        // The action stores the displacement from each vertex's start position
                        // rather than its absolute height; for example, start y 2.0 and current y
                        // 1.5 store -0.5.
                        setDiggingTerrainAction.heights[i] = vertex.worldPosition.y - vertex.startPosition.y;
                        setDiggingTerrainAction.colors[i] = vertex.color;
                        i++;
                    }
                }
            }
            doHelp(evt, "Save changes made on digging terrain to this condition");
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.BeginHorizontal();
            // Load writes stored data back to the terrain; heights or compression are applied only
            // when the stored array length equals the current vertex count, otherwise it logs "No
            // Data found!".
            if (GUILayout.Button("Load Data", GUILayout.Width(300)))
            {
                if (diggingCondition != null)
                {
                    if (diggingCondition.targetHeights != null && diggingCondition.targetHeights.Length == editorTarget.EarthVertices.Count)
                    {
                        // Condition data is loaded through the target's own StartCoroutine, while
                        // the action branch below uses WbEditorCoroutine.start.
                        editorTarget.StartCoroutine(editorTarget.loadTargetHeights(diggingCondition.targetHeights, false, diggingCondition.targetHeightsSet));
                    }
                    else
                    {
                        Debug.Log("No Data found!");
                    }
                    // Mark points are restored even when the height data did not match; each
                    // stored index must be valid in EarthVertices, because the polygon is rebuilt
                    // from those vertices' world positions.
                    editorTarget.markPointIndices = new List<int>(diggingCondition.markPointIndices);
                    editorTarget.polyPoints.Clear();
                    foreach (int pointIndice in editorTarget.markPointIndices)
                    {
                        editorTarget.polyPoints.Add(editorTarget.EarthVertices[pointIndice].worldPosition);
                    }
                }
                else if (rollingCondition != null)
                {
                    if (rollingCondition.targetCompression != null && rollingCondition.targetCompression.Length == editorTarget.EarthVertices.Count)
                    {
                        editorTarget.StartCoroutine(editorTarget.loadTargetCompression(rollingCondition.targetCompression, rollingCondition.targetCompressionSet));
                    }
                    else
                    {
                        Debug.Log("No Data found!");
                    }
                    editorTarget.markPointIndices = new List<int>(rollingCondition.markPointIndices);
                    editorTarget.polyPoints.Clear();
                    foreach (int pointIndice in editorTarget.markPointIndices)
                    {
                        editorTarget.polyPoints.Add(editorTarget.EarthVertices[pointIndice].worldPosition);
                    }
                }
                else if (unloadBulkCondition != null)
                {
                    editorTarget.markPointIndices = new List<int>(unloadBulkCondition.markPointIndices);
                    editorTarget.polyPoints.Clear();
                    foreach (int pointIndice in editorTarget.markPointIndices)
                    {
                        editorTarget.polyPoints.Add(editorTarget.EarthVertices[pointIndice].worldPosition);
                    }
                }
                else if (setDiggingTerrainAction != null)
                {
                    // Positions and colours are loaded independently, each only when its flag on
                    // the action is on.
                    if (setDiggingTerrainAction.setPositions)
                    {
                        WbEditorCoroutine.start(editorTarget.loadTargetHeights(setDiggingTerrainAction.heights, true));
                    }
                    if (setDiggingTerrainAction.setColors)
                    {
                        WbEditorCoroutine.start(editorTarget.setColors(setDiggingTerrainAction.colors));
                    }
                    if (!setDiggingTerrainAction.setPositions && !setDiggingTerrainAction.setColors)
                    {
                        Debug.Log("SetPositions and SetColors is off, so nothing to set here!");
                    }
                }
            }
            doHelp(evt, "Load data from this condition to digging terrain");
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.BeginHorizontal();
            // The "Set State" button is shown only when the stored arrays match the current vertex
            // count, the same test Load uses.
            if (diggingCondition != null)
            {
                if (diggingCondition.targetHeights != null && diggingCondition.targetHeights.Length == editorTarget.EarthVertices.Count)
                {
                    if (GUILayout.Button("Set State to Digging Terrain", GUILayout.Width(300)))
                    {
                        editorTarget.setToTargetPosition();
                    }
                    doHelp(evt, "Load data from this condition to digging terrain");
                }
            }
            else if (rollingCondition != null && rollingCondition.targetCompression != null && rollingCondition.targetCompression.Length == editorTarget.EarthVertices.Count)
            {
                if (GUILayout.Button("Set State to Digging Terrain", GUILayout.Width(300)))
                {
                    editorTarget.setToTargetCompression();
                }
                doHelp(evt, "Load data from this condition to digging terrain");
            }
            EditorGUILayout.EndHorizontal();
            EditorGUILayout.BeginHorizontal();
            // Clearing sets empty arrays and lists rather than null, so a later Load sees a length
            // mismatch and reports that no data was found.
            if (diggingCondition != null || rollingCondition != null || unloadBulkCondition != null)
            {
                if (GUILayout.Button("Clear Condition Data", GUILayout.Width(300)))
                {
                    if (EditorUtility.DisplayDialog("Clear Condition Data", "Do you really want to clear condition data? This can't be undone!", "Yes", "Cancel"))
                    {
                        if (diggingCondition != null)
                        {
                            diggingCondition.markPointIndices = new List<int>();
                            diggingCondition.targetHeights = new float[0];
                            diggingCondition.targetHeightsSet = new bool[0];
                        }
                        if (rollingCondition != null)
                        {
                            rollingCondition.markPointIndices = new List<int>();
                            rollingCondition.targetCompression = new bool[0];
                            rollingCondition.targetCompressionSet = new bool[0];
                        }
                        if (unloadBulkCondition != null)
                        {
                            unloadBulkCondition.markPointIndices = new List<int>();
                        }
                    }
                }
                doHelp(evt, "Remove all Data saved in this condition");
            }
            else if (setDiggingTerrainAction != null)
            {
                if (GUILayout.Button("Clear Action Data", GUILayout.Width(300)))
                {
                    if (EditorUtility.DisplayDialog("Clear Action Data", "Do you really want to clear action data? This can't be undone!", "Yes", "Cancel"))
                    {
                        setDiggingTerrainAction.heights = new float[0];
                        setDiggingTerrainAction.colors = new Color[0];
                    }
                }
                doHelp(evt, "Remove all Data saved in this action");
            }
            EditorGUILayout.EndHorizontal();
            WbEditorSplitter.Splitter(Color.white);
            EditorGUILayout.BeginHorizontal();
            if (GUILayout.Button("Reset Digging Terrain", GUILayout.Width(300)))
            {
                if (EditorUtility.DisplayDialog("Reset Digging Terrain", "Do you really want to reset digging terrain? This can't be undone!", "Yes", "Cancel"))
                {
                    // Re-initialises the terrain through its init coroutine, passing the current
                    // real time since startup.
                    editorTarget.StartCoroutine(editorTarget.init(Time.realtimeSinceStartup));
                }
            }
            doHelp(evt, "Reset Digging Terrain to initial state");
            EditorGUILayout.EndHorizontal();
            // Runs on every Setup-mode inspector pass, so the brush circle disappears as soon as
            // Setup is selected.
            if (projector != null)
            {
                DestroyImmediate(projector.gameObject);
            }
        }
        else if (selectedToolMode == WbEarthLogicNewToolMode.Tools)
        {
            // The tools offered depend on the registered object. With unload bulk only, Paint is
            // added first and then Smooth and Circle, giving three. With rolling only, the list is
            // Paint and Smooth. With only the action registered, the list stays empty.
            // AddIfNotContained prevents a second Paint.
            List<string> displayedNames = new List<string> {};
            if (setDiggingTerrainAction == null)
            {
                displayedNames.Add("Paint");
            }
            if (rollingCondition != null)
            {
                displayedNames.Add("Smooth");
            }
            if (unloadBulkCondition != null)
            {
                displayedNames.AddIfNotContained("Paint");
                displayedNames.AddIfNotContained("Smooth");
                displayedNames.AddIfNotContained("Circle");
            }
            selectedEditTool = (WbEarthLogicEditTool)WbEditorGUI.EnumToolbar(selectedEditTool, null, displayedNames.ToArray());
            EditorGUILayout.Space();
            if (selectedEditTool == WbEarthLogicEditTool.Smooth || selectedEditTool == WbEarthLogicEditTool.Circle ||
                selectedEditTool == WbEarthLogicEditTool.Paint)
            {
                EditorGUILayout.BeginHorizontal();
                // Writes the shared static radius, so the slider and the Alt+Shift drag in the
                // scene view change the same value.
                WbEarthLogicParentEditor.radius = EditorGUILayout.Slider("Radius", WbEarthLogicParentEditor.radius, radiusMin, radiusMax);
                doHelp(evt, "Tip:Use Alt + Shift + Right Mouse Button and move left or right to change radius");
                EditorGUILayout.EndHorizontal();
            }
            // Strength is hidden for rolling because the rolling circle brush marks vertices as
            // compressed instead of moving them.
            if (selectedEditTool == WbEarthLogicEditTool.Circle && rollingCondition == null)
            {
                EditorGUILayout.BeginHorizontal();
                WbEarthLogicParentEditor.strength = EditorGUILayout.Slider("Strength", WbEarthLogicParentEditor.strength, strengthMin, strengthMax);
                doHelp(evt, "Negative: Down\nPositve: up\nZero: No Change\n\nTip: Use Alt + Shift + Right Mouse Button and move up or down to change strength");
                EditorGUILayout.EndHorizontal();
                EditorGUILayout.BeginHorizontal();
                WbEarthLogicParentEditor.doSmoothing = WbEditorGUI.OnOffSwitch("Do Smoothing", WbEarthLogicParentEditor.doSmoothing);
                doHelp(evt, "Smooth while drawing.");
                EditorGUILayout.EndHorizontal();
            }
            // Swatches appear only for the action, the only case whose Save stores vertex colours.
            if (selectedEditTool == WbEarthLogicEditTool.Paint && setDiggingTerrainAction != null)
            {
                doPaintColor(evt);
            }
            if (selectedEditTool == WbEarthLogicEditTool.Polygon)
            {
                EditorGUILayout.Space();
                doPolygonTool();
            }
        }
    }

    /// <summary>
    /// Runs for every scene-view event; raycasts the mouse onto colliders, positions the brush,
    /// syncs polygon handles, tracks mouse state and applies the selected tool.
    /// </summary>
    public void OnSceneGUI()
    {
        if (editorTarget == null)
        {
            return;
        }
        var vertices = editorTarget.EarthVertices;
        // Needs both vertices and a built Kdtree, because every nearest-vertex lookup below goes
        // through it.
        if (vertices.Count > 0 && editorTarget.Kdtree != null)
        {
            // GUI y grows downward but screen space grows upward; for example, with pixelHeight
            // 600 and mouse y 100 the ray starts at screen y 500.
            Ray worldRay = Camera.current.ScreenPointToRay(new Vector3(Event.current.mousePosition.x, Camera.current.pixelHeight - Event.current.mousePosition.y, 0f));
            RaycastHit hitInfo = new RaycastHit();
            // While a hit point is frozen, the raycast is skipped and the saved point is used;
            // otherwise the terrain must be hit within 1000 units.
            if (hitPointSaved || Physics.Raycast(worldRay, out hitInfo, 1000f))
            {
                Vector3 hitPoint = hitPointSaved ? savedHitPoint : hitInfo.point;
                Event cur = Event.current;
                if (selectedToolMode == WbEarthLogicNewToolMode.Tools)
                {
                    if (selectedEditTool == WbEarthLogicEditTool.Circle || selectedEditTool == WbEarthLogicEditTool.Smooth ||
                        selectedEditTool == WbEarthLogicEditTool.Paint)
                    {
                        if (projector == null)
                        {
                            // If the prefab cannot be loaded, the brush still works but shows no
                            // circle.
                            GameObject projectorPrefab = Resources.Load("Projector/DiggingTerrainProjector") as GameObject;
                            if (projectorPrefab != null)
                            {
                                GameObject prj = Instantiate(projectorPrefab) as GameObject;
                                projector = prj.GetComponent<Projector>();
                                projector.gameObject.hideFlags |= HideFlags.HideInHierarchy;
                            }
                        }
                    }
                    else
                    {
                        if (projector != null)
                        {
                            DestroyImmediate(projector.gameObject);
                        }
                    }
                    if (projector != null)
                    {
                        // Subtracting (0, -10, 0) places the projector 10 units above the hit
                        // point.
                        projector.transform.position = hitPoint - new Vector3(0f, -10, 0f);
                    }
                    List<int> nearestVertices = new List<int>();

                    if (selectedEditTool == WbEarthLogicEditTool.Circle || selectedEditTool == WbEarthLogicEditTool.Smooth ||
                        selectedEditTool == WbEarthLogicEditTool.Paint)
                    {
                        // Searches within 85% of the brush radius, so affected vertices sit inside
                        // the drawn circle; for example, radius 2 edits vertices within 1.7 units.
                        nearestVertices = editorTarget.Kdtree.findNearestInRadius(hitPoint, WbEarthLogicParentEditor.radius * 0.85f);
                    }
                    if (projector != null)
                    {
                        // The orthographic size follows the shared radius, so the circle tracks
                        // slider or drag changes on the next scene event.
                        projector.orthographicSize = WbEarthLogicParentEditor.radius;
                    }

                    // If the three lists disagree in length, both helper lists are rebuilt with
                    // one placeholder per polygon point (null and -1); the loop below then fills
                    // them.
                    if (editorTarget.polyPoints.Count != polygonPoints.Count || editorTarget.polyPoints.Count != editorTarget.markPointIndices.Count)
                    {
                        polygonPoints.Clear();
                        editorTarget.markPointIndices.Clear();
                        for (int i = 0; i < editorTarget.polyPoints.Count; i++)
                        {
                            polygonPoints.Add(null);
                            editorTarget.markPointIndices.Add(-1);
                        }
                    }

                    for (int i = 0; i < editorTarget.polyPoints.Count; i++)
                    {
                        Handles.Label(editorTarget.polyPoints[i], i.ToString(), WbEditorStyles.WhiteLargeLabel);
                        // Lets the user drag each point; the point itself is not snapped, only its
                        // mark index is updated to the nearest vertex.
                        editorTarget.polyPoints[i] = Handles.PositionHandle(editorTarget.polyPoints[i], Quaternion.identity);
                        int nearestIndex = editorTarget.Kdtree.findNearest(editorTarget.polyPoints[i]);
                        if (nearestIndex >= 0)
                        {
                            editorTarget.markPointIndices[i] = nearestIndex;
                            polygonPoints[i] = editorTarget.EarthVertices[nearestIndex];
                        }
                    }

                    // Hides the selection wireframe in Tools mode; the else branch below shows it
                    // again in Setup mode.
                    foreach (WbEarthLogicGround gr in editorTarget.grounds)
                    {
                        EditorUtility.SetSelectedWireframeHidden(gr.Renderer, true);
                    }

                    // A passive default control keeps scene clicks from selecting other objects
                    // while the tools are active.
                    HandleUtility.AddDefaultControl(GUIUtility.GetControlID(FocusType.Passive));
                    // Right down sets the drag anchor and stops the brush, left down starts a
                    // stroke, and any other button stops it. Ctrl+left without Alt in Polygon mode
                    // adds a point at the hit and consumes the event.
                    if (cur.type == EventType.MouseDown)
                    {
                        if (cur.button == 1)
                        {
                            lastMousePosition = cur.mousePosition;
                            startForming = false;
                        }
                        else if (cur.button == 0)
                        {
                            startForming = true;
                            if (!cur.alt && cur.control && selectedEditTool == WbEarthLogicEditTool.Polygon)
                            {
                                editorTarget.polyPoints.Add(hitPoint);
                                cur.Use();
                            }
                        }
                        else
                        {
                            startForming = false;
                        }
                    }
                    if (cur.type == EventType.MouseMove)
                    {
                        startForming = false;
                    }
                    // rawType is checked as well because type can change after an event is used,
                    // and a missed mouse up would leave the brush painting.
                    if (cur.type == EventType.MouseUp || cur.rawType == EventType.MouseUp)
                    {
                        if (cur.button == 0)
                        {
                            startForming = false;
                        }
                    }

                    if (cur.type == EventType.Ignore && cur.button == 0)
                    {
                        startForming = false;
                    }

                    if (cur.alt && cur.shift)
                    {
                        // Horizontal drag changes radius by 0.01 per pixel and vertical drag
                        // changes strength by -0.0001 per pixel; dragging 50 px right and 20 px
                        // down adds 0.5 to radius and subtracts 0.002 from strength, and both are
                        // then clamped.
                        if (cur.type == EventType.MouseDrag && cur.button == 1)
                        {
                            startForming = false;
                            savedHitPoint = hitPoint;
                            hitPointSaved = true;
                            Vector3 delta = cur.mousePosition - lastMousePosition;
                            lastMousePosition = cur.mousePosition;
                            WbEarthLogicParentEditor.radius += delta.x * 0.01f;
                            WbEarthLogicParentEditor.radius = Mathf.Clamp(WbEarthLogicParentEditor.radius, radiusMin, radiusMax);
                            WbEarthLogicParentEditor.strength -= delta.y * 0.0001f;
                            WbEarthLogicParentEditor.strength = Mathf.Clamp(WbEarthLogicParentEditor.strength, strengthMin, strengthMax);
                            cur.Use();
                        }
                        if (cur.type == EventType.ScrollWheel)
                        {
                            // The scroll wheel changes the shared rotation value, and the event is
                            // consumed so the scene camera does not zoom.
                            WbEarthLogicParentEditor.rotation -= cur.delta.y;
                            cur.Use();
                        }
                    }
                    else
                    {
                        // Releasing Alt or Shift lets the brush follow the mouse again.
                        hitPointSaved = false;
                    }

                    // Applied once per scene event while the stroke is active, not once per frame,
                    // so a long drag stacks many steps on the same vertices.
                    if (!Event.current.alt && !Event.current.shift && startForming && Event.current.button == 0)
                    {
                        foreach (int nearestVertex in nearestVertices)
                        {
                            // On rolling, the circle sets target and actual compression; otherwise
                            // each event moves the vertex by strength, so the default -0.05 lowers
                            // it 0.05 per event.
                            if (selectedEditTool == WbEarthLogicEditTool.Circle)
                            {
                                if (rollingCondition != null)
                                {
                                    vertices[nearestVertex].setTargetCompressed();
                                    vertices[nearestVertex].setCompressed(true, null, null);
                                }
                                else
                                {
                                    vertices[nearestVertex].setPosition(vertices[nearestVertex].worldPosition + new
                                                                            Vector3(0f, WbEarthLogicParentEditor.strength, 0f), null, true,
                                                                        setTargetHeight, true, -1, false, false, WbEarthLogicParentEditor.doSmoothing);
                                }
                            }
                            else if (selectedEditTool == WbEarthLogicEditTool.Smooth)
                            {
                                // Keeps the vertex at its current position and only sets the final
                                // smoothing argument to true.
                                vertices[nearestVertex].setPosition(vertices[nearestVertex].worldPosition + new Vector3(0f,
                                                                        0f, 0f), null, true, setTargetHeight, true,
                                                                    -1, false, false, true);
                            }
                            else if (selectedEditTool == WbEarthLogicEditTool.Paint)
                            {
                                // Paints the shared paintColor chosen in the swatch row of
                                // doPaintColor.
                                vertices[nearestVertex].setColor(WbEarthLogicParentEditor.paintColor, true, true);
                            }
                        }
                    }
                }
                else
                {
                    foreach (WbEarthLogicGround gr in editorTarget.grounds)
                    {
                        EditorUtility.SetSelectedWireframeHidden(gr.Renderer, false);
                    }
                }

                // Outside Tools mode, the nearest vertex is found on the XZ plane only, with y set
                // to zero, and counts as close when it lies within 0.3 units horizontally.
                if (selectedToolMode != WbEarthLogicNewToolMode.Tools)
                {
                    int nearestVertex = editorTarget.Kdtree.findNearest(new Vector3(hitInfo.point.x, 0f, hitInfo.point.z));
                    if (nearestVertex >= 0)
                    {
                        Vector3 nearestPoint = new Vector3(vertices[nearestVertex].worldPosition.x, 0f,
                                                           vertices[nearestVertex].worldPosition.z);
                        if (Vector3.Distance(new Vector3(hitInfo.point.x, 0, hitInfo.point.z), nearestPoint) < 0.3f)
                        {
                            // Near a vertex, the editor takes default control so clicks are not
                            // passed to scene selection, and it repaints the scene view
                            // continuously.
                            HandleUtility.AddDefaultControl(GUIUtility.GetControlID(FocusType.Passive));
                            if (Event.current.type == EventType.MouseUp && Event.current.button == 0 &&
                                !Event.current.alt && !Event.current.control)
                            {
                                Repaint();
                            }
                            HandleUtility.Repaint();
                        }
                        else if (Event.current.type == EventType.MouseUp && Event.current.button == 0)
                        {
                            Repaint();
                        }
                    }
                    else if (Event.current.type == EventType.MouseUp && Event.current.button == 0)
                    {
                        Repaint();
                    }
                }
            }
            // Appending the first point closes the outline; at least two points are needed to draw
            // a line.
            if (selectedToolMode == WbEarthLogicNewToolMode.Tools && editorTarget.polyPoints.Count > 1)
            {
                List<Vector3> polyPts = new List<Vector3>(editorTarget.polyPoints);
                polyPts.Add(editorTarget.polyPoints[0]);
                Handles.DrawPolyLine(polyPts.ToArray());
            }
        }
    }

    /// <summary>
    /// Makes the digging condition the only registered object, resets the terrain's target heights,
    /// and rebuilds the polygon from the condition's stored mark indices, each of which must be
    /// valid in EarthVertices.
    /// </summary>
    public void registerDiggingCondition(WbConditionDigging conditionDigging)
    {
        diggingCondition = conditionDigging;
        rollingCondition = null;
        unloadBulkCondition = null;
        setDiggingTerrainAction = null;
        editorTarget.resetTargetHeight(true);
        editorTarget.markPointIndices = new List<int> (diggingCondition.markPointIndices);
        editorTarget.polyPoints.Clear();
        foreach (int pointIndice in editorTarget.markPointIndices)
        {
            editorTarget.polyPoints.Add(editorTarget.EarthVertices[pointIndice].worldPosition);
        }
    }

    /// <summary>
    /// Same as digging registration, but it resets target compression instead of target heights.
    /// </summary>
    public void registerRollingCondition(WbConditionRolling rollingCondition)
    {
        this.rollingCondition = rollingCondition;
        diggingCondition = null;
        unloadBulkCondition = null;
        setDiggingTerrainAction = null;
        editorTarget.resetTargetCompression(true);
        editorTarget.markPointIndices = new List<int>(this.rollingCondition.markPointIndices);
        editorTarget.polyPoints.Clear();
        foreach (int pointIndice in editorTarget.markPointIndices)
        {
            editorTarget.polyPoints.Add(editorTarget.EarthVertices[pointIndice].worldPosition);
        }
    }

    /// <summary>
    /// Rebuilds the polygon from the condition but resets neither heights nor compression.
    /// </summary>
    public void registerUnloadBulkCondition(WbConditionUnloadBulk unloadBulkCondition)
    {
        this.unloadBulkCondition = unloadBulkCondition;
        diggingCondition = null;
        rollingCondition = null;
        setDiggingTerrainAction = null;
        editorTarget.markPointIndices = new List<int>(this.unloadBulkCondition.markPointIndices);
        editorTarget.polyPoints.Clear();
        foreach (int pointIndice in editorTarget.markPointIndices)
        {
            editorTarget.polyPoints.Add(editorTarget.EarthVertices[pointIndice].worldPosition);
        }
    }

    /// <summary>
    /// Leaves markPointIndices and polyPoints as they are, so any polygon from an earlier
    /// registration stays visible.
    /// </summary>
    public void registerSetDiggingTerrainAction(WbActionSetDiggingTerrain setDiggingTerrainAction)
    {
        this.setDiggingTerrainAction = setDiggingTerrainAction;
        unloadBulkCondition = null;
        diggingCondition = null;
        rollingCondition = null;
    }

    /// <summary>
    /// Draws a right-aligned question-mark button and shows the tooltip on hover; the hover test
    /// runs only on Repaint because the BeginVertical rect holds real values only after layout.
    /// </summary>
    public void doHelp(Event evt, string text)
    {
        GUILayout.FlexibleSpace();
        Rect helpRect = EditorGUILayout.BeginVertical();
        // Narrows the hover area to 20 px so only the icon, not the whole vertical group, triggers
        // the tooltip.
        helpRect.width = 20;
        GUILayout.Button(string.Empty, WbEditorStyles.QuestionMarkStyle);
        EditorGUILayout.EndVertical();
        if (evt.type == EventType.Repaint && helpRect.Contains(Event.current.mousePosition))
        {
            WbEditorGUI.Tooltip(text);
        }
        else if (evt.type != EventType.Layout)
        {
            // Layout events are skipped so the tooltip does not close and reopen while the GUI is
            // being measured.
            WbEditorGUI.TooltipClose(text);
        }
    }

    /// <summary>
    /// Draws the polygon panel: a height offset for the action or a digging condition, a
    /// compression button for rolling, and point add/delete controls for every registration.
    /// </summary>
    public void doPolygonTool()
    {
        if (unloadBulkCondition == null)
        {
            setHeight = EditorGUILayout.Slider("Height to Set", setHeight, diggingCondition != null && diggingCondition.isDrillingCondition ? -10f : -5f, 5f);
            doSmoothing = WbEditorGUI.OnOffSwitch("Do Smoothing", doSmoothing);
            EditorGUILayout.Space();
            if (setDiggingTerrainAction != null || diggingCondition != null)
            {
                if (GUILayout.Button("Set Height"))
                {
                    // The polygon is built from the XZ positions of the vertices nearest each
                    // point; if no vertex is found, that slot keeps its default (0, 0).
                    Vector2[] polygon = new Vector2[editorTarget.polyPoints.Count];
                    int i = 0;
                    foreach (Vector3 polyPt in editorTarget.polyPoints)
                    {
                        int index = editorTarget.Kdtree.findNearest(polyPt);
                        if (index >= 0)
                        {
                            var vtx = editorTarget.EarthVertices[index];
                            polygon[i] = new Vector2(vtx.worldPosition.x, vtx.worldPosition.z);
                        }
                        i++;
                    }
                    // Returns the indices of vertices inside the XZ polygon; height is ignored
                    // when testing membership.
                    List<int> nearest = editorTarget.Kdtree.findNearestInPolygon(polygon);

                    foreach (int nr in nearest)
                    {
                        WbEarthLogicVertex vertex = editorTarget.EarthVertices[nr];
                        Vector3 newPos = vertex.worldPosition;
                        // Each press adds the offset again; for example, y 3 with setHeight -1.5
                        // becomes 1.5, and a second press makes it 0.
                        newPos.y += setHeight;
                        vertex.setPosition(newPos, null, true, setTargetHeight, true, -1, false, false, doSmoothing);
                    }
                }
            }
        }
        // Builds the same XZ polygon as Set Height, then marks every vertex inside it as
        // target-compressed and compressed.
        if (rollingCondition != null && GUILayout.Button("Set to be compressed"))
        {
            Vector2[] polygon = new Vector2[editorTarget.polyPoints.Count];
            int i = 0;
            foreach (Vector3 polyPt in editorTarget.polyPoints)
            {
                int index = editorTarget.Kdtree.findNearest(polyPt);
                if (index >= 0)
                {
                    var vtx = editorTarget.EarthVertices[index];
                    polygon[i] = new Vector2(vtx.worldPosition.x, vtx.worldPosition.z);
                }
                i++;
            }
            List<int> nearest = editorTarget.Kdtree.findNearestInPolygon(polygon);

            foreach (int nr in nearest)
            {
                WbEarthLogicVertex vertex = editorTarget.EarthVertices[nr];
                vertex.setTargetCompressed();
                vertex.setCompressed(true, null, null);
            }
        }
        EditorGUILayout.Space();
        using (new WbEditorGUIFrameBox("Polygon Handling"))
        {
            if (GUILayout.Button("Add Point"))
            {
                // New points start at the terrain object's origin; the user then drags them with
                // the scene position handles.
                editorTarget.polyPoints.Add(editorTarget.transform.position);
            }
            EditorGUILayout.HelpBox("Press Ctrl and Click on Terrain to add Point!", MessageType.Info);
            EditorGUILayout.Space();
            using (new WbEditorGUIHorizontalBlock())
            {
                EditorGUILayout.LabelField("Delete Point:", GUILayout.Width(90));
                int i = 0;
                // The index advances only when nothing was removed, because RemoveAt shifts the
                // next point into slot i.
                while (i < editorTarget.polyPoints.Count)
                {
                    if (WbEditorGUI.ButtonUnexpanded(i.ToString()))
                    {
                        editorTarget.polyPoints.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            EditorGUILayout.Space();
            if (GUILayout.Button("Delete Polygon"))
            {
                // Clears both lists; OnSceneGUI then sees the count mismatch and resets
                // polygonPoints on its next pass.
                editorTarget.polyPoints.Clear();
                editorTarget.markPointIndices.Clear();
            }
        }
    }

    public void doPaintColor(Event evt)
    {
        // BeginVertical returns the group rect and the 60 px space reserves its height; each
        // swatch is drawn 60 px wide and 70 px right of the previous one.
        Rect colorRect = EditorGUILayout.BeginVertical();
        GUILayout.Space(60f);
        colorRect.width = 60f;
        Texture texture1 = editorTarget.cuttedMaterial.GetTexture("_MainTex");
        EditorGUI.DrawPreviewTexture(colorRect, texture1);
        // evt is the event passed in from OnInspectorGUI, so a left click inside a swatch sets the
        // shared paint colour: (0,0,0,1), (1,0,0,1), (0,0,0,0) or (0,0,1,1) from left to right.
        if (colorRect.Contains(evt.mousePosition) && evt.type == EventType.MouseDown && evt.button == 0)
        {
            WbEarthLogicParentEditor.paintColor = new Color(0, 0, 0, 1f);
        }

        colorRect.x += 70f;
        Texture texture2 = editorTarget.cuttedMaterial.GetTexture("_Splat1");
        EditorGUI.DrawPreviewTexture(colorRect, texture2);
        if (colorRect.Contains(evt.mousePosition) && evt.type == EventType.MouseDown && evt.button == 0)
        {
            WbEarthLogicParentEditor.paintColor = new Color(1f, 0, 0, 1f);
        }

        colorRect.x += 70f;
        Texture texture3 = editorTarget.cuttedMaterial.GetTexture("_Splat2");
        EditorGUI.DrawPreviewTexture(colorRect, texture3);
        if (colorRect.Contains(evt.mousePosition) && evt.type == EventType.MouseDown && evt.button == 0)
        {
            WbEarthLogicParentEditor.paintColor = new Color(0, 0, 0, 0f);
        }

        colorRect.x += 70f;
        Texture texture4 = editorTarget.cuttedMaterial.GetTexture("_Splat3");
        EditorGUI.DrawPreviewTexture(colorRect, texture4);
        if (colorRect.Contains(evt.mousePosition) && evt.type == EventType.MouseDown && evt.button == 0)
        {
            WbEarthLogicParentEditor.paintColor = new Color(0, 0, 1f, 1f);
        }
        EditorGUILayout.EndVertical();
    }
}
