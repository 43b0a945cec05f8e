/*
 * Provides GUIStyles for the editor tools from a single GUISkin asset. The skin is loaded on first
 * use from a fixed path under the project's Assets folder and cached in a static field. Style
 * properties look styles up in the skin by name. Some properties cache the result in a static
 * field, while the others search the skin on every access. When FindStyle finds nothing, most
 * properties return that null result; only WhiteLargeLabel falls back to the default label style.
 */
using UnityEngine;
using UnityEditor;
using System.IO;

public class WbEditorStyles : ScriptableObject
{
    /// <summary>
    /// Created by init; Skin calls init before loading the skin.
    /// </summary>
    public static WbEditorStyles instance = null;

    #region GUIStyles

    static GUIStyle onOffSwitchStyle;
    public static GUIStyle OnOffSwitchStyle
    {
        get
        {
            // Returns the skin's toggle style rather than a named custom style.
            return WbEditorStyles.Skin.toggle;
        }
    }

    static GUIStyle frameBoxStyle;
    public static GUIStyle FrameBoxStyle
    {
        get
        {
            return WbEditorStyles.Skin.FindStyle("FrameBox");
        }
    }

    public static GUIStyle FrameBoxHeaderStyle
    {
        get
        {
            return WbEditorStyles.Skin.FindStyle("FrameBoxHeader");
        }
    }

    static GUIStyle questionMarkStyle;
    public static GUIStyle QuestionMarkStyle
    {
        get
        {
            return WbEditorStyles.Skin.FindStyle("questionMark");
        }
    }

    static GUIStyle languageManagerButtonStyle;
    public static GUIStyle LanguageManagerButtonStyle
    {
        get
        {
            return WbEditorStyles.Skin.FindStyle("languageManagerButton");
        }
    }

    static GUIStyle whiteLargeLabel;
    public static GUIStyle WhiteLargeLabel
    {
        get
        {
            GUIStyle style = WbEditorStyles.Skin.FindStyle("whiteLargeLabel");
            if (style != null)
            {
                return style;
            }
            return GUI.skin.label;
        }
    }

    static GUIStyle recycleBinStyle;
    public static GUIStyle RecycleBinStyle
    {
        get
        {
            return WbEditorStyles.Skin.FindStyle("recycleBin");
        }
    }

    static GUIStyle stepByStepNumber;
    public static GUIStyle StepByStepNumber
    {
        get
        {
            // Cached after the first successful lookup. A failed lookup leaves the field null, so
            // the skin is searched again on the next access.
            if (stepByStepNumber != null)
            {
                return stepByStepNumber;
            }
            stepByStepNumber = WbEditorStyles.Skin.FindStyle("stepByStepNumber");
            if (stepByStepNumber != null)
            {
                return stepByStepNumber;
            }
            return null;
        }
    }

    static GUIStyle stepByStepBox;
    public static GUIStyle StepByStepTitle
    {
        get
        {
            if (stepByStepTitle != null)
            {
                return stepByStepTitle;
            }
            stepByStepTitle = WbEditorStyles.Skin.FindStyle("stepByStepTitle");
            if (stepByStepTitle != null)
            {
                return stepByStepTitle;
            }
            return null;
        }
    }

    static GUIStyle stepByStepTitle;
    public static GUIStyle StepByStepBox
    {
        get
        {
            if (stepByStepBox != null)
            {
                return stepByStepBox;
            }
            stepByStepBox = WbEditorStyles.Skin.FindStyle("stepByStepBox");
            if (stepByStepBox != null)
            {
                return stepByStepBox;
            }
            return null;
        }
    }

    static GUIStyle wrapedLabelStyle;
    public static GUIStyle WrapedLabelStyle
    {
        get
        {
            if (wrapedLabelStyle != null)
            {
                return wrapedLabelStyle;
            }
            wrapedLabelStyle = Skin.FindStyle("wrapedLabel");
            if (wrapedLabelStyle != null)
            {
                // The text color is set only on the first successful lookup: light gray when
                // InternalEditorUtility.HasPro is true, black otherwise.
                if (UnityEditorInternal.InternalEditorUtility.HasPro())
                {
                    wrapedLabelStyle.normal.textColor = new Color(0.7f, 0.7f, 0.7f);
                }
                else
                {
                    wrapedLabelStyle.normal.textColor = Color.black;
                }
                return wrapedLabelStyle;
            }
            return null;
        }
    }

    static GUIStyle numberFieldStyle;
    public static GUIStyle NumberFieldStyle
    {
        get
        {
            if (numberFieldStyle != null)
            {
                return numberFieldStyle;
            }
            numberFieldStyle = Skin.FindStyle("numberField");
            if (numberFieldStyle != null)
            {
                return numberFieldStyle;
            }
            return null;
        }
    }

    static GUIStyle searchFieldStyle;
    public static GUIStyle SearchFieldStyle
    {
        get
        {
            if (searchFieldStyle != null)
            {
                return searchFieldStyle;
            }
            searchFieldStyle = Skin.FindStyle("searchField");
            if (searchFieldStyle != null)
            {
                return searchFieldStyle;
            }
            return null;
        }
    }

    static GUIStyle searchFieldCancelButtonStyle;
    public static GUIStyle SearchFieldCancelButtonStyle
    {
        get
        {
            if (searchFieldCancelButtonStyle != null)
            {
                return searchFieldCancelButtonStyle;
            }
            searchFieldCancelButtonStyle = Skin.FindStyle("searchFieldCancelButton");
            if (searchFieldCancelButtonStyle != null)
            {
                return searchFieldCancelButtonStyle;
            }
            return null;
        }
    }
    #endregion
    #region GUISkin

    /// <summary>
    /// Cached skin. It stays null if loading fails, so each Skin access retries the load.
    /// </summary>
    static GUISkin skin = null;

    public static GUISkin Skin
    {
        get
        {
            if (instance == null)
            {
                init();
            }
            if (skin==null)
            {
                // Built with the platform separator, giving
                // Assets/Editor/WbEditorTools/WbEditorGUI/Style/WbEditorStyle.guiskin on systems
                // that use a forward slash.
                string path = "Assets"+Path.DirectorySeparatorChar+
                    "Editor" + Path.DirectorySeparatorChar +
                    "WbEditorTools" + Path.DirectorySeparatorChar +
                    "WbEditorGUI" + Path.DirectorySeparatorChar +
                    "Style" + Path.DirectorySeparatorChar +
                    "WbEditorStyle.guiskin";
                // The as cast yields null when nothing is loaded or the asset is not a GUISkin.
                skin = Resources.LoadAssetAtPath(path, typeof(GUISkin)) as GUISkin;
            }
            return skin;
        }
    }

    #endregion

    /// <summary>
    /// Creates the single ScriptableObject instance if none exists; the class keeps all of its data
    /// in static fields.
    /// </summary>
    public static void init()
    {
        if (instance == null)
        {
            instance = CreateInstance<WbEditorStyles>();
        }
    }
}
