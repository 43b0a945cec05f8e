/*
 * Static IMGUI helpers for custom Unity inspectors and editor windows, each drawing one labelled
 * control in the current layout and returning the edited value. Most field helpers share one
 * pattern: open a horizontal row, draw a wrapped label EditorGUIUtility.labelWidth minus Indent
 * wide, take that label's rect, move it right past the label and stretch it to the row's end, then
 * draw the control by rect there. A mouse-down on the label focuses the control through a fixed
 * control name. The enum popups and toolbars filter enum names by include or exclude lists and
 * parse the chosen name back into an enum. BeginFrameBox and EndFrameBox must be paired with the
 * same expanded state. Warning 0618 (obsolete members) is silenced for calls such as
 * LookLikeControls and EventType.mouseDown.
 */
#pragma warning disable 0618

using System;
using UnityEditor;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditorInternal;

/// <summary>
/// Every member is static and none keeps state between calls, so each helper can be called from any
/// OnGUI-phase code that is inside a layout.
/// </summary>
public class WbEditorGUI : Editor
{
	/// <summary>
	/// Pixel width of the current indent at 15 px per level; for example, indentLevel 2 gives 30.
	/// It is subtracted from labelWidth so the label column ends at the same x at any indent depth.
	/// </summary>
	public static float Indent
	{
		get
		{
			return EditorGUI.indentLevel * 15f;
		}
	}

	public WbEditorGUI ()
	{
	}

	#region Min Max Float Slider
	/// <summary>
	/// Draws a boxed block with a title showing the range, a row of min field, slider and max
	/// field, and captions under the two thumbs. min and max are written back clamped so that
	/// minValue &lt;= min &lt;= max &lt;= maxValue.
	/// </summary>
	public static void MinMaxSlider(string label, ref float min, ref float max, string minName, string maxName, float minValue, float maxValue)
	{
		// An inverted range is only logged; drawing goes on with the given values.
		if (minValue > maxValue)
		{
			Debug.LogError("MinMaxSlider: maxValue must be bigger than minValue!");
		}
		
		using (new WbEditorGUIVerticalBlock(GUI.skin.box))
		{
			// Saved because the captions are drawn with indentLevel 0 and the caller's level must
			// be put back afterwards.
			int indent = EditorGUI.indentLevel;
			EditorGUILayout.LabelField(label + " (" + minValue + " - " + maxValue + ")", EditorStyles.boldLabel);
			GUI.SetNextControlName("slider");

			EditorGUILayout.BeginHorizontal();
			min = EditorGUILayout.FloatField(min, GUILayout.MaxWidth(100f));
			// The rect of the inner group holding only the slider is used to place the captions.
			// During the Layout event such rects are placeholders, and they are only meaningful on
			// Repaint.
			Rect sliderRect = EditorGUILayout.BeginHorizontal();
			EditorGUILayout.MinMaxSlider(ref min, ref max, minValue, maxValue);
			EditorGUILayout.EndHorizontal();
			max = EditorGUILayout.FloatField(max, GUILayout.MaxWidth(100f));
			EditorGUILayout.EndHorizontal();
			
			// Moves to the line under the slider and removes the indent (15 px per level), because
			// the captions are drawn with indentLevel 0.
			sliderRect.y += 16;
			sliderRect.width -= indent * 15;
			sliderRect.x += indent * 15;
			
			// Only the y and height of this group are used; x and width are overwritten for each
			// caption.
			Rect r = EditorGUILayout.BeginVertical();

			GUIContent minContent = new GUIContent(minName);
			GUIContent maxContent = new GUIContent(maxName);
			float minLabelWidth = EditorStyles.label.CalcSize(minContent).x;
			float maxLabelWidth = EditorStyles.label.CalcSize(maxContent).x;

			// Each thumb's position becomes a 0..1 fraction of the range, and a correction of
			// Lerp(7, -2, t) pixels is added to its offset. For example, with a 200 px slider and
			// t = 0.25, the offset is 50 + 4.75 = 54.75.
			float inverseLerpMin = Mathf.InverseLerp(minValue, maxValue, min);
			float inverseLerpMax = Mathf.InverseLerp(minValue, maxValue, max);
			
			float minOffset = inverseLerpMin * sliderRect.width + Mathf.Lerp(7, -2, inverseLerpMin);
			float maxOffset = inverseLerpMax * sliderRect.width + Mathf.Lerp(7, -2, inverseLerpMax);

			// The min caption ends at its thumb, so it is right-aligned, while the max caption
			// starts at its thumb.
			r.x = sliderRect.x + minOffset - minLabelWidth;
			r.width = minLabelWidth;
			EditorGUI.indentLevel = 0;
			EditorGUI.LabelField(r, minName);

			r.x = sliderRect.x + maxOffset;
			r.width = maxLabelWidth;
			EditorGUI.LabelField(r, maxName);
			EditorGUI.indentLevel = indent;

			// The captions are drawn by rect and take no layout space, so 32 px are reserved here
			// to keep the following controls from overlapping them.
			GUILayout.Space(32);
			EditorGUILayout.EndVertical();
			
			// min is clamped against the current max first, then max against the new min. For
			// example, with range 0..10, a typed min of -3 becomes 0.
			min = Mathf.Clamp(min, minValue, max);
			max = Mathf.Clamp(max, min, maxValue);
		}
	}
	#endregion Min Max Float Slider

	/// <summary>
	/// Read-only row showing a bold prefix label followed by plain text.
	/// </summary>
	public static void BoldPrefixLabelField (string label, string label2, params GUILayoutOption[] options)
	{
		GUIStyle styleBold = EditorStyles.boldLabel;
		GUIStyle styleLabel = EditorStyles.label;

		EditorGUILayout.BeginHorizontal();
		EditorGUILayout.PrefixLabel(new GUIContent(label), styleLabel, styleBold);
        // Reserves layout space sized to the second text. The indent is zeroed while it is drawn
        // by rect so the prefix label's indent is not applied a second time.
        Rect v = GUILayoutUtility.GetRect(new GUIContent(label2), styleLabel);
		int indentSave = EditorGUI.indentLevel;
		EditorGUI.indentLevel = 0;
		EditorGUI.LabelField(v, label2, styleLabel);
		EditorGUI.indentLevel = indentSave;
		EditorGUILayout.EndHorizontal();
	}

	#region Arrays
	/// <summary>
	/// A name that does not resolve draws nothing. The object is only written back when the drawn
	/// field reports a change.
	/// </summary>
	public static void ArrayList(SerializedObject serializedObject, string propertyName, bool includeChildren = true)
	{
		SerializedProperty property = serializedObject.FindProperty(propertyName);
		if (property != null) 
		{
			EditorGUI.BeginChangeCheck();
			EditorGUILayout.PropertyField(property, true);
			if (EditorGUI.EndChangeCheck())
			{
				serializedObject.ApplyModifiedProperties ();
			}
			
			EditorGUIUtility.LookLikeControls ();
		}
	}
	#endregion Arrays

	#region Tooltips
	public static void Tooltip(string text, Texture2D texure = null)
	{
		// The mouse position is converted from GUI to screen space and offset by 15,15 so the
		// tooltip opens beside the cursor instead of under it.
		Vector2 windowPos = GUIUtility.GUIToScreenPoint(Event.current.mousePosition);
		WbEditorGUITooltip.open(text, windowPos + new Vector2(15, 15), texure);
	}

	public static void TooltipClose(string id)
	{
	}
	#endregion Tooltips
	
	#region Popdown Lists
	/// <summary>
	/// includedValues keeps only names that exist in the enum, in the order given. An empty or null
	/// list means all names. If the current value is not in the list, IndexOf gives -1, the popup
	/// shows no selection and the value is returned unchanged until something is picked.
	/// </summary>
	public static Enum EnumPopup(string name, Enum value, Action<object> callback = null, params string[] includedValues)
	{
		List<string> listAll = Enum.GetNames (value.GetType()).ToList ();
		List<string> list = new List<string> ();

		if (includedValues != null && includedValues.Length > 0)
		{
			foreach(string word in includedValues)
			{
				if (listAll.Contains(word))
				{
					list.Add(word);
				}
			}
		}
		else
		{
			list = listAll;
		}

		// GUI.changed is cleared so that only this popup's edit triggers the callback. Afterwards
		// it is set back to the value it had before the call.
		bool wasChanged = GUI.changed;
		GUI.changed = false;
		
		int index = EditorGUILayout.Popup (name, list.IndexOf (value.ToString ()), list.ToArray ());
		// A valid index is turned back into an enum member by name through Enum.Parse.
		Enum ret = index < 0 ? value : (Enum) Enum.Parse (value.GetType(), list [index]);
		
		if (GUI.changed && callback != null) {
			Debug.Log(ret);
			callback.Invoke(ret);
		}

		GUI.changed = wasChanged;

		return ret;
	}

	/// <summary>
	/// Same filtering, with includedValues taking precedence over excludedValues. The callback is
	/// looked up by name through reflection on obj and invoked with the new value.
	/// </summary>
	public static Enum EnumPopup(string name, Enum value, object obj = null, string callbackName = "", string[] includedValues = null, string[] excludedValues = null)
	{
		List<string> listAll = Enum.GetNames(value.GetType()).ToList();
		List<string> list = new List<string>();

		if (includedValues != null && includedValues.Length > 0)
		{
			foreach(string word in includedValues)
			{
				if (listAll.Contains(word))
				{
					list.Add(word);
				}
			}
		}
		else if (excludedValues != null && excludedValues.Length > 0)
		{
			foreach(string word in listAll)
			{
				if (!excludedValues.Contains(word))
				{
					list.Add(word);
				}
			}
		}
		else
		{
			list = listAll;
		}

		bool wasChanged = GUI.changed;
		GUI.changed = false;
		
		int index = list.IndexOf(value.ToString());

		// A value outside the filtered list falls back to index 0 and logs an error, so the first
		// listed name is shown and returned. For example, list {A, C} with value B returns A.
		if (index >= list.Count || index < 0)
		{
			index = 0;
			Debug.LogError("Value '" + value.ToString() + "' is not supported in field '" + name + "'. Make sure, right value is selected!");
		}

		Enum ret = (Enum) Enum.Parse (value.GetType(), list [EditorGUILayout.Popup (name, index, list.ToArray ())]);
		
		if (GUI.changed && !string.IsNullOrEmpty(callbackName))
		{
			// GetMethod(string) finds only public methods with that name.
			MethodInfo mInfo = obj.GetType().GetMethod(callbackName);
			if (mInfo != null)
			{
				obj.GetType().GetMethod(callbackName).Invoke(obj, new object[]{ ret });
			}
			else
			{
				Debug.Log("Callback Method '" + callbackName + "' not found!");
			}
		}
		
		// restore change value
		GUI.changed = wasChanged;
		
		return ret;
	}

	/// <summary>
	/// Rect-based twin of the overload above: the filtering, fallback and callback rules are the
	/// same, but the popup is drawn at the given rect instead of through layout.
	/// </summary>
	public static Enum EnumPopup(Rect rect, string name, Enum value, object obj = null, string callbackName = "", string[] includedValues = null, string[] excludedValues = null)
	{
		List<string> listAll = Enum.GetNames(value.GetType()).ToList();
		List<string> list = new List<string>();

		if (includedValues != null && includedValues.Length > 0)
		{
			foreach(string word in includedValues)
			{
				if (listAll.Contains(word))
				{
					list.Add(word);
				}
			}
		}
		else if (excludedValues != null && excludedValues.Length > 0)
		{
			foreach(string word in listAll)
			{
				if (!excludedValues.Contains(word))
				{
					list.Add(word);
				}
			}
		}
		else
		{
			list = listAll;
		}

		bool wasChanged = GUI.changed;
		GUI.changed = false;
		
		int index = list.IndexOf(value.ToString());

		if (index >= list.Count || index < 0)
		{
			index = 0;
			Debug.LogError("Value '" + value.ToString() + "' is not supported in field '" + name + "'. Make sure, right value is selected!");
		}

		Enum ret = (Enum) Enum.Parse (value.GetType(), list [EditorGUI.Popup (rect, name, index, list.ToArray ())]);
		
		if (GUI.changed && !string.IsNullOrEmpty(callbackName))
		{
			MethodInfo mInfo = obj.GetType().GetMethod(callbackName);
			if (mInfo != null)
			{
				obj.GetType().GetMethod(callbackName).Invoke(obj, new object[]{ ret });
			}
			else
			{
				Debug.Log("Callback Method '" + callbackName + "' not found!");
			}
		}
		
		// restore change value
		GUI.changed = wasChanged;
		
		return ret;
	}
	
	/// <summary>
	/// Shows all members of value's enum and converts the result into T by name. T must be an enum,
	/// and it must contain a member with the same name or Enum.Parse throws.
	/// </summary>
	public static T EnumPopup<T>(String label, Enum value)
	{
		if( !typeof(T).IsEnum ) { throw new ArgumentException("T must be an enumerated type"); }
		
		Rect r = EditorGUILayout.BeginHorizontal();
		bool labelIsEmpty = String.IsNullOrEmpty(label);
		float labelWidth = EditorGUIUtility.labelWidth - Indent;

		EditorGUILayout.LabelField(label, WbEditorStyles.WrapedLabelStyle, GUILayout.Width(labelWidth));
		Rect l = GUILayoutUtility.GetLastRect();
		bool clicked = isMouseDown(l);
		EditorGUILayout.EndHorizontal();

		// With an empty label the popup keeps the label column's rect instead of taking the rest
		// of the row.
		if (!labelIsEmpty)
		{
			l.x += labelWidth;
			l.width = r.width - labelWidth;
		}

		GUI.SetNextControlName("EnumPopup");
		value = EditorGUI.EnumPopup(l, value);

		if (clicked)
		{
			GUI.FocusControl("EnumPopup");
		}

		// Parsing by name lets value and T be different enum types whose member names match.
		return (T) Enum.Parse(typeof(T), value.ToString());
	}
	#endregion Popdown Lists

	#region Sliders
	public static float Slider (string label, float value, float minValue, float maxValue, string labelAfterInput = "", int roundDecimals = -1)
	{
		// Passing the stored range as the display range makes the shown value equal the stored
		// one.
		return Slider(label, value, minValue, maxValue, minValue, maxValue, labelAfterInput, roundDecimals);
	}

	/// <summary>
	/// The value is stored in minValue..maxValue but shown linearly mapped onto
	/// minValueToShow..maxValueToShow, then mapped back. For example, range 0..1 shown as 0..100
	/// displays 0.25 as 25, and dragging to 40 returns 0.4. Mathf.InverseLerp clamps, so an
	/// out-of-range value comes back clamped.
	/// </summary>
	public static float Slider (string label, float value, float minValue, float maxValue, float minValueToShow, float maxValueToShow, string labelAfterInput = "", int roundDecimals = -1)
	{
		float returnValue = value;
		float showValue = Mathf.Lerp(minValueToShow, maxValueToShow, Mathf.InverseLerp(minValue, maxValue, value));

		// The outer row holds the slider area and the optional trailing label. The inner row only
		// measures the width that the slider may use.
		EditorGUILayout.BeginHorizontal();
		Rect r = EditorGUILayout.BeginHorizontal ();
		
		// because of the Indent function, must be in separated EditorGUILayouts
		float labelWidth = EditorGUIUtility.labelWidth - Indent;		
		EditorGUILayout.LabelField(label, WbEditorStyles.WrapedLabelStyle, GUILayout.Width(labelWidth));
		
		Rect l = GUILayoutUtility.GetLastRect();

		EditorGUILayout.EndHorizontal();
		
		l.x += labelWidth;
		l.width = r.width - labelWidth;
		// Fixed at one line because the wrapped label's rect can be taller than the slider.
		l.height = 16;

		// roundDecimals of -1 disables rounding. Otherwise both the displayed and the returned
		// value pass through WbMath.Round.
		if (roundDecimals > -1)
		{
			showValue = WbMath.Round(showValue, roundDecimals);
		}

		float sliderValue = EditorGUI.Slider(l, showValue, minValueToShow, maxValueToShow);

		returnValue = Mathf.Lerp(minValue, maxValue, Mathf.InverseLerp(minValueToShow, maxValueToShow, sliderValue));

		if (roundDecimals > -1)
		{
			returnValue = WbMath.Round(returnValue, roundDecimals);
		}
		
		// An empty string skips the trailing label, which is laid out after the inner row and
		// takes no width from the slider.
		if (labelAfterInput != String.Empty)
		{
			GUIContent label2 = new GUIContent(labelAfterInput);
			GUILayout.Label(label2, GUILayout.ExpandWidth(false));
		}

		EditorGUILayout.EndHorizontal ();

		return returnValue;
	}

	/// <summary>
	/// Unlike the other helpers, the label width here does not subtract Indent, so the switch
	/// column moves with the indent level.
	/// </summary>
	public static bool OnOffSwitch (string label, bool onOff, bool inspector = false)
	{
		bool ret = onOff;

		Rect r = EditorGUILayout.BeginHorizontal ();
		
		float labelWidth = EditorGUIUtility.labelWidth;
		EditorGUILayout.LabelField(label, WbEditorStyles.WrapedLabelStyle, GUILayout.Width(labelWidth));
		Rect l = GUILayoutUtility.GetLastRect();
		bool clicked = isMouseDown(l);
		
		EditorGUILayout.EndHorizontal();

		l.x += labelWidth;
		l.width = r.width - labelWidth;

		GUI.SetNextControlName("OnOffSwitch");		
		ret = EditorGUI.Toggle(l, ret, WbEditorStyles.OnOffSwitchStyle);

		// Focus is requested after the toggle is drawn, so a click on the label moves keyboard
		// focus to the switch.
		if (clicked)
		{
			GUI.FocusControl("OnOffSwitch");
		}

		return ret;
	}

	public static int IntSlider (string label, int value, int leftValue, int rightValue)
	{
		Rect r = EditorGUILayout.BeginHorizontal ();
		
		float labelWidth = EditorGUIUtility.labelWidth - Indent;
		EditorGUILayout.LabelField(label, WbEditorStyles.WrapedLabelStyle, GUILayout.Width(labelWidth));
		Rect l = GUILayoutUtility.GetLastRect();
		bool clicked = isMouseDown(l);

		EditorGUILayout.EndHorizontal();
		
		l.x += labelWidth;
		l.width = r.width - labelWidth;
		l.height = 16;

		GUI.SetNextControlName("IntSlider");		
		// EditorGUI.IntSlider keeps the result within leftValue..rightValue.
		value = EditorGUI.IntSlider (l, value, leftValue, rightValue);

		if (clicked)
		{
			GUI.FocusControl("IntSlider");
		}

		return value;
	}
	#endregion Sliders
	
	#region TextFields
	/// <summary>
	/// Follows the shared row pattern. An empty label leaves the field in the label column's rect,
	/// as EnumPopup&lt;T&gt; does.
	/// </summary>
	public static float FloatField (string label, float value)
	{
		Rect r = EditorGUILayout.BeginHorizontal();

		bool labelIsEmpty = String.IsNullOrEmpty(label);
		float labelWidth = EditorGUIUtility.labelWidth - Indent;

		EditorGUILayout.LabelField(label, WbEditorStyles.WrapedLabelStyle, GUILayout.Width(labelWidth));
		Rect l = GUILayoutUtility.GetLastRect();
		bool clicked = isMouseDown(l);

		EditorGUILayout.EndHorizontal();

		if (!labelIsEmpty)
		{
			l.x += labelWidth;
			l.width = r.width - labelWidth;
		}
	
		GUI.SetNextControlName("FloatField");
		value = EditorGUI.FloatField(l, value, WbEditorStyles.NumberFieldStyle);
		
		if (clicked)
		{
			GUI.FocusControl("FloatField");
		}

		return value;
	}

	/// <summary>
	/// Follows the shared row pattern. The label always takes its column, even when it is empty.
	/// </summary>
	public static int IntField (string label, int value)
	{
		Rect r = EditorGUILayout.BeginHorizontal();

		float labelWidth = EditorGUIUtility.labelWidth - Indent;

		EditorGUILayout.LabelField(label, WbEditorStyles.WrapedLabelStyle, GUILayout.Width(labelWidth));
		Rect l = GUILayoutUtility.GetLastRect();
		bool clicked = isMouseDown(l);

		EditorGUILayout.EndHorizontal();
		
		l.x += labelWidth;
		l.width = r.width - labelWidth;
	
		GUI.SetNextControlName("IntField");
		value = EditorGUI.IntField(l, value, WbEditorStyles.NumberFieldStyle);
		
		if (clicked)
		{
			GUI.FocusControl("IntField");
		}

		return value;
	}

	/// <summary>
	/// Follows the shared row pattern, drawing the text with the number-field style.
	/// </summary>
	public static string TextField (string label, string value)
	{
		Rect r = EditorGUILayout.BeginHorizontal();

		float labelWidth = EditorGUIUtility.labelWidth - Indent;

		EditorGUILayout.LabelField(label, WbEditorStyles.WrapedLabelStyle, GUILayout.Width(labelWidth));
		Rect l = GUILayoutUtility.GetLastRect();
		bool clicked = isMouseDown(l);

		EditorGUILayout.EndHorizontal();
		
		l.x += labelWidth;
		l.width = r.width - labelWidth;
	
		GUI.SetNextControlName("TextField");
		value = EditorGUI.TextField(l, value, WbEditorStyles.NumberFieldStyle);
		
		if (clicked)
		{
			GUI.FocusControl("TextField");
		}

		return value;
	}

	/// <summary>
	/// l starts as a copy of the row rect. With no label, a 4 px left margin replaces the label
	/// column, and a vertical group of one line height gives the row its height.
	/// </summary>
	public static string SearchBar (string label, string value, bool withClearButton = true)
	{
		Rect r = EditorGUILayout.BeginHorizontal();

		Rect l = new Rect(r);
		float labelWidth = 4f;
		
		if (label != string.Empty)
		{
			labelWidth = EditorGUIUtility.labelWidth - Indent;
			EditorGUILayout.LabelField(label, WbEditorStyles.WrapedLabelStyle, GUILayout.Width(labelWidth));
			l = GUILayoutUtility.GetLastRect();
		}
		else
		{
			EditorGUILayout.BeginVertical();
			GUILayout.Space(EditorGUIUtility.singleLineHeight);
			EditorGUILayout.EndVertical();
			GUILayout.Space(4);
		}

		EditorGUILayout.EndHorizontal();

		// For example, with a 300 px row, no label and a 16 px cancel button, the field ends up
		// 300 - 4 - 16 - 4 = 276 px wide.
		l.x += labelWidth;
		l.width = r.width - labelWidth;

		if (withClearButton)
		{
			// fixed width of the cancel button
			l.width -= WbEditorStyles.SearchFieldCancelButtonStyle.fixedWidth;

			if (label == string.Empty)
			{
				// if there is no label, add 4px margin on the left
				l.width -= 4f;
			}
		}

		// The click test covers the field itself, not a label as in the other helpers.
		bool clicked = isMouseDown(l);

		GUI.SetNextControlName("SearchField");
		value = EditorGUI.TextField(l, value, WbEditorStyles.SearchFieldStyle);
		
		if (clicked)
		{
			GUI.FocusControl("SearchField");
		}

		if (withClearButton)
		{
			// The button sits right after the shortened field, in the width removed from it above.
			l.x += l.width;
			l.width = WbEditorStyles.SearchFieldCancelButtonStyle.fixedWidth;

			if (GUI.Button(l, "Clear", WbEditorStyles.SearchFieldCancelButtonStyle))
			{
				value = string.Empty;
				// Clearing keyboard focus stops a focused text field from keeping and showing its
				// own edit buffer instead of the emptied value.
				GUIUtility.keyboardControl = 0;
			}
		}

		return value;
	}
	#endregion TextFields

	#region ObjectFields
	public static Transform TransformField (string label, Transform obj, bool allowSceneObjects)
	{
		// The field only accepts Transform objects, so the cast holds for any assigned value or
		// null.
		return (Transform) ObjectField(label, obj, typeof(Transform) , allowSceneObjects);
	}

	/// <summary>
	/// Passing typeof(T) restricts the field to objects assignable to T, so the cast of the result
	/// holds.
	/// </summary>
	public static T ObjectField<T> (string label, UnityEngine.Object obj, bool allowSceneObjects) where T : UnityEngine.Object
	{
		return (T) ObjectField(label, obj, typeof(T) , allowSceneObjects);
	}

	public static UnityEngine.Object ObjectField (string label, UnityEngine.Object obj, Type type, bool allowSceneObjects)
	{
		Rect r = EditorGUILayout.BeginHorizontal();
		
		float labelWidth = EditorGUIUtility.labelWidth - Indent;
		EditorGUILayout.LabelField(label, WbEditorStyles.WrapedLabelStyle, GUILayout.Width(labelWidth));
		Rect l = GUILayoutUtility.GetLastRect();
		bool clicked = isMouseDown(l);

		EditorGUILayout.EndHorizontal();
		
		l.x += labelWidth;
		l.width = r.width - labelWidth;
		// Height is fixed to one line so a wrapped, taller label does not stretch the object
		// field.
		l.height = 16;
		
		GUI.SetNextControlName("ObjectField");
		obj = EditorGUI.ObjectField(l, obj, type, allowSceneObjects);
		
		if (clicked)
		{
			GUI.FocusControl("ObjectField");
		}

		return obj;
	}
	#endregion ObjectFields

	#region Buttons
	public static bool Button (string label, float width, GUIStyle style = null)
	{
		// A null style falls back to the skin's default button.
		if (style == null)
		{
			return GUILayout.Button(label, GUILayout.Width(width));
		}
		else
		{
			return GUILayout.Button(label, style, GUILayout.Width(width));
		}
	}

	public static bool ButtonUnexpanded (string label)
	{
		// ExpandWidth(false) sizes the button to its text instead of filling the row.
		return GUILayout.Button(label, GUILayout.ExpandWidth(false));
	}

	public static bool ButtonUnexpanded (string label, GUIStyle style)
	{
		return GUILayout.Button(label, style, GUILayout.ExpandWidth(false));
	}
	#endregion Buttons

	#region FrameBox
	/// <summary>
	/// A null isExpanded makes an always-open box with no toggle. Otherwise a mouse-up on the
	/// header flips the state and consumes the event. The result is the new state, which the caller
	/// must store and pass to EndFrameBox. For example, null gives true, and true plus a header
	/// click gives false.
	/// </summary>
	public static bool BeginFrameBox (string label, bool? isExpanded = null)
	{
		GUILayout.Box(new GUIContent(label, string.Empty), WbEditorStyles.FrameBoxHeaderStyle);
		
		Rect r = GUILayoutUtility.GetLastRect();
		
		// mouse up
		if (isExpanded.HasValue && Event.current.type == EventType.MouseUp && r.Contains(Event.current.mousePosition))
		{
			isExpanded = !isExpanded.Value;
			Event.current.Use();
		}

		// Opens three groups: the framed outer vertical, a horizontal with 10 px left padding, and
		// an inner vertical with 5 px top padding.
		if (isExpanded.HasValue && isExpanded.Value || !isExpanded.HasValue)
		{
			Rect c = EditorGUILayout.BeginVertical ();
			EditorGUILayout.BeginHorizontal();
			GUILayout.Space(10);
			EditorGUILayout.BeginVertical();
			GUILayout.Space(5);
			// The frame is drawn before the content so the content paints over it. It uses the
			// outer group's rect from the previous layout pass.
			GUI.Box(c, string.Empty, WbEditorStyles.FrameBoxStyle);
		}
		else
		{
			// When collapsed, only a 1 px border line is drawn along the header's bottom edge.
			WbEditorSplitter.Splitter(
				new Rect(r)
				{
					height = 1,
					y = r.yMax
				}, 
				WbEditorGUIColors.boxBorder);
		}

		return isExpanded.HasValue && isExpanded.Value || !isExpanded.HasValue;
	}
	
	/// <summary>
	/// Closes, in reverse order, the three groups that an open BeginFrameBox started, adding 10 px
	/// right padding and spacing. Pass false when the box is collapsed, since then no groups were
	/// opened.
	/// </summary>
	public static void EndFrameBox (bool isExpanded = true)
	{
		if (isExpanded)
		{
			EditorGUILayout.EndVertical();
			GUILayout.Space(10);
			EditorGUILayout.EndHorizontal();
			EditorGUILayout.Space ();
			EditorGUILayout.EndVertical();
		}
	}
	#endregion FrameBox

	#region TextAreas
	public static void TextArea(string text, Rect rec = new Rect(), float marginLeft = 0, float marginRight = 0, float marginTop = 0, float marginBottom = 0)
	{
		// A fresh style is built on each call so the shared whiteLabel style is never modified.
		GUIStyle whiteLabel = new GUIStyle(EditorStyles.whiteLabel);
		whiteLabel.richText = true;
		whiteLabel.wordWrap = true;

		// The default zero-size rect selects the layout label. Any other rect draws the label at
		// that rect shrunk by the margins.
		if (rec.width == 0f &&
			rec.height == 0f)
		{
			EditorGUILayout.LabelField(text, whiteLabel);
		}
		else
		{
			GUI.Label(MarginRect(rec, marginLeft, marginRight, marginTop, marginBottom), text, whiteLabel);
		}
	}
	#endregion TextAreas

	#region Foldout
	public static bool Foldout (bool value, string label)
	{
		// The foldout style is copied before being made bold so the shared EditorStyles.foldout
		// stays unchanged.
		GUIStyle style = new GUIStyle(EditorStyles.foldout);
		style.fontStyle = FontStyle.Bold;

		return GUILayout.Toggle(value, label, style, GUILayout.ExpandWidth(false));
	}
	#endregion Foldout

	#region FileFolder Picker
	/// <summary>
	/// A row with a name label limited to labelWidth, an editable path and a Browse button. The
	/// file panel's result replaces the path.
	/// </summary>
	public static string FileLabel(string name, float labelWidth, string path, string extension)
	{
		EditorGUILayout.BeginHorizontal();
		GUILayout.Label(name, GUILayout.MaxWidth(labelWidth));
		string pathName = EditorGUILayout.TextField(path);
		if (GUILayout.Button("Browse"))
		{
			pathName = EditorUtility.OpenFilePanel(name, path, extension);
		}
		
		EditorGUILayout.EndHorizontal();
		return pathName;
	}

	public static string FolderLabel(string name, float labelWidth, string path)
	{
		EditorGUILayout.BeginHorizontal();
		// The name is passed as the text field's own label. The folder panel starts at the current
		// path and suggests "Folder" as the default name.
		string pathName = EditorGUILayout.TextField(name, path);
		if (GUILayout.Button("Browse", GUILayout.MaxWidth(60)))
		{
			pathName = EditorUtility.SaveFolderPanel(name, path, "Folder");
		}
		EditorGUILayout.EndHorizontal();
		return pathName;
	}
	#endregion FileFolder Picker

	#region Toolbar
	/**
	 * Toolbar - enum
	 */
	public static Enum EnumToolbar(Enum selected, params GUILayoutOption[] options)
	{
		// Underscores become spaces only in the button captions. Enum.GetNames and Enum.GetValues
		// list members in the same order, so an index into one matches the other.
		string[] list = Enum.GetNames(selected.GetType());
		Array values = Enum.GetValues(selected.GetType());
		
		for (int i = 0; i < list.Length; i ++)
		{
			string value =  list[i];
			value = value.Replace("_", " ");
			list[i] = value;
		}
		
		int selectedToolbarIndex = 0;						
		// Linear search for the current value. For enum {A, B, C} with C selected, the index stops
		// at 2.
		for (; selectedToolbarIndex < values.Length; selectedToolbarIndex ++)
		{
			if (selected.ToString() == values.GetValue(selectedToolbarIndex).ToString())
			{
				break;
			}
		}
		
		selectedToolbarIndex = GUILayout.Toolbar(selectedToolbarIndex, list, options);

		// The clicked index is mapped back through the values array, not by parsing a caption.
		return (Enum) values.GetValue(selectedToolbarIndex);
	}
	
	/// <summary>
	/// Filters like EnumPopup, with includedValues taking precedence. Raw names are kept for
	/// parsing and the captions get spaces in place of underscores.
	/// </summary>
	public static Enum EnumToolbar(Enum selected, string[] includedValues = null, string[] excludedValues = null, params GUILayoutOption[] options)
	{
		List<string> listAll = Enum.GetNames(selected.GetType()).ToList();
		List<string> list = new List<string>();

		if (includedValues != null && includedValues.Length > 0)
		{
			foreach(string word in includedValues)
			{
				if (listAll.Contains(word))
				{
					list.Add(word);
				}
			}
		}
		else if (excludedValues != null && excludedValues.Length > 0)
		{
			foreach(string word in listAll)
			{
				if (!excludedValues.Contains(word))
				{
					list.Add(word);
				}
			}
		}
		else
		{
			list = listAll;
		}

		List<string> names = new List<string>(list);

		for (int i = 0; i < list.Count; i++)
		{
			string value =  list[i];
			value = value.Replace("_", " ");
			list[i] = value;
		}

		// A selected value outside the filtered list gives -1, so no button is highlighted.
		int selectedToolbarIndex = names.IndexOf(selected.ToString());

		selectedToolbarIndex = GUILayout.Toolbar(selectedToolbarIndex, list.ToArray(), options);

		// Guards against indexes outside the list, returning the input unchanged.
		if (selectedToolbarIndex < 0 || selectedToolbarIndex >= names.Count)
		{
			return selected;
		}

		return (Enum) Enum.Parse(selected.GetType(), names[selectedToolbarIndex]);
	}
	#endregion Toolbar

	#region ArrayList Foldout
	/// <summary>
	/// Collapsed, it returns the input array as is. When the size is unchanged, ret is the same
	/// array instance, so element edits write into the caller's array.
	/// </summary>
	public static string[] ArrayFoldout (string label, string[] array, ref bool foldout)
	{
		EditorGUILayout.BeginVertical();

		foldout = EditorGUILayout.Foldout (foldout, label);
		string[] ret = array;

		if (foldout)
		{
			EditorGUILayout.BeginHorizontal();
			// The leading space indents the size and element rows under the foldout.
			EditorGUILayout.Space();
			EditorGUILayout.BeginVertical();
            // A new size allocates a fresh array. Elements up to the smaller length are copied and
            // new slots start empty; for example, growing from 3 to 5 copies 0..2 and sets 3 and 4
            // to "".
            int newSize = EditorGUILayout.IntField("Size", array.Length, new GUILayoutOption[0]);
            if (newSize != array.Length)
            {
                ret = new string[newSize];
            }
            for (int i = 0; i < newSize; i++)
            {
                string word = string.Empty;

                if (i < array.Length)
                {
                    word = array[i];
                }

                ret[i] = EditorGUILayout.TextField("Element " + i, word);
            }

			EditorGUILayout.EndVertical();
			EditorGUILayout.EndHorizontal();
		}

		EditorGUILayout.EndVertical();
		return ret;
	}
	#endregion ArrayList Foldout

	#region Property/Array/List Drawers
	/// <summary>
	/// Walks the visible children of property until the walk returns to the property's own depth.
	/// The passed property itself is advanced, so the caller's SerializedProperty points elsewhere
	/// afterwards.
	/// </summary>
	public static void ArrayField (SerializedProperty property)
	{
		bool wasEnabled = GUI.enabled;
		int indent = EditorGUI.indentLevel;
		bool enterChildren = true;
		int depth = property.depth;
		
		while (property.NextVisible(enterChildren))
		{
			if (property.depth <= depth)
			{
				break;
			}
			
			// PropertyField returns whether the child is expanded, so the next step enters the
			// children of expanded items only.
			enterChildren = EditorGUILayout.PropertyField(property);
		}

		// Indent level and enabled state are restored in case the drawn fields changed them.
		EditorGUI.indentLevel = indent;
		GUI.enabled = wasEnabled;
	}

	/// <summary>
	/// Same walk as ArrayField: visible children are drawn until the depth returns to the
	/// property's level, and the passed property is advanced.
	/// </summary>
	public static void ListField (SerializedProperty property)
	{
		bool wasEnabled = GUI.enabled;
		int indent = EditorGUI.indentLevel;
		
		bool enterChildren = true;
		int depth = property.depth;
		
		while (property.NextVisible(enterChildren))
		{
			if (property.depth <= depth)
			{
				break;
			}
			
			enterChildren = EditorGUILayout.PropertyField(property);
		}
		
		EditorGUI.indentLevel = indent;
		GUI.enabled = wasEnabled;
	}
	#endregion Property/Array/List Drawers
	
	#region HelpIcon
	public static void HelpIcon(Event evt, string text, EditorWindow window = null, bool flexibleSpace = true)
	{
		if(flexibleSpace)
			GUILayout.FlexibleSpace();

		// The icon's rect comes from its vertical group and is only valid during Repaint, which is
		// why the hover test runs only on that event.
		Rect box = EditorGUILayout.BeginVertical();
		box.width = 20;
		GUILayout.Button(string.Empty, WbEditorStyles.QuestionMarkStyle);
		EditorGUILayout.EndVertical();
		
		if (evt.type == EventType.Repaint && box.Contains(Event.current.mousePosition))
		{
			// When a window is given, the tooltip opens only while the mouse is over that window.
			if (window != null && EditorWindow.mouseOverWindow != window) { return; }
			WbEditorGUI.Tooltip(text);		
		}
		else if (evt.type != EventType.Layout)
		{
			WbEditorGUI.TooltipClose(text);
		}
	}

	#endregion

	#region PopupModal
	public static bool ModalPopup (string title, string text, string trueText, string falseText)
	{
		// GetWindow returns the open window of this type if one exists and creates one otherwise,
		// so repeated calls reuse a single window.
		WbEditorToolsModalPopupWindow wnd = EditorWindow.GetWindow<WbEditorToolsModalPopupWindow>(true);
		wnd.ShowUtility ();
		wnd.title = title;
		wnd.SetValue(text, trueText, falseText);

		bool returnValue = false;

		wnd.OnChosen += (bool retValue) => returnValue = retValue;
		
		return returnValue;
	}
	#endregion PopupModal

	#region Helpers
	/// <summary>
	/// Applies the same margin on all four sides.
	/// </summary>
	public static Rect MarginRect(Rect rect, float margin)
	{
		return MarginRect(rect, margin, margin, margin, margin);
	}
	
	/// <summary>
	/// Moves the origin in by the left and top margins and shrinks the size by both margins on each
	/// axis. For example, (10,10,100,50) with margins 5,5,2,3 gives (15,12,90,45); negative margins
	/// grow the rect.
	/// </summary>
	public static Rect MarginRect(Rect rect, float marginLeft = 0, float marginRight = 0, float marginTop = 0, float marginBottom = 0)
	{
		Rect v = new Rect(rect);
		v.width = v.width - marginLeft - marginRight;
		v.height = v.height - marginTop - marginBottom;
		v.x += marginLeft;
		v.y += marginTop;
		return v;
	}

	/// <summary>
	/// True only during a MouseDown event for the given button (0 is the left button) inside r. The
	/// event is not consumed, so the control drawn afterwards still receives it.
	/// </summary>
	public static bool isMouseDown(Rect r, int button = 0)
	{
		Event evt = Event.current;
		if (evt.type == EventType.mouseDown && evt.button == button && r.Contains(Event.current.mousePosition))
		{
			return true;
		}

		return false;
	}
	#endregion Helpers
}
