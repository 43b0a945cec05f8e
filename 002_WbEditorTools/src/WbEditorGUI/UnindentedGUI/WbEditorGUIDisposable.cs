/*
 * An empty MonoBehaviour subclass; it adds no behavior of its own.
 */
using UnityEngine;

public class WbEditorGUIDisposable : MonoBehaviour
{
}
