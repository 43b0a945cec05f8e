/*
 * Runs a Unity editor window that publishes a mission or vehicle mod file to the Steam Workshop,
 * either as a new item or as an update to one the user already published, by launching an external
 * SteamUpload program for every Steam operation. Three operations start that program with
 * different command-line switches: the status check, the list of published files, and the upload
 * itself. Each run reports back through lines on standard output that DataReceived parses; on
 * Windows it parses the event line, and on macOS it rereads the program's output.txt. Those lines
 * set the shared fields steamStatus, checkingStatus, userPublishedFiles and uploadResult. Update
 * repaints every frame so that OnGUI shows those changes as they arrive. For missions, the Upload
 * and Update Mod buttons first write resized preview images next to the mod file and resave the
 * mission before the upload starts.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

/// <summary>
/// Opened through the static open method, which also records which file to upload and what kind of
/// mod it is; OnGUI switches between creating a new mod and updating an existing one.
/// </summary>
public class WbModExporterWindow : EditorWindow
{
    /// <summary>
    /// Steam's visibility values; publishFile passes the member name (not the number) to the
    /// uploader as text, through visibility.ToString().
    /// </summary>
    public enum ERemoteStoragePublishedFileVisibility
    {
        k_ERemoteStoragePublishedFileVisibilityPublic = 0,
        k_ERemoteStoragePublishedFileVisibilityFriendsOnly = 1,
        k_ERemoteStoragePublishedFileVisibilityPrivate = 2,
    };
    /// <summary>
    /// Visibility choices shown in the popup; its numbers do not line up with
    /// ERemoteStoragePublishedFileVisibility (Public is 2 here but 0 there), so OnGUI maps member
    /// by member instead of casting.
    /// </summary>
    public enum WbModVisibility
    {
        FriendsOnly = 0,
        Private = 1,
        Public = 2
    };

    // steam values
    public bool steamStatus;
    /// <summary>
    /// True from the moment checkSteamStatus starts the uploader until a steamStatus line is parsed
    /// or the launch throws; while set, OnGUI draws only a waiting label.
    /// </summary>
    bool checkingStatus;
    /// <summary>
    /// Undefined until an upload starts; publishFile sets Running, and the output lines
    /// PublishFinished and PublishError turn it into Success or Error, which OnGUI shows until the
    /// user clears it.
    /// </summary>
    WbPublishFileResult uploadResult;
    /// <summary>
    /// Filled by DataReceived from PublishedFile lines and cleared by getPublishedFiles;
    /// selectedUpdateFile indexes into this list, not into the filtered rows on screen.
    /// </summary>
    List<PublishedFileData> userPublishedFiles = new List<PublishedFileData>();

    // file path
    string modPath = string.Empty;               // mod file path
    /// <summary>
    /// Image file chosen in the GUI; empty means none, which blocks a new upload but is allowed
    /// when updating.
    /// </summary>
    string previewPath = string.Empty;           // preview image path

    // file values
    string modId = string.Empty;                 // set if update vehicle (unique id in file)
    /// <summary>
    /// Public so callers can read it; open only overwrites it when it is still empty, so a title
    /// typed earlier in a reused window survives reopening.
    /// </summary>
    public string modTitle = string.Empty;       // title of mod
    string description = string.Empty;           // small description
    WbModVisibility visibility = WbModVisibility.Private;           // what is visibility of the mod
    /// <summary>
    /// Decides which file extension counts as valid: .wbm for Mission, .wbvm for Vehicle; Undefined
    /// accepts any extension.
    /// </summary>
    WbModExporterWindowModType modType = WbModExporterWindowModType.Undefined; // type of current mod
    /// <summary>
    /// Index into userPublishedFiles of the mod chosen for updating, or -1 while nothing is
    /// selected.
    /// </summary>
    int selectedUpdateFile = -1;                 // update file index


    /// <summary>
    /// The most recently opened window; the mission preview code in OnGUI reads modPath through it.
    /// </summary>
    public static WbModExporterWindow window = null;
    /// <summary>
    /// Opens Exporter window. Also checks steam status.
    /// </summary>
    /// <param name="path">mod file path which is to upload</param>
    public static void open(string path, WbModExporterWindowModType modType, string modTitle="", string modId="")
    {
        // The true argument makes this a floating utility window; GetWindow reuses an existing
        // instance, which is why earlier field values can persist.
        window = (WbModExporterWindow)WbModExporterWindow.GetWindow(typeof(WbModExporterWindow), true);
        window.title = "Publish to Steam";

        // Started before the fields below are set; the check runs asynchronously, so the window
        // shows "Checking Steam status..." until the uploader answers.
        window.checkSteamStatus();

        // size of window
        window.minSize = new Vector2(window.minSize.x, 570);

        // Path, id and type are replaced on every open, unlike the title above.
        window.modPath = path;
        if (window.modTitle == string.Empty)
        {
            window.modTitle = modTitle;
        }
        // Only used for vehicles, where Update Mod compares it with the selected published file
        // name.
        window.modId = modId;
        window.modType = modType;
    }

    /// <summary>
    /// Unity method. Is called if Window gets enabled.
    /// </summary>
    public void OnEnable()
    {
    }

    /// <summary>
    /// Unity method. Is called if Window gets disabled.
    /// </summary>
    public void OnDisable()
    {
        // Builds the absolute path of Assets/_Temp so the existence check can use the file system,
        // while the deletion below goes through the AssetDatabase using the project-relative path.
        string path = Application.dataPath + Path.DirectorySeparatorChar + "_Temp";
        if (Directory.Exists(path))
        {
            // Deleting through the AssetDatabase removes the folder together with its asset
            // metadata.
            AssetDatabase.DeleteAsset("Assets/_Temp");
        }
        // Closing or disabling the window also ends any running uploader on Windows.
        cancelUpload();
    }

    /// <summary>
    /// Unity method. Is called if Window gets destroyed.
    /// </summary>
    public void OnDestroy()
    {
        // Same cleanup as OnDisable, here followed by a refresh so the editor's project view
        // forgets the removed folder.
        string path = Application.dataPath + Path.DirectorySeparatorChar + "_Temp";
        if (Directory.Exists(path))
        {
            AssetDatabase.DeleteAsset("Assets/_Temp");
        }
        // Runs even when nothing was deleted.
        AssetDatabase.Refresh();
    }

    /// <summary>
    /// Unity method. Is called if Window gets updated.
    /// </summary>
    public void Update()
    {
        // Output handlers change fields outside of GUI events; repainting every editor update
        // makes those changes appear without user input.
        Repaint();
    }

    // scroll position
    Vector2 scrollPosition = Vector2.zero;
    /// <summary>
    /// Scroll position of the inner list of published files, separate from the outer scroll view of
    /// the whole window.
    /// </summary>
    Vector2 publishedFilesScrollPosition = Vector2.zero;
    WbPublishFileProgressType publishFileProgressType = WbPublishFileProgressType.Publish_New_Mod;
    /// <summary>
    /// Windows uploader executable, located under Assets/Editor/MissionEditor/SteamUploader;
    /// returned by getUploaderPath on the Windows editor.
    /// </summary>
    private string steamUploadAppPath = Application.dataPath + Path.DirectorySeparatorChar + "Editor" + Path.DirectorySeparatorChar + "MissionEditor" + Path.DirectorySeparatorChar + "SteamUploader" + Path.DirectorySeparatorChar + "SteamUpload.exe";
    /// <summary>
    /// macOS uploader: the executable inside the SteamUpload.app bundle under
    /// Assets/WebPlayerTemplates.
    /// </summary>
    private string steamUploadAppPathMac = Application.dataPath + Path.DirectorySeparatorChar + "WebPlayerTemplates" + Path.DirectorySeparatorChar + "SteamUploaderMac" + Path.DirectorySeparatorChar + "SteamUpload.app" + Path.DirectorySeparatorChar + "Contents" + Path.DirectorySeparatorChar + "MacOS" + Path.DirectorySeparatorChar + "SteamUpload";
    /// <summary>
    /// File inside the macOS app bundle that the uploader writes its output to; on macOS
    /// DataReceived reads this file instead of the event's line.
    /// </summary>
    private string outputPath = Application.dataPath + Path.DirectorySeparatorChar + "WebPlayerTemplates" + Path.DirectorySeparatorChar + "SteamUploaderMac" + Path.DirectorySeparatorChar + "SteamUpload.app" + Path.DirectorySeparatorChar + "Contents" + Path.DirectorySeparatorChar + "Data" + Path.DirectorySeparatorChar + "StreamingAssets" + Path.DirectorySeparatorChar + "output.txt";

    /// <summary>
    /// Unity method. Is called for each gui call.
    /// </summary>
    public void OnGUI()
    {
        // Returns before any other control is drawn, so nothing can be uploaded until the status
        // check has finished.
        if (checkingStatus)
        {
            EditorGUILayout.LabelField("Checking Steam status...");
            return;
        }
        // steam status
        if (!steamStatus)
        {
            // Shown when the check finished with false or the uploader could not be launched; the
            // button below starts another check.
            EditorGUILayout.HelpBox("Please make sure Steam is running and you are logged in with an account that has a license for Construction Simulator 2015!", MessageType.Warning);
            if (WbEditorGUI.ButtonUnexpanded("Check Steam Status again"))
            {
                checkSteamStatus();
            }
            return;
        }
        else
        {
            // The color is reset right after the label, so only this line is tinted.
            GUI.color = Color.green;
            EditorGUILayout.LabelField("Steam running and connected.");
            GUI.color = Color.white;
            EditorGUILayout.Space();
        }

        // choose to create new mod or update existing
        publishFileProgressType = (WbPublishFileProgressType)WbEditorGUI.EnumToolbar(publishFileProgressType, GUILayout.Height(25));
        // The spacing and splitter separate the mode toolbar from the scrolled content; the scroll
        // view begun below is closed by EndScrollView at the end of OnGUI.
        EditorGUILayout.Space();
        WbEditorSplitter.Splitter(Color.white, 1);
        EditorGUILayout.Space();

        // Wraps both mode sections so a long form or list can scroll.
        scrollPosition = EditorGUILayout.BeginScrollView(scrollPosition);

        // create new mod
        if (publishFileProgressType == WbPublishFileProgressType.Publish_New_Mod)
        {
            // preview image
            EditorGUILayout.LabelField("Select Preview Image", EditorStyles.boldLabel);
            EditorGUI.indentLevel++;
            // Returns the path the user picked, or keeps the previous value.
            previewPath = WbEditorGUI.FileLabel(string.Empty, 0, previewPath, string.Empty);
            EditorGUILayout.HelpBox("Select the preview image to show in steam", MessageType.Info);
            EditorGUI.indentLevel--;
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUILayout.Space();

            // title
            EditorGUILayout.LabelField("Title", EditorStyles.boldLabel);
            EditorGUI.indentLevel++;
            modTitle = EditorGUILayout.TextField(modTitle);
            EditorGUILayout.HelpBox("Title of the mod (shown in steam)." + "\n" + "Can be changed in steam!", MessageType.Info);
            EditorGUI.indentLevel--;
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUILayout.Space();

            // description
            EditorGUILayout.LabelField("Description", EditorStyles.boldLabel);
            EditorGUI.indentLevel++;
            // Height of seven text lines for the description box.
            description = EditorGUILayout.TextArea(description, GUILayout.Height(7 * EditorGUIUtility.singleLineHeight));
            EditorGUILayout.HelpBox("Description of the mod (shown in steam)." + "\n" + "Can be changed in steam!", MessageType.Info);
            EditorGUI.indentLevel--;
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUILayout.Space();

            // visibility
            EditorGUILayout.LabelField("Visibility", EditorStyles.boldLabel);
            EditorGUI.indentLevel++;
            // The choice is stored in the field and also used by the update section below, which
            // has no visibility control of its own.
            visibility = (WbModVisibility)EditorGUILayout.EnumPopup(visibility);
            EditorGUILayout.HelpBox("Visibility in steam." + "\n" + "Can be changed in steam!", MessageType.Info);
            EditorGUI.indentLevel--;
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUILayout.Space();

            // uploadable?
            bool uploadable = true;
            // Extension must match the mod type (.wbm for missions, .wbvm for vehicles), and
            // preview, title and description must all be non-empty; for example a vehicle path
            // ending in .wbm blocks the upload.
            if ((modType == WbModExporterWindowModType.Mission && Path.GetExtension(modPath) != ".wbm")
                || (modType == WbModExporterWindowModType.Vehicle && Path.GetExtension(modPath) != ".wbvm")
                || previewPath.Length == 0
                || modTitle.Length == 0
                || description.Length == 0)
            {
                uploadable = false;
            }
            if (!uploadable)
            {
                GUI.color = Color.red;
                WbEditorGUI.TextArea("Please make sure, mod and preview files are selected and title/description is filled!");
                GUI.color = Color.white;
            }
            else
            {
                // The tint is not reset here, so the Upload button below is drawn green unless one
                // of the result labels resets the color to white.
                GUI.color = Color.green;
            }
            // Result labels reflect the last upload from either mode, because uploadResult is
            // shared.
            if (uploadResult == WbPublishFileResult.Error)
            {
                GUI.color = Color.red;
                EditorGUILayout.LabelField("Upload was not successful. Try again!", EditorStyles.whiteLabel);
                GUI.color = Color.white;
            }
            if (uploadResult == WbPublishFileResult.Success)
            {
                GUI.color = Color.green;
                EditorGUILayout.LabelField("Upload successful!", EditorStyles.whiteLabel);
                GUI.color = Color.white;
            }
            // Clearing is only offered once an upload has finished with Success or Error.
            if (uploadResult != WbPublishFileResult.Running && uploadResult != WbPublishFileResult.Undefined)
            {
                if (WbEditorGUI.ButtonUnexpanded("Clear Upload Result"))
                {
                    uploadResult = WbPublishFileResult.Undefined;
                }
            }
            if (uploadResult == WbPublishFileResult.Running)
            {
                EditorGUILayout.LabelField("Upload in Progress...");
                // Disables the Upload button while the uploader is still running, so a second
                // upload cannot start; GUI.enabled is restored after the button.
                GUI.enabled = false;
            }
            if (!uploadable)
            {
                GUI.enabled = false;
            }
            // The button only registers a click when GUI.enabled is true, so every guard above
            // applies here.
            if (GUILayout.Button("Upload"))
            {
                // check if values are valid
                ERemoteStoragePublishedFileVisibility visib = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
                // Explicit mapping because the two enums number their members differently; Private
                // is the default if none matches.
                if (visibility == WbModVisibility.Public)
                {
                    visib = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic;
                }
                else if (visibility == WbModVisibility.FriendsOnly)
                {
                    visib = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityFriendsOnly;
                }
                else if (visibility == WbModVisibility.Private)
                {
                    visib = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
                }
                // save mission changes
                if (modType == WbModExporterWindowModType.Mission)
                {
                    // Becomes true when the mission was changed here and must be written back to
                    // disk before the file is uploaded.
                    bool save = false;
                    // if empty, rename mission
                    if (WbMissionEditorMissionHierarchy.instance.setMissionHeadlineIfEmpty(modTitle))
                    {
                        save = true;
                    }
                    // update preview image
                    if (previewPath.Length > 0)
                    {
                        // original
                        string filePath1 = Path.GetDirectoryName(window.modPath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(window.modPath) + "MissionPreview.png";
                        // small
                        string filePath2 = Path.GetDirectoryName(window.modPath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(window.modPath) + "MissionPreviewThumb.png";

                        // read image, resize and save
                        byte[] byteArray = File.ReadAllBytes(previewPath);
                        // LoadImage replaces this 1x1 placeholder with the decoded image at its
                        // real size.
                        Texture2D texture = new Texture2D(1, 1);
                        texture.LoadImage(byteArray);
                        float width = texture.width;
                        float height = texture.height;
                        // Scales to a fixed width of 610 while keeping the aspect ratio; for a
                        // 1220x800 image the ratio is 0.5 and the result is 610x400, written as
                        // <mod name>MissionPreview.png beside the mod file.
                        float ratio = 610f / width;
                        // ScaleTexture returns a new texture; the decoded one is only used as the
                        // sampling source.
                        texture = ScaleTexture(texture, 610, (int)(height * ratio));
                        byte[] pngBytes = texture.EncodeToPNG();
                        File.WriteAllBytes(filePath1, pngBytes);

                        Texture2D texture2 = new Texture2D(1, 1);
                        texture2.LoadImage(byteArray);
                        float thumbWidth = texture2.width;
                        float thumbHeight = texture2.height;
                        // Same for the thumbnail at width 98: a 1220x800 image gives 98/1220 ≈
                        // 0.0803, so a height of (int)64.26 = 64, written as <mod
                        // name>MissionPreviewThumb.png.
                        float ratio2 = 98 / thumbWidth;
                        texture2 = ScaleTexture(texture2, 98, (int)(thumbHeight * ratio2));
                        byte[] pngBytes2 = texture2.EncodeToPNG();
                        File.WriteAllBytes(filePath2, pngBytes2);

                        save = true;
                    }
                    // Saving happens before publishFile so the uploaded file contains the new
                    // headline; if saveXML fails, an error is logged and nothing is uploaded.
                    if (save)
                    {
                        if (!WbMissionEditorMissionHierarchy.instance.saveXML(window.modPath))
                        {
                            UnityEngine.Debug.LogError("Error while resaving Mission!");
                            return;
                        }
                    }
                }

                // upload to steam
                publishFile(modPath, previewPath, modTitle, description, visib);
            }
            // Re-enables the GUI for everything drawn after the button, whichever guard disabled
            // it.
            GUI.enabled = true;
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUILayout.Space();

        }

        // update existing mod
        if (publishFileProgressType == WbPublishFileProgressType.Update_Existing_Mod)
        {
            EditorGUILayout.Space();
            // Starts a new listing run, which clears the current list; entries reappear as the
            // uploader's output arrives.
            if (GUILayout.Button("Get my published files"))
            {
                getPublishedFiles();
            }
            EditorGUILayout.Space();
            // Everything below the list depends on it being filled by DataReceived.
            if (userPublishedFiles.Count > 0)
            {
                EditorGUILayout.LabelField("Mod to update", EditorStyles.boldLabel);
                EditorGUILayout.HelpBox("Select mod to update. If not all published mods are shown, press \"Get my published files\" button again and wait a few seconds!", MessageType.Info);
                EditorGUI.indentLevel++;
                publishedFilesScrollPosition = EditorGUILayout.BeginScrollView(publishedFilesScrollPosition);
                for (int i = 0; i < userPublishedFiles.Count; i++)
                {
                    PublishedFileData dataEntry = userPublishedFiles[i];
                    // Only files whose extension matches the current mod type are drawn; skipped
                    // rows still advance i, so the shown numbers can have gaps.
                    if (modType == WbModExporterWindowModType.Mission && Path.GetExtension(dataEntry.fileName) != ".wbm")
                    {
                        continue;
                    }
                    if (modType == WbModExporterWindowModType.Vehicle && Path.GetExtension(dataEntry.fileName) != ".wbvm")
                    {
                        continue;
                    }
                    EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.BeginVertical(GUILayout.Width(30));
                    // Shows the position in the full userPublishedFiles list, one-based.
                    EditorGUILayout.LabelField((i + 1).ToString(), EditorStyles.boldLabel, GUILayout.Width(30));
                    EditorGUILayout.EndVertical();
                    Rect rectV1 = EditorGUILayout.BeginVertical();
                    Color splitColor = WbEditorGUIColors.darkGrey;
                    // The selected row gets a dark blue splitter, the others dark grey.
                    if (selectedUpdateFile == i)
                    {
                        splitColor = WbEditorGUIColors.darcBlue;
                    }
                    WbEditorSplitter.Splitter(rectV1, splitColor);
                    EditorGUILayout.LabelField("Title: " + dataEntry.title);
                    EditorGUILayout.BeginHorizontal();
                    EditorGUILayout.LabelField("ID: " + dataEntry.publishedFileId);
                    // The Select button is hidden on the row that is already selected; clicking it
                    // stores the list index.
                    if (selectedUpdateFile != i)
                    {
                        GUILayout.FlexibleSpace();
                        if (WbEditorGUI.ButtonUnexpanded("Select"))
                        {
                            selectedUpdateFile = i;
                        }
                        splitColor = WbEditorGUIColors.darcBlue;
                    }
                    EditorGUILayout.EndHorizontal();
                    EditorGUILayout.Space();
                    EditorGUILayout.EndVertical();
                    EditorGUILayout.EndHorizontal();
                    EditorGUILayout.Space();
                }
                EditorGUILayout.EndScrollView();
                EditorGUI.indentLevel--;
            }
            else
            {
                GUI.color = Color.red;
                EditorGUILayout.LabelField("No published file found. Please press update!", EditorStyles.whiteLabel);
                GUI.color = Color.white;
            }
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            // Disables the preview field until a selection is made that is still inside the list,
            // because clearing the list can leave an old index behind.
            if (selectedUpdateFile == -1 || selectedUpdateFile >= userPublishedFiles.Count)
            {
                // Re-enabled after the preview block, so only the preview picker is affected.
                GUI.enabled = false;
            }
            EditorGUILayout.LabelField("Select Preview Image", EditorStyles.boldLabel);
            EditorGUI.indentLevel++;
            previewPath = WbEditorGUI.FileLabel(string.Empty, 0, previewPath, string.Empty);
            EditorGUILayout.HelpBox("Select the preview image to show in steam. If no file is selected, image isn't changed.", MessageType.Info);
            EditorGUI.indentLevel--;
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            GUI.enabled = true;

            // uploadable?
            bool uploadable = true;
            // An update needs a mod path with the right extension, a loaded list and a selection;
            // a preview image is optional here.
            if (modPath.Length == 0
                || (modType == WbModExporterWindowModType.Mission && Path.GetExtension(modPath) != ".wbm")
                || (modType == WbModExporterWindowModType.Vehicle && Path.GetExtension(modPath) != ".wbvm")
                || userPublishedFiles.Count == 0
                || selectedUpdateFile == -1
                )
            {
                uploadable = false;
            }
            if (!uploadable)
            {
                GUI.color = Color.red;
                // Drawn as a text area in the word-wrapped label style so the long message wraps.
                EditorGUILayout.TextArea("Please make sure, mod to update is selected and mod file and/or preview file is chosen!", EditorStyles.wordWrappedLabel);
                GUI.color = Color.white;
            }
            else
            {
                GUI.color = Color.green;
            }
            if (uploadResult == WbPublishFileResult.Error)
            {
                GUI.color = Color.red;
                EditorGUILayout.LabelField("Upload was not successful. Try again!", EditorStyles.whiteLabel);
                GUI.color = Color.white;
            }
            if (uploadResult == WbPublishFileResult.Success)
            {
                GUI.color = Color.green;
                EditorGUILayout.LabelField("Upload successful!", EditorStyles.whiteLabel);
                GUI.color = Color.white;
            }
            if (uploadResult != WbPublishFileResult.Running && uploadResult != WbPublishFileResult.Undefined)
            {
                if (WbEditorGUI.ButtonUnexpanded("Clear Upload Result"))
                {
                    uploadResult = WbPublishFileResult.Undefined;
                }
            }
            if (uploadResult == WbPublishFileResult.Running)
            {
                EditorGUILayout.LabelField("Upload in Progress...");
                GUI.enabled = false;
            }
            if (!uploadable)
            {
                GUI.enabled = false;
            }
            // Same mission preparation as the Upload button, followed by a vehicle id check and an
            // upload that carries the selected file's published id.
            if (GUILayout.Button("Update Mod"))
            {
                // check if values are valid
                ERemoteStoragePublishedFileVisibility visib = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
                // Uses the visibility chosen in the new-mod section, whose default is Private.
                if (visibility == WbModVisibility.Public)
                {
                    visib = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic;
                }
                else if (visibility == WbModVisibility.FriendsOnly)
                {
                    visib = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityFriendsOnly;
                }
                else if (visibility == WbModVisibility.Private)
                {
                    visib = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
                }
                // save mission changes
                if (modType == WbModExporterWindowModType.Mission)
                {
                    bool save = false;
                    // if empty, rename mission
                    if (WbMissionEditorMissionHierarchy.instance.setMissionHeadlineIfEmpty(modTitle))
                    {
                        save = true;
                    }
                    // update preview image
                    if (previewPath.Length > 0)
                    {
                        // original
                        string filePath1 = Path.GetDirectoryName(window.modPath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(window.modPath) + "MissionPreview.png";
                        // small
                        string filePath2 = Path.GetDirectoryName(window.modPath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(window.modPath) + "MissionPreviewThumb.png";

                        // read image, resize and save
                        byte[] byteArray = File.ReadAllBytes(previewPath);
                        Texture2D texture = new Texture2D(1, 1);
                        texture.LoadImage(byteArray);
                        float width = texture.width;
                        float height = texture.height;
                        float ratio = 610f / width;
                        texture = ScaleTexture(texture, 610, (int)(height * ratio));
                        byte[] pngBytes = texture.EncodeToPNG();
                        File.WriteAllBytes(filePath1, pngBytes);

                        Texture2D texture2 = new Texture2D(1, 1);
                        texture2.LoadImage(byteArray);
                        float thumbWidth = texture2.width;
                        float thumbHeight = texture2.height;
                        float ratio2 = 98 / thumbWidth;
                        texture2 = ScaleTexture(texture2, 98, (int)(thumbHeight * ratio2));
                        byte[] pngBytes2 = texture2.EncodeToPNG();
                        File.WriteAllBytes(filePath2, pngBytes2);

                        save = true;
                    }
                    if (save)
                    {
                        if (!WbMissionEditorMissionHierarchy.instance.saveXML(window.modPath))
                        {
                            UnityEngine.Debug.LogError("Error while resaving Mission!");
                            return;
                        }
                    }
                }
                // check if uploaded vehicle has same id as the selected one
                if (modType == WbModExporterWindowModType.Vehicle)
                {
                    // An empty modId skips the check; otherwise the published file name without
                    // its extension must equal modId, or the user is asked to confirm overwriting
                    // it.
                    if (modId != string.Empty)
                    {
                        // For example a selected file named truck01.wbvm with modId truck02
                        // triggers the dialog; answering No returns without uploading.
                        if (Path.GetFileNameWithoutExtension(userPublishedFiles[selectedUpdateFile].fileName) != modId)
                        {
                            // display confirm dialog with warning
                            if (!EditorUtility.DisplayDialog("Different Id",
                                    "The selected mod with the name '" + userPublishedFiles[selectedUpdateFile].title + "' has another id than the mod you try to upload. Do you really want to override the selected mod?",
                                    "Yes",
                                    "No"))
                            {
                                return;
                            }
                        }
                    }
                }

                // update in steam
                publishFile(modPath, previewPath, modTitle, description, visib, userPublishedFiles[selectedUpdateFile].publishedFileId);
            }
            // Restores GUI.enabled after the Update Mod button, as in the new-mod section.
            GUI.enabled = true;
            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUILayout.Space();
        }

        // Closes the scroll view opened before the mode sections.
        EditorGUILayout.EndScrollView();
    }

    /// <summary>
    /// Checks if the steam client is running.
    /// </summary>
    public void checkSteamStatus()
    {
        // Set before the launch; the flag is cleared either by the steamStatus output line or by
        // the catch block below.
        checkingStatus = true;
        try
        {
            System.Diagnostics.Process externalProcess = new System.Diagnostics.Process();
            // Process exit events are not needed; results only come from the output lines.
            externalProcess.EnableRaisingEvents = false;
            externalProcess.StartInfo.FileName = getUploaderPath();
            externalProcess.StartInfo.Arguments = @"-batchmode -checkSteam";
            externalProcess.StartInfo.UseShellExecute = false;
            // Output must be redirected, with UseShellExecute off, for OutputDataReceived and
            // BeginOutputReadLine to work.
            externalProcess.StartInfo.RedirectStandardOutput = true;
            externalProcess.StartInfo.RedirectStandardInput = true;
            externalProcess.StartInfo.RedirectStandardError = true;
            externalProcess.StartInfo.CreateNoWindow = true;
            // bind events
            externalProcess.OutputDataReceived += new DataReceivedEventHandler(DataReceived);
            externalProcess.ErrorDataReceived += new DataReceivedEventHandler(ErrorReceived);
            // Throws if getUploaderPath returned an empty string or the file cannot be started,
            // which leads to the catch block.
            externalProcess.Start();
            // start async output
            externalProcess.BeginOutputReadLine();
        }
        catch (Exception e)
        {
            // A failed launch counts as Steam not running, so OnGUI shows the warning with the
            // retry button instead of waiting forever.
            checkingStatus = false;
            steamStatus = false;
            UnityEngine.Debug.LogError("Unable to launch app: " + e.Message);
        }
    }

    /// <summary>
    /// Gets all files from user published (also files that other users have published and are visible for user).
    /// All the files will be displayed.
    /// </summary>
    public void getPublishedFiles()
    {
        try
        {
            // Cleared before the launch, so the list shows only files reported by this run;
            // repeated lines in the output are skipped in DataReceived by comparing ids or with
            // List.Contains.
            userPublishedFiles.Clear();
            System.Diagnostics.Process externalProcess = new System.Diagnostics.Process();
            externalProcess.EnableRaisingEvents = false;
            externalProcess.StartInfo.FileName = getUploaderPath();
            externalProcess.StartInfo.Arguments = @"-batchmode -publishedFiles";
            externalProcess.StartInfo.UseShellExecute = false;
            externalProcess.StartInfo.RedirectStandardOutput = true;
            externalProcess.StartInfo.RedirectStandardInput = true;
            externalProcess.StartInfo.RedirectStandardError = true;
            externalProcess.StartInfo.CreateNoWindow = true;
            // bind events
            externalProcess.OutputDataReceived += new DataReceivedEventHandler(DataReceived);
            externalProcess.ErrorDataReceived += new DataReceivedEventHandler(ErrorReceived);
            externalProcess.Start();
            // start async output
            externalProcess.BeginOutputReadLine();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Kills upload process if possible.
    /// </summary>
    public void cancelUpload()
    {
        // Only on the Windows editor; on other platforms nothing is stopped.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            System.Diagnostics.Process externalProcess = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.FileName = "cmd.exe";
            // /F forces termination and /IM matches by image name, so every process named
            // SteamUpload.exe is ended, not only one started by this window.
            startInfo.Arguments = @"/C TASKKILL /F /IM ""SteamUpload.exe""";
            externalProcess.StartInfo = startInfo;
            externalProcess.Start();
        }
    }
    /// <summary>
    /// Updates the specified mod in steamworks.
    /// </summary>
    /// <param name="filePath">Path of the mod file (to upload).</param>
    /// <param name="updateId">Tells the steamworks api what mod to update (must be zero on initial upload).</param>
    public void publishFile(string filePath, string previewFilePath, string title, string description, ERemoteStoragePublishedFileVisibility visibility, ulong updateId = 0)
    {
        try
        {
            // Set before the launch so OnGUI disables both upload buttons until a PublishFinished
            // or PublishError line arrives; exceptions from starting the process are swallowed
            // without a message.
            uploadResult = WbPublishFileResult.Running;
            System.Diagnostics.Process externalProcess = new System.Diagnostics.Process();
            externalProcess.EnableRaisingEvents = false;
            externalProcess.StartInfo.FileName = getUploaderPath();
            // An updateId of 0 means a new item; any other value adds the -updateId switch so the
            // uploader replaces that published file.
            if (updateId == 0)
            {
                // Each value sits between # markers and is quoted; newlines in the description
                // become the two characters "/n" so it stays on a single command line, and the
                // visibility is passed as its enum member name.
                externalProcess.StartInfo.Arguments = @"-batchmode -upload -filePath#""" + filePath + @"""# -previewFilePath#""" + previewFilePath + @"""# -title#""" + title + @"""# -description#""" + description.Replace("\n", "/n") + @"""# -visibility#" + visibility.ToString() + "#";
            }
            else
            {
                // Same arguments with the published file id appended, for example -updateId#123#.
                externalProcess.StartInfo.Arguments = @"-batchmode -upload -filePath#""" + filePath + @"""# -previewFilePath#""" + previewFilePath + @"""# -title#""" + title + @"""# -description#""" + description.Replace("\n", "/n") + @"""# -visibility#" + visibility.ToString() + "# -updateId#" + updateId + "#";
            }
            externalProcess.StartInfo.UseShellExecute = false;
            externalProcess.StartInfo.RedirectStandardOutput = true;
            externalProcess.StartInfo.RedirectStandardInput = true;
            externalProcess.StartInfo.RedirectStandardError = true;
            externalProcess.StartInfo.CreateNoWindow = true;
            // bind events
            externalProcess.OutputDataReceived += new DataReceivedEventHandler(DataReceived);
            externalProcess.ErrorDataReceived += new DataReceivedEventHandler(ErrorReceived);
            // Output lines then arrive asynchronously in DataReceived while the editor keeps
            // running.
            externalProcess.Start();
            // start async output
            externalProcess.BeginOutputReadLine();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Called when data was recived from the external app.
    /// </summary>
    /// <param name="sender">Object that calls the funktion.</param>
    /// <param name="eventArgs">Recived data event.</param>
    private void DataReceived(object sender, System.Diagnostics.DataReceivedEventArgs eventArgs)
    {
        // On macOS the event only serves as a trigger: every event rereads the whole output.txt
        // and handles all of its lines again, so earlier lines are processed many times.
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            // dont use event data for output - readline of output file looses informations sometimes!
            if (File.Exists(outputPath))
            {
                // Line formats handled: "steamStatus:<bool>",
                // "PublishedFile#id#fileName#title#description#visibility#appId",
                // "PublishFinished" and "PublishError".
                string[] data = File.ReadAllLines(outputPath);
                foreach (var item in data)
                {
                    // For "steamStatus:True" the split gives ["steamStatus", "True"] and
                    // bool.Parse reads the second part; the waiting flag clears even when no value
                    // follows the colon.
                    if (item.StartsWith("steamStatus"))
                    {
                        // return steam status
                        string[] split = item.Split(':');
                        if (split.Length > 1)
                        {
                            // bool.Parse accepts True or False in any letter case and throws on
                            // any other text.
                            steamStatus = bool.Parse(split[1]);
                        }
                        checkingStatus = false;
                    }
                    else if (item.StartsWith("PublishedFile"))
                    {
                        // A valid entry splits into exactly 7 parts, with index 0 being the
                        // PublishedFile tag; lines with a different count are ignored, as are
                        // entries whose last field does not equal the fixed app id string the code
                        // compares against.
                        string[] split = item.Split('#');
                        if (split.Length == 7)
                        {
                            // check if created with this app
                            if (split[6].Trim() == "YOUR_STEAM_APP_ID")
                            {
                                // add file
                                PublishedFileData file = new PublishedFileData();
                                // ulong.Parse throws if the id field is not a number.
                                file.publishedFileId = ulong.Parse(split[1]);
                                file.fileName = split[2];
                                file.title = split[3];
                                file.description = split[4];
                                file.visibility = split[5];

                                // check if available
                                bool availableFile = false;
                                // Because the file is reread on every event, the same entries come
                                // back many times; comparing ids keeps only one entry per
                                // published file.
                                foreach (var listedFile in userPublishedFiles)
                                {
                                    if (listedFile.publishedFileId == file.publishedFileId)
                                    {
                                        availableFile = true;
                                    }
                                }
                                // New entries are appended, so the list order follows the
                                // uploader's output and earlier indexes stay valid until the next
                                // getPublishedFiles.
                                if (!availableFile)
                                {
                                    userPublishedFiles.Add(file);
                                }
                            }
                        }
                    }
                    else if (item.StartsWith("PublishFinished"))
                    {
                        // Either result ends the Running state, and OnGUI re-enables the upload
                        // buttons.
                        uploadResult = WbPublishFileResult.Success;
                    }
                    else if (item.StartsWith("PublishError"))
                    {
                        uploadResult = WbPublishFileResult.Error;
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Output: " + eventArgs.Data);
                    }
                }
            }
            else
            {
                UnityEngine.Debug.Log("Output not found!");
            }
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // A null Data marks the end of the output stream; it carries no line to parse.
            if (eventArgs.Data == null)
            {
                return;
            }
            // The same line formats as in the macOS branch, read here from the single event line.
            if (eventArgs.Data.StartsWith("steamStatus"))
            {
                // return steam status
                string[] split = eventArgs.Data.Split(':');
                if (split.Length > 1)
                {
                    steamStatus = bool.Parse(split[1]);
                }
                checkingStatus = false;
            }
            else if (eventArgs.Data.StartsWith("PublishedFile"))
            {
                // Split by # into exactly 7 parts, as in the macOS branch.
                string[] split = eventArgs.Data.Split('#');
                if (split.Length == 7)
                {
                    // check if created with this app
                    if (split[6].Trim() == "YOUR_STEAM_APP_ID")
                    {
                        // add file
                        PublishedFileData file = new PublishedFileData();
                        file.publishedFileId = ulong.Parse(split[1]);
                        file.fileName = split[2];
                        file.title = split[3];
                        file.description = split[4];
                        file.visibility = split[5];

                        // check if has not been added already
                        if (!userPublishedFiles.Contains(file))
                        {
                            // Appended only when List.Contains finds no equal entry.
                            userPublishedFiles.Add(file);
                        }
                    }
                }
            }
            else if (eventArgs.Data.StartsWith("PublishFinished"))
            {
                uploadResult = WbPublishFileResult.Success;
            }
            else if (eventArgs.Data.StartsWith("PublishError"))
            {
                uploadResult = WbPublishFileResult.Error;
            }
            else
            {
                UnityEngine.Debug.Log("Output: " + eventArgs.Data);
            }
        }
    }

    /// <summary>
    /// Called when error data was recived from the external app.
    /// </summary>
    /// <param name="sender">Object that calls the funktion.</param>
    /// <param name="eventArgs">Recived error data event.</param>
    private void ErrorReceived(object sender, System.Diagnostics.DataReceivedEventArgs eventArgs)
    {
        // Logs each error line from the uploader as a Unity error.
        UnityEngine.Debug.LogError(eventArgs.Data);
    }

    /// <summary>
    /// Gets uploader path for current editor platform.
    /// </summary>
    public string getUploaderPath()
    {
        // Chooses the uploader for the editor platform; any other platform gets an empty path, on
        // which Process.Start throws inside the callers' try blocks.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            return steamUploadAppPath;
        }
        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            return steamUploadAppPathMac;
        }
        return string.Empty;
    }
    // scale texture
	private Texture2D ScaleTexture (Texture2D source, int targetWidth, int targetHeight) {
		// The new texture has mipmaps (last argument true) and the source's format; only mip level
		// 0 is filled below.
		Texture2D result = new Texture2D (targetWidth, targetHeight, source.format, true);
		// The level 0 pixel array has targetWidth*targetHeight entries laid out row by row, so px
		// maps to column px % targetWidth and row px / targetWidth.
		Color[] rpixels = result.GetPixels (0);
		// The expression reduces to 1/targetWidth (and 1/targetHeight below), so each pixel is
		// sampled at its column and row divided by the target size in the source's 0..1 texture
		// coordinates.
		float incX = (float)(1.0 / (float)source.width)*((float)source.width/ targetWidth);
		float incY = (float)(1.0 / (float)source.height)*((float)source.height / targetHeight);
		// For a 610x400 target, px = 611 is column 1, row 1, sampled at (1/610, 1/400) with
		// bilinear filtering.
		for (int px = 0; px < rpixels.Length; px++) {
			rpixels[px] = source.GetPixelBilinear (incX * ((float)px % targetWidth),
				incY * Mathf.Floor ((float)px / targetWidth));
		}
		// Apply uploads the pixels to the GPU; EncodeToPNG in OnGUI then reads level 0 from the
		// returned texture.
		result.SetPixels (rpixels, 0);
		result.Apply ();
		return result;
	}
}
