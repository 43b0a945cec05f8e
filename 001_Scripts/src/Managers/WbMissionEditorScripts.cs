/*
 * Holds game-wide settings and folder paths, loads and looks up localised text, and runs a
 * string-keyed event bus. WbSystemSettings builds folder paths under the streaming assets folder
 * and formats a hardware report. WbTextManager reads a WbTextData file on the first lookup;
 * WbTextData.initTextEntrys then fills the shared textEntrys table, keyed first by text id and
 * then by language code. WbEventManager keeps static per-event handler lists that fireEvent runs
 * as persistent, one-shot or delayed calls. Delayed calls run as coroutines on the instance set in
 * Awake, so a WbEventManager must be awake before any event with timed subscribers fires.
 */
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System;
using System.Reflection;
using System.IO;
using System.Text;
using ProtoBuf;
using UnityEngine;
using UnityEditor;

public class WbSystemSettings
{
	public const string GAME_FOLDERNAME = "ConstructionSimulator2015";
	public const string SAVEGAME_FOLDERNAME = "Profiles";
	public const string LOCALISATION_FOLDERNAME = "Localisation";
	public const string SCREENSHOT_FOLDERNAME = "Screenshots";
	public const string MISSIONS_FOLDERNAME = "Missions";
	public const string MOD_MISSIONS_FOLDERNAME = "ModMissions";
	public const string MOD_VEHICLE_FOLDERNAME = "ModVehicles";
	public const string EVENTS_FOLDERNAME = "Events";
	public const string HEROMISSIONS_FOLDERNAME = "HeroMissions";
	public const string TUTORIALS_FOLDERNAME = "Tutorials";
	public const string BUILDERMISSIONS_FOLDERNAME = "BuilderMissions";
	public const string VEHICLES_FOLDER = "WbVehicles/";
	public const string VEHICLES_DATA_FOLDER = "Vehicles/Data";
	/// <summary>
	/// Root of every path getter below, with a trailing separator already added, so getters only
	/// append a folder name and another separator, e.g. streamingAssetsPath + "/Missions/".
	/// </summary>
	private static string dataPath { get { return Application.streamingAssetsPath + Path.DirectorySeparatorChar; } }	// the game's data folder
	private static string savegamePath = string.Empty;
	public static WbPlatform platform = WbPlatform.Unknown;	
	public static SystemLanguage systemLanguage = SystemLanguage.German;

	public static string getLocalisationPath()
	{
		return dataPath + LOCALISATION_FOLDERNAME + Path.DirectorySeparatorChar;
	}
	public static string getMissionsPath()
	{
		return dataPath + MISSIONS_FOLDERNAME + Path.DirectorySeparatorChar;
	}
	
	public static string getModMissionsPath()
	{
		return dataPath + MOD_MISSIONS_FOLDERNAME + Path.DirectorySeparatorChar;
	}
	
	public static string getModVehiclePath()
	{
		return dataPath + MOD_VEHICLE_FOLDERNAME + Path.DirectorySeparatorChar;
	}
	
	public static string getEventsPath()
	{
		return dataPath + EVENTS_FOLDERNAME + Path.DirectorySeparatorChar;
	}	
	
	public static string getHeroMissionsPath()
	{
		return dataPath + HEROMISSIONS_FOLDERNAME + Path.DirectorySeparatorChar;
	}
	
	public static string getTutorialsPath()
	{
		return dataPath + TUTORIALS_FOLDERNAME + Path.DirectorySeparatorChar;
	}
	
	public static string getBuilderMissionsPath()
	{
		return dataPath + BUILDERMISSIONS_FOLDERNAME + Path.DirectorySeparatorChar;
	}

	public static string getVehicleDataPath()
	{
		// VEHICLES_DATA_FOLDER already contains a forward slash, so on Windows this path mixes '/'
		// and '\' separators.
		return dataPath + VEHICLES_DATA_FOLDER + Path.DirectorySeparatorChar;
	}

	/// <summary>
	/// Builds a multi-line report from Unity's SystemInfo and adds a tab-indented warning line
	/// after any value that fails a threshold; the first line carries a Unity rich-text color tag.
	/// </summary>
	public static string GetSystemSpecs()
	{
		StringBuilder logText = new StringBuilder();

		logText.AppendLine( "<color=yellow>System Specs</color>");
		logText.AppendLine();
		logText.AppendLine( "Model : " + SystemInfo.deviceModel );
		logText.AppendLine( "Name : " + SystemInfo.deviceName );
		logText.AppendLine( "Type : " + SystemInfo.deviceType.ToString());
		logText.AppendLine( "OS : " + SystemInfo.operatingSystem );
		string OS = SystemInfo.operatingSystem;
		// A Windows OS string without "64bit" gets a warning; non-Windows systems are never
		// flagged here.
		if( OS.Contains( "Windows" ) && !OS.Contains( "64bit" ) )
			logText.AppendLine( "\tNo 64bit System!" );
		
		logText.AppendLine( "CPU Count : " + SystemInfo.processorCount.ToString());
		logText.AppendLine( "CPU Type : " + SystemInfo.processorType );

		logText.AppendLine( "Memory : " + SystemInfo.systemMemorySize.ToString());
		// systemMemorySize is in megabytes, so 4096 or less (4 GB and under) is flagged.
		if( SystemInfo.systemMemorySize <= 4096 )
			logText.AppendLine( "\tMemory is below requirements!" );

		logText.AppendLine();
		logText.AppendLine( "Graphics HW");
		logText.AppendLine();

		logText.AppendLine( "Gr. Device ID : " + SystemInfo.graphicsDeviceID.ToString() );
		logText.AppendLine( "Gr. Device Name : " + SystemInfo.graphicsDeviceName );
		logText.AppendLine( "Gr. Device Vendor : " + SystemInfo.graphicsDeviceVendor );
		logText.AppendLine( "Gr. Device V. ID : " + SystemInfo.graphicsDeviceVendorID.ToString() );
		logText.AppendLine( "Gr. Device Version : " + SystemInfo.graphicsDeviceVersion );
		logText.AppendLine( "Gr. Memory : " + SystemInfo.graphicsMemorySize.ToString() );
		// graphicsMemorySize is also in megabytes; 1024 or less is flagged.
		if( SystemInfo.graphicsMemorySize <= 1024 )
			logText.AppendLine( "\tGr. Memory is below requirements!" );


		logText.AppendLine();
		logText.AppendLine( "Graphics Specs");
		logText.AppendLine();

		logText.AppendLine( "PixelFillrate : " + SystemInfo.graphicsPixelFillrate.ToString() );
		logText.AppendLine( "ShaderLevel : " + SystemInfo.graphicsShaderLevel.ToString() );
		logText.AppendLine( "MaxTextureSize : " + SystemInfo.maxTextureSize.ToString() );
		logText.AppendLine( "NPotSupport : " + SystemInfo.npotSupport.ToString() );
		logText.AppendLine( "RenderTargetCount : " + SystemInfo.supportedRenderTargetCount.ToString() );
		logText.AppendLine( "3D Textures : " + SystemInfo.supports3DTextures.ToString() );
		logText.AppendLine( "ComputeShader : " + SystemInfo.supportsComputeShaders.ToString() );
		logText.AppendLine( "ImageEffects : " + SystemInfo.supportsImageEffects.ToString() );
		logText.AppendLine( "Instancing : " + SystemInfo.supportsInstancing.ToString() );
		logText.AppendLine( "RenderTextures : " + SystemInfo.supportsRenderTextures.ToString() );
		logText.AppendLine( "RenderToCubemap : " + SystemInfo.supportsRenderToCubemap.ToString() );
		logText.AppendLine( "Shadows : " + SystemInfo.supportsShadows.ToString() );
		logText.AppendLine( "SparseTextures : " + SystemInfo.supportsSparseTextures.ToString() );
		logText.AppendLine( "Stencils : " + SystemInfo.supportsStencil.ToString() );

		return logText.ToString();
	}
}

public class WbTextManager
{
	private const string LANGUAGE_FILENAME = "loca.data";

	/// <summary>
	/// Language code used as the inner key in getText; the default "empty" selects each entry's
	/// untrimmed empty field.
	/// </summary>
	public static string currentLanguage = "empty";
	/// <summary>
	/// Text id to (language code to text); null until init runs, and filled by
	/// WbTextData.initTextEntrys rather than here.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string>> textEntrys;

	/// <summary>
	/// Creates a new table and loads the localisation file into it, replacing whatever an earlier
	/// load held.
	/// </summary>
	public static void init()
	{
		textEntrys = new Dictionary<string, Dictionary<string, string>>();
		string path = string.Empty;
		// Both branches build streamingAssetsPath/Localisation/loca.data; the else branch spells
		// it out instead of calling getLocalisationPath.
		if (Application.isPlaying)
			path = WbSystemSettings.getLocalisationPath() + LANGUAGE_FILENAME;
		else
			path = Application.streamingAssetsPath + Path.DirectorySeparatorChar + WbSystemSettings.LOCALISATION_FOLDERNAME + Path.DirectorySeparatorChar + LANGUAGE_FILENAME;

		if (path != string.Empty)
		{
			WbTextData textData = WbSerializeManager.Deserialize<WbTextData>(path, true, true);
			// Must follow the textEntrys assignment above, because initTextEntrys writes straight
			// into WbTextManager.textEntrys.
			textData.initTextEntrys();

		}
		else
		{
			Debug.LogError("Can't find Language File Path");
		}
	}

	public static string getText(string textId, bool returnId = false, bool use_all_characters = true) // use_all_characters: named by callers written for another version of this method; texts here are always returned whole
	{
		if (textId == string.Empty || textId == null)
		{
			return string.Empty;
		}

		// Lazy load: the first lookup triggers init, so callers need no explicit setup.
		if (textEntrys == null)
		{
			init();
		}

		if (textEntrys.ContainsKey(textId))
		{
			string returnValue = textEntrys[textId][currentLanguage];

			// Turns the two-character sequence backslash-n stored in the data into a real newline.
			returnValue = returnValue.Replace("\\n", "\n");

			// A known id with an empty text for the current language gives e.g. "Missing de:
			// SOME_ID", so gaps show up on screen.
			if (returnValue.Equals(String.Empty))
			{
				return "Missing " + currentLanguage + ": " + textId;
			}
			else
			{
				return returnValue;
			}
		}
		else
		{
			// Unknown id: with returnId the id itself is shown, otherwise e.g. "Error de:
			// SOME_ID".
			if (returnId)
			{
				return textId;
			}
			else
			{
				return "Error " + currentLanguage + ": " + textId;
			}
		}
	}

	/// <summary>
	/// Unlike getText this does not call init, so textEntrys must already be loaded.
	/// </summary>
	public static bool containsText(string textId)
	{
		return textEntrys.ContainsKey(textId);
	}
}

[XmlRoot("text")]
[Serializable]
[ProtoContract]
public class WbTextData
{

	/// <summary>
	/// These XmlIgnore fields carry no ProtoMember either, so neither serializer stores them; they
	/// are indexes rebuilt from entrys by updateSectionIds.
	/// </summary>
	[XmlIgnore]
	public Dictionary<string, List<string>> sectionToIDs = new Dictionary<string, List<string>>();
	[XmlIgnore]
	public Dictionary<string, string> idsToSection = new Dictionary<string, string>();
	[XmlIgnore]
	public Dictionary<string, WbTextDataEntrys> idsToEntry = new Dictionary<string, WbTextDataEntrys>();

	[XmlIgnore]
	public List<string> ids = new List<string>();
	[XmlIgnore]
	public List<string> sections = new List<string>();

	//Serializebaler Teil, muss Public und keine Getter/Setter haben
	[XmlElement("entry")]
	[ProtoMember(1)]
	public List<WbTextDataEntrys> entrys;

	/// <summary>
	/// Clears all five indexes and rebuilds them from entrys in list order.
	/// </summary>
	public void updateSectionIds()
	{
		sectionToIDs.Clear();
		idsToSection.Clear();
		sections.Clear();
		ids.Clear();
		idsToEntry.Clear();

		foreach (WbTextDataEntrys entry in entrys)
		{
			try
			{
				if (!sectionToIDs.ContainsKey(entry.section))
				{
					sectionToIDs.Add(entry.section, new List<string>());
				}

				sectionToIDs[entry.section].Add(entry.key);

				// On a duplicate key this Add throws after the key was already appended to its
				// section list, so that list keeps the duplicate while sections, ids and
				// idsToEntry skip it.
				idsToSection.Add(entry.key, entry.section);


				sections.AddIfNotContained(entry.section);
				ids.Add(entry.key);

				idsToEntry.Add(entry.key, entry);
			}
			catch (ArgumentException)
			{
				UnityEngine.Debug.LogError("Duplicate Entry: " + entry.key);
			}
		}
	}

	/// <summary>
	/// Builds one language-code dictionary per entry and adds it to WbTextManager.textEntrys;
	/// entries with an empty key are skipped.
	/// </summary>
	public void initTextEntrys()
	{
		foreach (WbTextDataEntrys currentEntry in entrys)
		{
            if (currentEntry.key != string.Empty)
            {
                Dictionary<string, string> languageText = new Dictionary<string, string>();
	            // The "en" slot is filled from the us field, so "en" and "us" hold the same text.
	            languageText.Add("en", currentEntry.us.Trim()); 
	            languageText.Add("empty", currentEntry.empty);
                languageText.Add("de", currentEntry.de.Trim());
                languageText.Add("it", currentEntry.it.Trim());
                languageText.Add("us", currentEntry.us.Trim());
                languageText.Add("fr", currentEntry.fr.Trim());
                languageText.Add("es", currentEntry.es.Trim());
                languageText.Add("pt", currentEntry.pt.Trim());
                languageText.Add("cn", currentEntry.cn.Trim());
                languageText.Add("ru", currentEntry.ru.Trim());
                languageText.Add("kr", currentEntry.kr.Trim());
                languageText.Add("hu", currentEntry.hu.Trim());
                languageText.Add("pl", currentEntry.pl.Trim());
                languageText.Add("cz", currentEntry.cz.Trim());
                languageText.Add("jp", currentEntry.jp.Trim());
                languageText.Add("ptbr", currentEntry.ptbr.Trim());
                languageText.Add("tr", currentEntry.tr.Trim());

                // On a duplicate key the first entry loaded wins and later ones are only logged.
                if (!WbTextManager.textEntrys.ContainsKey(currentEntry.key))
                {
                    WbTextManager.textEntrys.Add(currentEntry.key, languageText);
                }
                else
                {
                    Debug.LogError("Duplicate language entry: '" + currentEntry.key + "' already exists!");
                }
            }
		}
	}
}

/// <summary>
/// One text id with a field per language; the ProtoMember numbers define the binary layout of
/// stored files, so changing or reusing them breaks files already written.
/// </summary>
[Serializable]
[XmlType("object")]
[ProtoContract]
public class WbTextDataEntrys
{
	[ProtoMember(1)]
	[XmlAttribute("section")]
	public string section = string.Empty;

	[XmlAttribute("key")]
	[ProtoMember(2)]
	public string key = string.Empty;

	[XmlElement("empty")]
	[ProtoMember(3)]
	public string empty = string.Empty;

	[XmlElement("en")]
	[ProtoMember(4)]
	public string en = string.Empty;

	[XmlElement("us")]
	[ProtoMember(5)]
	public string us = string.Empty;

	[XmlElement("de")]
	[ProtoMember(6)]
	public string de = string.Empty;

	[XmlElement("fr")]
	[ProtoMember(7)]
	public string fr = string.Empty;

	[XmlElement("es")]
	[ProtoMember(8)]
	public string es = string.Empty;

	[XmlElement("pt")]
	[ProtoMember(9)]
	public string pt = string.Empty;

	[XmlElement("cn")]
	[ProtoMember(10)]
	public string cn = string.Empty;

	[XmlElement("ru")]
	[ProtoMember(11)]
	public string ru = string.Empty;

	[XmlElement("kr")]
	[ProtoMember(12)]
	public string kr = string.Empty;

	[XmlElement("it")]
	[ProtoMember(13)]
	public string it = string.Empty;

	[XmlElement("hu")]
	[ProtoMember(14)]
	public string hu = string.Empty;

	[XmlElement("pl")]
	[ProtoMember(15)]
	public string pl = string.Empty;

	[XmlElement("cz")]
	[ProtoMember(16)]
	public string cz = string.Empty;

	[XmlElement("jp")]
	[ProtoMember(17)]
	public string jp = string.Empty;

	[XmlElement("ptbr")]
	[ProtoMember(18)]
	public string ptbr = string.Empty;

	[XmlElement("tr")]
	[ProtoMember(19)]
	public string tr = string.Empty;
}

/// <summary>
/// Static event bus keyed by event name; all subscriber tables are static and shared, and the
/// instance exists only to run timed-event coroutines.
/// </summary>
public class WbEventManager : MonoBehaviour
{	
	public delegate void WbOnEventTrigger(WbEventParameter parameter);
	
	public static WbEventManager instance;

	/// <summary>
	/// Handlers called on every fire until unsubscribed.
	/// </summary>
	public static Dictionary<string, List<WbOnEventTrigger>> eventTrigger = new Dictionary<string, List<WbOnEventTrigger>> ();
	
	/// <summary>
	/// Handlers called once on the next fire and then dropped.
	/// </summary>
	public static Dictionary<string, List<WbOnEventTrigger>> oneShotEventTrigger = new Dictionary<string, List<WbOnEventTrigger>> ();
	
	/// <summary>
	/// Delayed handlers; each is removed after its first delayed call.
	/// </summary>
	public static Dictionary<string, List<WbTimedEvent>> timedEventTrigger = new Dictionary<string, List<WbTimedEvent>> ();

	public void Awake ()
	{
		instance = this;
	}
	
	/// <summary>
	/// Replaces the tables rather than clearing them, so coroutines already waiting find their
	/// timed event missing and exit without calling it.
	/// </summary>
	public static void clearData ()
	{
		eventTrigger = new Dictionary<string, List<WbOnEventTrigger>> ();
		oneShotEventTrigger = new Dictionary<string, List<WbOnEventTrigger>> ();
		timedEventTrigger = new Dictionary<string, List<WbTimedEvent>> ();
	}
	
	public static void subscribeEvent (string eventName, WbOnEventTrigger trigger)
	{
		if (!eventTrigger.ContainsKey (eventName)) {
			eventTrigger.Add (eventName, new List<WbOnEventTrigger> ());
		}
		
		// A handler already in the list is not added twice, so one fire calls it once.
		if (!eventTrigger [eventName].Contains (trigger)) {
			eventTrigger [eventName].Add (trigger);
		}
	}
	
	public static void unsubscribeEvent (string eventName, WbOnEventTrigger trigger)
	{
		if (eventTrigger.ContainsKey (eventName) && eventTrigger [eventName].Contains (trigger)) {
			eventTrigger [eventName].Remove (trigger);
		}
	}
	
	public static void subscribeOneShotEvent (string eventName, WbOnEventTrigger trigger)
	{
		if (!oneShotEventTrigger.ContainsKey (eventName)) {
			oneShotEventTrigger.Add (eventName, new List<WbOnEventTrigger> ());
		}
		
		if (!oneShotEventTrigger [eventName].Contains (trigger)) {
			oneShotEventTrigger [eventName].Add (trigger);
		}
	}
	
	/// <summary>
	/// WbTimedEvent defines no equality, so the Contains check compares a new object and each call
	/// adds another entry, even for the same handler.
	/// </summary>
	public static void subscribeTimedEvent (string eventName, WbOnEventTrigger trigger, float time)
	{
		WbTimedEvent te = new WbTimedEvent ();
		te.trigger = trigger;
		te.time = time;
		te.eventName = eventName;
		
		if (!timedEventTrigger.ContainsKey (eventName)) {
			timedEventTrigger.Add (eventName, new List<WbTimedEvent> ());
		}
		
		if (!timedEventTrigger [eventName].Contains (te)) {
			timedEventTrigger [eventName].Add (te);
		}
	}
	
	/// <summary>
	/// Runs persistent handlers, then one-shots, then starts a coroutine per timed entry; every
	/// handler receives the same parameter object, and a fresh empty one when none is passed.
	/// </summary>
	public static void fireEvent (string eventName, WbEventParameter parameter = null)
	{
		if (parameter == null)
			parameter = new WbEventParameter ();

		if (eventTrigger.ContainsKey (eventName)) {
			// Iterates a copy so handlers can subscribe or unsubscribe during dispatch without
			// invalidating the loop; null entries are removed from the live list.
			List<WbOnEventTrigger> triggers = new List<WbOnEventTrigger>(eventTrigger [eventName]);

			foreach (WbOnEventTrigger trigger in triggers) {
				if(trigger != null)
					trigger (parameter);
				else
					eventTrigger [eventName].Remove(trigger);
			}
		}

		if (oneShotEventTrigger.ContainsKey (eventName)) {
			List<WbOnEventTrigger> oneShots = new List<WbOnEventTrigger>(oneShotEventTrigger [eventName]);
			// Clearing before invoking means a one-shot handler that subscribes again lands in the
			// emptied list and waits for the next fire.
			oneShotEventTrigger [eventName].Clear ();

			foreach (WbOnEventTrigger trigger in oneShots) {
				if (trigger != null)
					trigger (parameter);
			}
		}
		
		if (timedEventTrigger.ContainsKey (eventName)) {
			foreach (WbTimedEvent te in timedEventTrigger[eventName]) {
				// Each fire starts a new coroutine per pending entry, e.g. subscribe with time 2
				// and fire at t=0 and t=1: at t=2 the handler runs and its entry is removed, and
				// at t=3 the second coroutine finds it gone and stops.
				instance.StartCoroutine(instance.timedEvent(te, parameter));
			}
		}		
	}
	
	public IEnumerator timedEvent (WbTimedEvent te, WbEventParameter parameter)
	{
		yield return new WaitForSeconds (te.time);
		// Skips the call if the entry was removed by an earlier coroutine or by clearData while
		// waiting.
		if (!timedEventTrigger.ContainsKey (te.eventName) || !timedEventTrigger [te.eventName].Contains (te))
			yield break;
		te.trigger (parameter);
		timedEventTrigger [te.eventName].Remove (te);
		
		// Drops the event name once its last timed entry has fired, so the next fire starts no
		// coroutines for it.
		if (timedEventTrigger [te.eventName].Count == 0) {
			timedEventTrigger.Remove (te.eventName);
		}
	}
}

/// <summary>
/// Named argument bag passed to every handler of one fire.
/// </summary>
public class WbEventParameter
{
	private Dictionary<string, object> parameter = new Dictionary<string, object> ();
	
	public void addParameter (string key, object value)
	{
		// Dictionary.Add throws on a key that is already present.
		parameter.Add (key, value);
	}
	
	public T getValue<T> (string key)
	{
		// Throws if the key is absent; the cast also throws unless the stored value is of type T,
		// and boxed value types must match exactly.
		return (T)parameter [key];
	}
	
	public void clearParameterData ()
	{
		parameter.Clear ();
	}
	
	public bool hasParameter (string parameterName)
	{
		return parameter.ContainsKey (parameterName);
	}
}

public class WbTimedEvent
{
	public string eventName;
	public float time;
	public WbEventManager.WbOnEventTrigger trigger;
}

/// <summary>
/// Event-name constants used as keys for WbEventManager; it declares no members other than these
/// constants.
/// </summary>
public class WbEvents : MonoBehaviour
{
	public const string CARGO_OBJECT_CONNECTED = "cargoObjectConnected";
	public const string CARGO_OBJECT_DISCONNECTED = "cargoObjectDisconnected";
	public const string MULTIPLAYER_VEHICLE_SPAWNED = "multiplayerVehicleSpawned";
	public const string MISSION_OBJECT_CONNECTION_ADDED = "missionObjectConnectionAdded";
	public const string READY_TO_START = "readyToStart";
	public const string REMOTE_CARGO_OBJECT_INSTANTIATED = "remoteCargoObjectInstantiated";
	public const string CONNECT_TRAILER = "connectTrailer";
	public const string DISCONNECT_TRAILER = "disconnectTrailer";
	public const string GAME_STARTED = "gameStarted";
	public const string MISSIONS_GENERATED = "missionsGenerated";
	public const string SANDBOX_UNLOAD = "sandboxUnload";
	public const string VEHICLE_SPAWNED = "vehicleSpawned";
	public const string TRAILER_SPAWNED = "trailerSpawned";
	public const string CARGOMANAGER_INIT = "cargoManangerInit";
	public const string REGISTER_UNLOAD_BULK_IN_SANDBOX = "registerUnloadBulkInSandbox";
	public const string UNREGISTER_UNLOAD_BULK_IN_SANDBOX = "unregisterUnloadBulkInSandbox";
	public const string CHANGE_UNLOAD_VEHICLE_AMOUNT = "changeUnloadVehicleAmount";
	public const string UPDATE_MAPPING = "updateInputMapping";
	public const string MISSING_MODS_ADDED = "missingModsAdded";
	public const string ENABLE_TARGET_INDICATION = "enableTargetIndication";
	public const string DISABLE_TARGET_INDICATION = "disableTargetIndication";

	public const string DRILLING_PIPE_CONNECTED = "drillingPipeConnected";
	public const string DRILLING_PIPE_DISCONNECTED = "drillingPipeDisconnected";

	public const string ENABLE_VISUAL_HELPERS = "enableVisualHelpers";
	public const string DISABLE_VISUAL_HELPERS = "disableVisualHelpers";
}

/// <summary>
/// Adds no members of its own; everything comes from WbRestorableObject.
/// </summary>
public class WbCharacter : WbRestorableObject
{
}
