using UnityEngine;
using System.Collections.Generic;
using System;

using Random = UnityEngine.Random;
using System.Linq;
#if USE_PARALLEL_FOR
#endif

#if UNITY_EDITOR
using UnityEditor;
#endif
[CustomEditor(typeof(WbEarthLogicParent))]
public class WbEarthLogicParentEditor : Editor
{
    static WbEarthLogicEditorStyles styles;
    WbEarthLogicParent editorTarget;
    WbEarthLogicToolMode selectedToolMode;
    WbEarthLogicEditTool selectedEditTool;
    int selectedVertex = -1;
    int toSelectVertex = -1;
    bool showVertices, showTargetPositions, showVerticesPositionHandle, showVerticesText, showNormals, showVerticesWithTargetHeightSet;
    bool showCollisionPoints = true;
    bool startForming;
    bool setTargetHeight;
    float setHeight;
    Projector projector;
    public void Awake()
    {
        editorTarget = (WbEarthLogicParent)target;
    }
    Tool lastTool = Tool.None;
    void OnEnable()
    {
        editorTarget = (WbEarthLogicParent)target;
        // notify about the tool is used by a custom tool
        lastTool = Tools.current;
        Tools.current = Tool.None;
    }
    void OnDisable()
    {
        Tools.current = lastTool;
        System.Reflection.FieldInfo fieldInfo = typeof(Tools).GetField("s_Hidden", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        fieldInfo.SetValue(null, false);

        if (projector != null) DestroyImmediate(projector.gameObject);
    }
    public static float radius = 1;
    public static float strength = -0.05f;
    public static float rotation = 45;
    public static Color paintColor = Color.black;
    public static bool doSmoothing = true;
    bool vertexFoldout;
    bool defaultInspector;
    public bool hitPointSaved = false;
    public Vector3 savedHitPoint = Vector3.zero;
    public override void OnInspectorGUI()
    {
        if (styles == null) styles = new WbEarthLogicEditorStyles();

        selectedToolMode = (WbEarthLogicToolMode)GUILayout.Toolbar((int)selectedToolMode, styles.toolModeIcons);

        Event e = Event.current;

        WbEditorSplitter.Splitter(Color.yellow);
        if (selectedToolMode == WbEarthLogicToolMode.Debug)
        {
            if (editorTarget.EarthVertices.Count > 0)
            {
                showVertices = WbEditorGUI.OnOffSwitch("Show Vertices", showVertices);
                showTargetPositions = WbEditorGUI.OnOffSwitch("Show TargetPositions", showTargetPositions);
                showVerticesPositionHandle = WbEditorGUI.OnOffSwitch("Show Vertices Handle", showVerticesPositionHandle);
                showVerticesText = WbEditorGUI.OnOffSwitch("Show Vertices Text", showVerticesText);
                showNormals = WbEditorGUI.OnOffSwitch("Show Normals", showNormals);
                EditorGUILayout.Space();
                showVerticesWithTargetHeightSet = WbEditorGUI.OnOffSwitch("Show Vertices With Target Height Set", showVerticesWithTargetHeightSet);
                editorTarget.doSmoothing = WbEditorGUI.OnOffSwitch("Do Smoothing", editorTarget.doSmoothing);
                EditorGUILayout.Space();
                editorTarget.selectOnlyParent = WbEditorGUI.OnOffSwitch("Select only parent", editorTarget.selectOnlyParent);
                showCollisionPoints = WbEditorGUI.OnOffSwitch("Show Collision Points of Shovel", showCollisionPoints);
                WbEditorSplitter.Splitter(Color.yellow);
                editorTarget.groundUpdateIntervall = EditorGUILayout.IntSlider("Mesh update", editorTarget.groundUpdateIntervall, 0, 20);
                WbEditorSplitter.Splitter(Color.yellow);
                EditorGUILayout.LabelField("Progress: " + editorTarget.DiggingProgress);
                EditorGUILayout.Space();
				editorTarget.cutSize = EditorGUILayout.Slider("Cut Size", editorTarget.cutSize, 1, 20);
                EditorGUILayout.BeginHorizontal();

                if (WbEditorGUI.ButtonUnexpanded("Correct Normals"))
                {
                    foreach (WbEarthLogicGround ground in editorTarget.grounds)
                    {
                        ground.updateNormals();
                    }
                }

                if (WbEditorGUI.ButtonUnexpanded("Create Mesh Assets"))
                {
                    if (PrefabUtility.GetPrefabType(editorTarget) == PrefabType.PrefabInstance)
                    {
                        foreach (WbEarthLogicGround ground in editorTarget.grounds)
                        {
                            string path = (AssetDatabase.GetAssetPath(PrefabUtility.GetPrefabParent(editorTarget)));
                            ground.Mesh.name = "groundMesh" + ground.indexOnParent;
                            AssetDatabase.AddObjectToAsset(ground.Mesh, path);
                        }
                    }
                }
                EditorGUILayout.EndHorizontal();
            }

            defaultInspector = EditorGUILayout.Foldout(defaultInspector, "Default Inspector");
            if (defaultInspector)
            {
                DrawDefaultInspector();
            }
        }

        if (selectedToolMode == WbEarthLogicToolMode.Setup)
        {
            GUI.color = Color.green;
            if (GUILayout.Button("\nInit\n"))
            {
                editorTarget.StartCoroutine(editorTarget.init(Time.realtimeSinceStartup));
            }
            GUI.color = Color.white;

            EditorGUILayout.Space();

            EditorGUILayout.BeginHorizontal();

            if (GUILayout.Button("Delete\nChildren"))
            {
                editorTarget.destroyChilds();
            }
            if (GUILayout.Button("Clear\nVertices"))
            {
                editorTarget.EarthVertices.Clear();
                Resources.UnloadUnusedAssets();
                GC.Collect();
            }
            if (GUILayout.Button("Create\nKDTree"))
            {
                editorTarget.createKDTree();
            }
            if (GUILayout.Button("Recreate\nTerrain"))
            {
                editorTarget.recreate();
            }
            EditorGUILayout.EndHorizontal();

            WbEditorSplitter.Splitter(Color.yellow);

            EditorGUILayout.BeginHorizontal();
            if (GUILayout.Button("Reset\nTarget Height"))
            {
                foreach (WbEarthLogicVertex vertex in editorTarget.EarthVertices)
                {
                    vertex.resetTargetHeight(false);
                }
            }
            if (GUILayout.Button("Set to\nTarget Height"))
            {
                editorTarget.setToTargetPosition(false);
            }
            if (GUILayout.Button("Reset Target\nHeight Set"))
            {
                foreach (WbEarthLogicVertex vertex in editorTarget.EarthVertices)
                {
                    vertex.targetHeightSet = false;
                }
            }
            if (GUILayout.Button("Reset\nHeight"))
            {
                editorTarget.resetVertices();
                foreach (WbEarthLogicGround ground in editorTarget.grounds)
                {
                    ground.updateNormals();
                    ground.updateColors();
                }
            }
            EditorGUILayout.EndHorizontal();
            WbEditorSplitter.Splitter(Color.yellow);
        }

        if ((selectedToolMode == WbEarthLogicToolMode.Debug))
        {
            List<WbEarthLogicVertex> vertices = editorTarget.EarthVertices;
            if (selectedVertex >= 0 && vertices.Count > selectedVertex && editorTarget.Kdtree != null && vertices[0].parent != null)
            {
                WbEditorSplitter.Splitter(Color.yellow);

                EditorGUILayout.Space();

                EditorGUILayout.BeginHorizontal();
                toSelectVertex = EditorGUILayout.IntField("Vertex to select", toSelectVertex);
                if (WbEditorGUI.ButtonUnexpanded("Set as selectedVertex") && toSelectVertex >= 0 && toSelectVertex < vertices.Count)
                {
                    selectedVertex = toSelectVertex;
                }
                EditorGUILayout.EndHorizontal();

                WbEarthLogicVertex earthLogicVertex = vertices[selectedVertex];

                vertexFoldout = EditorGUILayout.Foldout(vertexFoldout, "Vertex " + earthLogicVertex.indexOnParent + " Infos");
                if (vertexFoldout)
                {
                    int newSelectedVertex = WbEarthLogicVertexEditor.drawEditor(earthLogicVertex);
                    if (newSelectedVertex != -1) selectedVertex = newSelectedVertex;
                }
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();
        }

        if ((selectedToolMode == WbEarthLogicToolMode.Setup))
        {
            System.Reflection.FieldInfo fieldInfo = typeof(Tools).GetField("s_Hidden", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            fieldInfo.SetValue(null, false);

            editorTarget.cuttedMaterial = (Material)EditorGUILayout.ObjectField("Cutted Material", editorTarget.cuttedMaterial, typeof(Material), false);
            editorTarget.colliderPrefab = (GameObject)EditorGUILayout.ObjectField("Collider Prefab", editorTarget.colliderPrefab, typeof(GameObject), false);
            editorTarget.offroadMaterial = (PhysicMaterial)EditorGUILayout.ObjectField("Offroad Material", editorTarget.offroadMaterial, typeof(PhysicMaterial), false);

            WbEditorSplitter.Splitter(Color.yellow);
        }

        if (selectedToolMode == WbEarthLogicToolMode.Edit)
        {
            System.Reflection.FieldInfo fieldInfo = typeof(Tools).GetField("s_Hidden", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            fieldInfo.SetValue(null, true);

            EditorGUILayout.LabelField("Edit Tool", EditorStyles.boldLabel);
            selectedEditTool = (WbEarthLogicEditTool)GUILayout.Toolbar((int)selectedEditTool, Enum.GetNames(typeof(WbEarthLogicEditTool)));
            EditorGUILayout.Space();


            if (selectedEditTool != WbEarthLogicEditTool.Paint)
            {
                setTargetHeight = WbEditorGUI.OnOffSwitch("Set Target Height", setTargetHeight);
                EditorGUILayout.HelpBox("Set Target Height of Vertices. If this is off, the vertices are just moved without saving the target height.", MessageType.Info);
            }

            EditorGUILayout.Space();

            if (selectedEditTool == WbEarthLogicEditTool.Smooth || selectedEditTool == WbEarthLogicEditTool.Circle || selectedEditTool == WbEarthLogicEditTool.Paint)
            {
                radius = EditorGUILayout.Slider("Radius", radius, radiusMin, radiusMax);
                EditorGUILayout.HelpBox("Tip:Use Alt + Shift + Right Mouse Button and move left or right to change radius", MessageType.Info);
            }
            if (selectedEditTool == WbEarthLogicEditTool.Circle)
            {
                strength = EditorGUILayout.Slider("Strength", strength, strengthMin, strengthMax);
                EditorGUILayout.HelpBox("Negative: Down\nPositve: up\nZero: No Change\n\nTip: Use Alt + Shift + Right Mouse Button and move up or down to change strength", MessageType.Info);
                doSmoothing = WbEditorGUI.OnOffSwitch("Do Smoothing", doSmoothing);
                EditorGUILayout.HelpBox("Smooth while drawing.", MessageType.Info);

            }

            if (selectedEditTool == WbEarthLogicEditTool.Paint)
            {

                paintColor = EditorGUILayout.ColorField("Paint Color", paintColor);

                EditorGUILayout.Space();

                // Color previw Image
                Rect imageRect = EditorGUILayout.BeginVertical();
                GUILayout.Space(60);
                imageRect.width = 60;

                Texture tex = editorTarget.cuttedMaterial.GetTexture("_MainTex");
                EditorGUI.DrawPreviewTexture(imageRect, tex);
                if (imageRect.Contains(e.mousePosition) && e.type == EventType.MouseDown && e.button == 0)
                {
                    paintColor = new Color(0, 0, 0, 1.0f);
                }

                imageRect.x += 70;

                tex = editorTarget.cuttedMaterial.GetTexture("_Splat1");
                EditorGUI.DrawPreviewTexture(imageRect, tex);
                if (imageRect.Contains(e.mousePosition) && e.type == EventType.MouseDown && e.button == 0)
                {
                    paintColor = new Color(1, 0, 0, 1.0f);
                }

                imageRect.x += 70;

                tex = editorTarget.cuttedMaterial.GetTexture("_Splat2");
                EditorGUI.DrawPreviewTexture(imageRect, tex);
                if (imageRect.Contains(e.mousePosition) && e.type == EventType.MouseDown && e.button == 0)
                {
                    paintColor = new Color(0, 0, 0, 0);
                }

                imageRect.x += 70;

                tex = editorTarget.cuttedMaterial.GetTexture("_Splat3");
                EditorGUI.DrawPreviewTexture(imageRect, tex);
                if (imageRect.Contains(e.mousePosition) && e.type == EventType.MouseDown && e.button == 0)
                {
                    paintColor = new Color(0, 0, 1, 1.0f);
                }

                EditorGUILayout.EndVertical();
            }

            if (selectedEditTool == WbEarthLogicEditTool.Polygon)
            {
                EditorGUILayout.Space();

                setHeight = EditorGUILayout.Slider("Height to Set", setHeight, -5, 5);

                doSmoothing = WbEditorGUI.OnOffSwitch("Do Smoothing", doSmoothing);

                EditorGUILayout.Space();


                if (GUILayout.Button("Set Height"))
                {
                    Vector2[] polygon = new Vector2[editorTarget.polyPoints.Count];
                    int i = 0;
                    foreach (Vector3 position in editorTarget.polyPoints)
                    {
                        int index = editorTarget.Kdtree.findNearest(position);
                        if (index >= 0)
                        {
                            WbEarthLogicVertex vert = editorTarget.EarthVertices[index];
                            polygon[i] = new Vector2(vert.worldPosition.x, vert.worldPosition.z);
                        }
                        i++;
                    }
                    List<int> finalIndices = editorTarget.Kdtree.findNearestInPolygon(polygon);

                    foreach (int foundIndex in finalIndices)
                    {
                        WbEarthLogicVertex vert = editorTarget.EarthVertices[foundIndex];
                        Vector3 pos = vert.worldPosition;
                        pos.y += setHeight;
                        vert.setPosition(pos, null, true, setTargetHeight, true, -1, false, false, doSmoothing);
                    }
                }
                if (GUILayout.Button("Reset Target Position"))
                {
                    Vector2[] polygon = new Vector2[editorTarget.polyPoints.Count];
                    int i = 0;
                    foreach (Vector3 position in editorTarget.polyPoints)
                    {
                        int index = editorTarget.Kdtree.findNearest(position);
                        if (index >= 0)
                        {
                            WbEarthLogicVertex vert = editorTarget.EarthVertices[index];
                            polygon[i] = new Vector2(vert.worldPosition.x, vert.worldPosition.z);
                        }
                        i++;
                    }
                    List<int> finalIndices = editorTarget.Kdtree.findNearestInPolygon(polygon);

                    foreach (int foundIndex in finalIndices)
                    {
                        WbEarthLogicVertex vert = editorTarget.EarthVertices[foundIndex];
                        vert.targetHeightSet = false;
                        vert.targetHeight = 0;
                    }
                }
                if (GUILayout.Button("Set to be compressed"))
                {
                    Vector2[] polygon = new Vector2[editorTarget.polyPoints.Count];
                    int i = 0;
                    foreach (Vector3 position in editorTarget.polyPoints)
                    {
                        int index = editorTarget.Kdtree.findNearest(position);
                        if (index >= 0)
                        {
                            WbEarthLogicVertex vert = editorTarget.EarthVertices[index];
                            polygon[i] = new Vector2(vert.worldPosition.x, vert.worldPosition.z);
                        }
                        i++;
                    }
                    List<int> finalIndices = editorTarget.Kdtree.findNearestInPolygon(polygon);

                    foreach (int foundIndex in finalIndices)
                    {
                        WbEarthLogicVertex vert = editorTarget.EarthVertices[foundIndex];
                        vert.setTargetCompressed();
                        vert.setCompressed(true, null, null, -1, true);
                    }
                }

                EditorGUILayout.Space();

                using (new WbEditorGUIFrameBox("Polygon Handling"))
                {
                    if (GUILayout.Button("Add Point"))
                    {
                        editorTarget.polyPoints.Add(editorTarget.transform.position);
                    }
                    EditorGUILayout.HelpBox("Press Ctrl and Click on Terrain to add Point!", MessageType.Info);

                    EditorGUILayout.Space();

                    using (new WbEditorGUIHorizontalBlock())
                    {
                        EditorGUILayout.LabelField("Delete Point:", GUILayout.Width(90));
                        int i = 0;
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

                    showAffectedVertices = WbEditorGUI.OnOffSwitch("Show Affected Vertices", showAffectedVertices);

                    EditorGUILayout.Space();

                    if (GUILayout.Button("Delete Polygon"))
                    {
                        editorTarget.polyPoints.Clear();
                        editorTarget.markPointIndices.Clear();
                    }

                }
            }


            WbEditorSplitter.Splitter(Color.yellow);
        }
        else
        {
            if (projector != null) DestroyImmediate(projector.gameObject);
        }
    }
    public bool showAffectedVertices;
    List<WbEarthLogicVertex> polygonPoints = new List<WbEarthLogicVertex>();
    Vector2 lastMousePosition = Vector2.zero;
    float radiusMin = 0.1f;
    float radiusMax = 3;
    float strengthMin = -0.1f;
    float strengthMax = 0.1f;
    public void OnSceneGUI()
    {
        List<WbEarthLogicVertex> Vertices = editorTarget.EarthVertices;
        if (Vertices.Count > 0 && editorTarget.Kdtree != null)
        {
            Ray ray = SceneView.lastActiveSceneView.camera.ScreenPointToRay(new
                Vector3(Event.current.mousePosition.x, SceneView.lastActiveSceneView.camera.pixelHeight - Event.current.mousePosition.y, 0));
            RaycastHit hit = new RaycastHit();

            if (hitPointSaved || Physics.Raycast(ray, out hit, 1000))
            {
                Vector3 point = (hitPointSaved) ? savedHitPoint : hit.point;
                WbDebugDraw.Sphere(point, 0.1f, Color.cyan);

                Event e = Event.current;

                if (selectedToolMode == WbEarthLogicToolMode.Edit)
                {
                    if (selectedEditTool == WbEarthLogicEditTool.Circle || selectedEditTool == WbEarthLogicEditTool.Smooth
                        || selectedEditTool == WbEarthLogicEditTool.Paint)
                    {
                        if (projector == null)
                        {
                            GameObject projectorPrefab = Resources.Load("Projector/DiggingTerrainProjector") as GameObject;
                            if (projectorPrefab != null)
                            {
                                GameObject projectorObject = Instantiate(projectorPrefab) as GameObject;
                                projector = projectorObject.GetComponent<Projector>();
                                projector.gameObject.hideFlags |= HideFlags.HideInHierarchy;
                            }
                        }
                    }
                    else
                    {
                        if (projector != null) DestroyImmediate(projector.gameObject);
                    }
                    if (projector != null) projector.transform.position = (point - new Vector3(0, -10.0f, 0));

                    List<int> indices = new List<int>();

                    if (selectedEditTool == WbEarthLogicEditTool.Circle || selectedEditTool == WbEarthLogicEditTool.Smooth || selectedEditTool == WbEarthLogicEditTool.Paint)
                    {
                        indices = editorTarget.Kdtree.findNearestInRadius3D(point, radius * 0.85f);
                    }

                    if (projector != null)
                        projector.orthographicSize = radius;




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
                        editorTarget.polyPoints[i] = Handles.PositionHandle(editorTarget.polyPoints[i], Quaternion.identity);
                        int foundIndex = editorTarget.Kdtree.findNearest(editorTarget.polyPoints[i]);
                        if (foundIndex >= 0)
                        {
                            editorTarget.markPointIndices[i] = foundIndex;
                            polygonPoints[i] = editorTarget.EarthVertices[foundIndex];
                        }
                    }


                    foreach (WbEarthLogicGround ground in editorTarget.grounds)
                    {
                        EditorUtility.SetSelectedWireframeHidden(ground.Renderer, true);
                    }

                    HandleUtility.AddDefaultControl(GUIUtility.GetControlID(FocusType.Passive));


                    if (e.type == EventType.MouseDown)
                    {
                        if (e.button == 1)
                        {
                            lastMousePosition = e.mousePosition;
                            startForming = false;
                        }
                        else if (e.button == 0)
                        {
                            startForming = true;

                            if (!e.alt && e.control && selectedEditTool == WbEarthLogicEditTool.Polygon)
                            {
                                editorTarget.polyPoints.Add(point);
                                e.Use();
                            }
                        }
                        else
                        {
                            startForming = false;
                        }
                    }

                    if (e.type == EventType.MouseUp && e.button == 0)
                    {
                        startForming = false;
                    }

                    if (e.type == EventType.Ignore && e.button == 0)
                    {
                        startForming = false;
                    }

                    if (e.alt && e.shift)
                    {
                        if (e.type == EventType.MouseDrag && e.button == 1)
                        {
                            startForming = false;
                            savedHitPoint = point;
                            hitPointSaved = true;
                            Vector3 size = e.mousePosition - lastMousePosition;

                            lastMousePosition = e.mousePosition;
                            radius += size.x * 0.01f;
                            radius = Mathf.Clamp(radius, radiusMin, radiusMax);

                            strength -= size.y * 0.0001f;
                            strength = Mathf.Clamp(strength, strengthMin, strengthMax);
                            e.Use();
                        }
                        if (e.type == EventType.ScrollWheel)
                        {
                            rotation -= e.delta.y;
                            e.Use();
                        }
                    }
                    else
                    {
                        hitPointSaved = false;
                    }



                    if (!Event.current.alt && !Event.current.shift)
                    {
                        if (startForming && Event.current.button == 0)
                        {
                            foreach (int foundIndex in indices)
                            {
                                if (selectedEditTool == WbEarthLogicEditTool.Circle)
                                {
                                    Vertices[foundIndex].setPosition(Vertices[foundIndex].worldPosition + new Vector3(0, strength, 0), null, true, setTargetHeight, true, -1, false, false, doSmoothing);
                                }
                                else if (selectedEditTool == WbEarthLogicEditTool.Smooth)
                                {
                                    Vertices[foundIndex].setPosition(Vertices[foundIndex].worldPosition + new Vector3(0, 0, 0), null, true, setTargetHeight, true, -1, false, false, true);
                                }
                                else if (selectedEditTool == WbEarthLogicEditTool.Paint)
                                {
                                    Vertices[foundIndex].setColor(paintColor);
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (WbEarthLogicGround ground in editorTarget.grounds)
                    {
                        EditorUtility.SetSelectedWireframeHidden(ground.Renderer, false);
                    }
                }

                if (selectedToolMode != WbEarthLogicToolMode.Edit)
                {

                    List<int> foundIndices = editorTarget.Kdtree.findNearestInRadius(hit.point, 3);
                    foreach (int foundIndex in foundIndices)
                    {
                        if (showVertices)
                        {
                            WbEarthLogicVertex vert = Vertices[foundIndex];
                            if (vert.isCorresponded)
                            {
                                continue;
                            }

                            bool onEdge = vert.isOnEdge;
                            bool isMission = vert.isMissionVertex;

                            Color color = Color.black;
                            if (onEdge) color = Color.red;
                            if (isMission) color = Color.cyan;

                            Vector3 position = vert.worldPosition;
                            if (showTargetPositions)
                                position.y = vert.startPosition.y + vert.targetHeight;

                            WbDebugDraw.Sphere(position, onEdge ? 0.15f : 0.1f, color);
                            if (showVerticesText)
                            {
                                int correCount = Vertices[foundIndex].correspondents.Count;
                                if (correCount > 0)
                                {
                                    WbDebugDraw.Text(correCount.ToString(), position, 12, Color.white);
                                }

                                int neighbours_count = Vertices[foundIndex].neighbors.Count;
                                if (neighbours_count > 0)
                                {
                                    WbDebugDraw.Text(neighbours_count.ToString(), Vertices[foundIndex].worldPosition + new Vector3(0.1f, 0, 0), 10, Color.green);
                                }

                                WbDebugDraw.Text(foundIndex.ToString(), Vertices[foundIndex].worldPosition + new Vector3(-0.1f, 0, 0), 10, Color.black);
                            }
                        }
                        if (showNormals)
                        {
                            Debug.DrawLine(Vertices[foundIndex].worldPosition, Vertices[foundIndex].worldPosition + Vertices[foundIndex].normal, Color.green);
                        }
                    }

                    if (selectedVertex >= 0)
                    {
                        WbEarthLogicVertex vertex = Vertices[selectedVertex];
                        Debug.DrawLine(vertex.worldPosition, vertex.worldPosition + vertex.normal, Color.green);
                        foreach (WbEarthLogicVertex neighbour in vertex.neighbors)
                        {
                            Debug.DrawLine(vertex.worldPosition, neighbour.worldPosition, Color.magenta);
                            Debug.DrawLine(neighbour.worldPosition, neighbour.worldPosition + neighbour.normal, Color.black);
                        }
                        foreach (WbEarthLogicVertex correspondent in vertex.correspondents)
                        {
                            Debug.DrawLine(correspondent.worldPosition + new Vector3(0, 0, 0.01f), correspondent.worldPosition + new Vector3(0, 0, 0.01f) + correspondent.normal, Color.yellow);
                        }
                        SceneView.RepaintAll();
                    }

                    //Get Near Vertex to mouse/screenpos
                    int nearestIndex = editorTarget.Kdtree.findNearest(new Vector3(hit.point.x, 0, hit.point.z));
                    if (nearestIndex >= 0)
                    {
                        Vector3 nearestPoint = new Vector3(Vertices[nearestIndex].worldPosition.x, 0, Vertices[nearestIndex].worldPosition.z);
                        if (Vector3.Distance(new Vector3(hit.point.x, 0, hit.point.z), nearestPoint) < 0.3f)
                        {
                            HandleUtility.AddDefaultControl(GUIUtility.GetControlID(FocusType.Passive));

                            Handles.color = Color.cyan;
                            Handles.CircleCap(0, Vertices[nearestIndex].worldPosition, Quaternion.LookRotation(Vertices[nearestIndex].worldPosition - Camera.current.transform.position), 0.1f);
                            if (Event.current.type == EventType.MouseUp && Event.current.button == 0 && !Event.current.alt && !Event.current.control)
                            {
                                selectedVertex = nearestIndex;
                                Repaint();
                            }
                            HandleUtility.Repaint();
                        }
                        //Reset selection with click to empty terrain
                        else if (Event.current.type == EventType.MouseUp && Event.current.button == 0)
                        {
                            selectedVertex = -1;
                            Repaint();
                        }
                    }
                    else if (Event.current.type == EventType.MouseUp && Event.current.button == 0)
                    {
                        selectedVertex = -1;
                        Repaint();
                    }
                }

                if (selectedVertex > 0 && showVerticesPositionHandle)
                {
                    float height = Handles.PositionHandle(editorTarget.EarthVertices[selectedVertex].worldPosition, Quaternion.identity).y;
                    Vector3 position = new Vector3(editorTarget.EarthVertices[selectedVertex].worldPosition.x, height, editorTarget.EarthVertices[selectedVertex].worldPosition.z);
                    editorTarget.EarthVertices[selectedVertex].setPosition(position, null, true, setTargetHeight, true, -1, false, false, true);
                }
            }

            if (selectedToolMode == WbEarthLogicToolMode.Edit)
            {
                if (editorTarget.polyPoints.Count > 1)
                {
                    List<Vector3> points = new List<Vector3>(editorTarget.polyPoints);
                    points.Add(editorTarget.polyPoints[0]); // Close the Loop
                    Handles.DrawPolyLine(points.ToArray());

                    if (showAffectedVertices)
                    {
                        Vector2[] polygon = new Vector2[editorTarget.polyPoints.Count];
                        int i = 0;
                        foreach (Vector3 position in editorTarget.polyPoints)
                        {
                            int index = editorTarget.Kdtree.findNearest(position);
                            if (index >= 0)
                            {
                                WbEarthLogicVertex vert = editorTarget.EarthVertices[index];
                                vert.drawInEditor(0.2f, null);
                                polygon[i] = new Vector2(vert.worldPosition.x, vert.worldPosition.z);
                            }
                            i++;
                        }
                        List<int> finalIndices = editorTarget.Kdtree.findNearestInPolygon(polygon);

                        foreach (int foundIndex in finalIndices)
                        {
                            editorTarget.EarthVertices[foundIndex].drawInEditor(0.07f, Color.red);
                        }
                    }
                }
            }

            if (showVerticesWithTargetHeightSet)
            {
                foreach (var vertex in editorTarget.EarthVertices)
                {
                    if (vertex.targetHeightSet)
                        vertex.drawInEditor(0.2f, Color.blue);
                }
            }
        }
    }
}
