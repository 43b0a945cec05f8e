/*
 * Wraps an AnimBool so an editor section can fade open and closed. Setting Value changes the
 * animation target, and the callback given to the constructor is raised while the fade progresses.
 * Each BeginFadeGroup call must be paired with EndFadeGroup.
 */
using UnityEngine;
using UnityEditor;
using UnityEditor.AnimatedValues;
using UnityEngine.Events;

public class WbEditorGUIFadeGroup
{
    private bool value = false;
    
    public bool Value
    {
        get
        {
            return value;
        }
        set
        {
            this.value = value;
            show.target = value;
        }
    }

    private AnimBool show;

    public WbEditorGUIFadeGroup(bool startValue, UnityAction valueChangedCallback)
    {
        value = startValue;
        show = new AnimBool(value);
        UnityEvent callback = new UnityEvent();
        callback.AddListener(valueChangedCallback);
        show.valueChanged = callback;
    }

    /// <summary>
    /// Returns whether the section is at least partly visible, so the caller can skip drawing its
    /// content when the result is false.
    /// </summary>
    public bool BeginFadeGroup()
    {
        return EditorGUILayout.BeginFadeGroup(show.faded);
    }

    public void EndFadeGroup()
    {
        EditorGUILayout.EndFadeGroup();
    }

}
