using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;


#if UNITY_EDITOR
using UnityEditor;
#endif

public class WbMissionEditorHelper : MonoBehaviour {

	/// <summary>
	/// Gets all types of the loaded assemblies that inherit from type.
	/// </summary>
	/// <returns>The all inherit types.</returns>
	/// <param name="type">Type to find child Classes to.</param>
	/// <param name="includeBaseType">Whether type itself stays in the result.</param>
	/// <param name="attributeToExclude">Types carrying this attribute are left out.</param>
	public static List<Type> getAllInheritTypes (Type type, bool includeBaseType = false, Type attributeToExclude = null) {
        List<Type> myTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(s => s.GetTypes()).Where(type.IsAssignableFrom).ToList();
        if (!includeBaseType)
        {
            myTypes.Remove(type);
        }

        if (attributeToExclude != null)
        {
            for (int i = 0; i < myTypes.Count; )
            {
                if (myTypes[i].GetCustomAttributes(attributeToExclude, false).Length > 0)
                {
                    myTypes.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
		
		return myTypes;
	}
    
    public static object getDragAndDropGenerics(string name){
	    object genericData = null;
	    
	    #if UNITY_EDITOR
	    genericData = DragAndDrop.GetGenericData(name);
	    #endif
	    
	    return genericData;
    }

    public static string getConditionName (object obj) {
        return SplitCamelCase (obj.GetType().ToString().Replace ("WbCondition", string.Empty));
    }

    public static string getActionName(UnityEngine.Object obj) {
        return SplitCamelCase (obj.GetType ().ToString ().Replace ("WbAction", string.Empty));
    }

    public static string SplitCamelCase(string str) {
        return Regex.Replace(
            Regex.Replace(
                str,
                @"(\P{Ll})(\P{Ll}\p{Ll})",
                "$1 $2"
            ),
            @"(\p{Ll})(\P{Ll})",
            "$1 $2"
        );
    }

    #region UNITYEDITORCODE

    public static GameObject[] getSelectObjects()
    {
#if UNITY_EDITOR
        return Selection.gameObjects;
#else
		return null;
#endif
    }

    public static GameObject getSelectObject()
    {
#if UNITY_EDITOR
        return Selection.activeGameObject;
#else
		return null;
#endif
    }

    public static void selectObject(GameObject go)
    {

#if UNITY_EDITOR
        Selection.activeGameObject = go;
#endif

    }

    public static void selectObjects(GameObject[] gos)
    {
#if UNITY_EDITOR
        Selection.objects = gos;
#endif
    }

    public static void selectObjects(List<GameObject> gos)
    {
        selectObjects(gos.ToArray());
    }

    public static void frameObject(GameObject go)
    {

#if UNITY_EDITOR
        if (SceneView.lastActiveSceneView != null)
        {
            UnityEngine.Object previousSelection = Selection.activeObject;
            Selection.activeObject = go;
            SceneView.lastActiveSceneView.FrameSelected();
            Selection.activeObject = previousSelection;
        }
#endif
    }

    public static Vector3 positionHandle(Vector3 position, Quaternion rotation)
    {
#if UNITY_EDITOR
        return Handles.PositionHandle(position, rotation);
#else
		return Vector3.zero;
#endif
    }

    public static Quaternion rotationHandle(Vector3 position, Quaternion rotation)
    {
#if UNITY_EDITOR
        return Handles.RotationHandle(rotation, position);
#else
		return Quaternion.identity;
#endif
    }

    public static float radiusHandle(float radius, Vector3 position, Quaternion rotation)
    {
#if UNITY_EDITOR
        return Handles.RadiusHandle(rotation, position, radius);
#else
		return 0;
#endif
    }

    public static void textHandle(string text, Vector3 position)
    {
#if UNITY_EDITOR
        Handles.Label(position, text);
#endif
    }

    public static void drawArrow(Vector3 position, Quaternion rotation, float size, Color? color = null)
    {

#if UNITY_EDITOR
        if (color != null)
        {
            Handles.color = (Color)color;
        }

        Handles.ArrowCap(0, position, rotation, size);

        Handles.color = Color.white;
#endif

    }

    public static bool isPositionToolActive()
    {
#if UNITY_EDITOR
        return (Tools.current == Tool.Move);
#else
		return false;
#endif
    }

    public static bool isRotationToolActive()
    {
#if UNITY_EDITOR
        return (Tools.current == Tool.Rotate);
#else
		return false;
#endif
    }

    public static bool isScaleToolActive()
    {
#if UNITY_EDITOR
        return (Tools.current == Tool.Scale);
#else
		return false;
#endif
    }

    public static void beginChangeCheck()
    {
#if UNITY_EDITOR
        EditorGUI.BeginChangeCheck();
#endif
    }

    public static bool endChangeCheck()
    {
#if UNITY_EDITOR
        return EditorGUI.EndChangeCheck();
#else
        return false;
#endif
    }

    public static void setDirty(UnityEngine.Object o)
    {
#if UNITY_EDITOR
        EditorUtility.SetDirty(o);
#endif
    }

    public static void repaintSceneView()
    {
#if UNITY_EDITOR
        SceneView.RepaintAll();
#endif
    }

    #endregion UNITYEDITORCODE
}
