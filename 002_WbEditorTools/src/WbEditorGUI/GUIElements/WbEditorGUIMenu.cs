/*
 * An Editor subclass with no members; it adds no behavior.
 */
using UnityEngine;
using UnityEditor;

public class WbEditorGUIMenu : Editor
{

}
