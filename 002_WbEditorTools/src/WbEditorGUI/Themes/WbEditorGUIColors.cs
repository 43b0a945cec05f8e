/*
 * Shared named colors for the editor GUI, given as RGB floats between 0 and 1 with full alpha. The
 * fields are public static and not read-only, so a change anywhere affects every later use.
 */
using UnityEditor;
using UnityEngine;

public class WbEditorGUIColors
{
    public static Color boxBorder = new Color(0.149f, 0.149f, 0.149f);
    public static Color yellow = new Color(1f, 0.94f, 0.36f);
    public static Color blue = new Color(0.45f, 0.7f, 0.81f);
    public static Color darcBlue = new Color(0.17f, 0.24f, 0.32f);
    public static Color orange = new Color(0.98f, 0.53f, 0.09f);
    public static Color lightRed = new Color(1f, 0.48f, 0.48f);
    public static Color niceRed = new Color(0.93f, 0.11f, 0.14f);
    public static Color darkGrey = new Color(0.29f, 0.29f, 0.29f);
    public static Color grey = new Color(0.35f, 0.35f, 0.35f);
    public static Color limeGreen = new Color(0.56f, 1f, 0f);
}
