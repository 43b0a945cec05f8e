// Jobs E5-E9 and E17: the nodes of the Mission Editor's hierarchy, driven through the editor host in-process on a
// mission made the way the editor hooks to one (a "Mission" with WbMission, "Mission Editor/Open", "Add Stage").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Xunit;

public class EditorNodeTests : TempProject
{
	WbMission mission;

	/// <summary>
	/// The mission is built by hand, not through New Mission, so it has no ground. A ground is
	/// given after Add Stage so the digging condition and action have one to link to.
	/// </summary>
	public EditorNodeTests()
	{
		mission = new GameObject("Mission").AddComponent<WbMission>();
		run("menu Mission Editor/Open\nframe\nclick Add Stage\nframe");
		mission.earthLogicParent = new GameObject("Ground").AddComponent<WbEarthLogicParent>();
	}

	/// <summary>
	/// Fails the test on any exception, and on any script step that names a control the window does
	/// not have.
	/// </summary>
	static string run(string script)
	{
		string shown = EditorHost.Run(script);
		Assert.DoesNotContain("[Exception]", shown);
		Assert.DoesNotContain("No control", shown);
		return shown;
	}

	// "#n" of the nth node with that title: its title (kind null; a click there hovers the node), back from the title the
	// last control of that kind (the box; "Toggle", the arrow while hovered), or forward the k-th one (hover buttons)
	static string at(string title, string kind = "Box \"\"", int k = -1, int nth = 0)
	{
		string[] lines = EditorHost.Run("show Mission Editor").Split('\n');
		int t = Enumerable.Range(0, lines.Length).Where(i => lines[i].EndsWith(" Box \"" + title + "\"")).ElementAt(nth);
		// Walks back from the title line to the nearest control of that kind.
		if (kind != null && k < 0) while (!lines[--t].Contains(" " + kind)) { }
		else if (kind != null) for (k++; k > 0; ) if (lines[++t].Contains(" " + kind)) k--;
		// The "#n" address is the text before the first space of the dump line.
		return lines[t].Substring(0, lines[t].IndexOf(' '));
	}

	static List<string> offered(string title)
	{
		// Labels of the named window's buttons. Buttons without a label are left out.
		return EditorHost.Run("show " + title).Split('\n').Where(l => l.Contains(" Button \"") && !l.EndsWith("\"\""))
			.Select(l => l.Substring(l.IndexOf('"') + 1).TrimEnd('"')).ToList();
	}

	static string add(string node, string what, string name)
	{
		// Right-clicks the node, picks the menu entry, then clicks the type's button in the
		// palette the entry opens.
		return run("rightclick " + at(node) + "\nchoose Add " + what + "\nclick " + name + "\nframe");
	}

	/// <summary>
	/// The one submission the constructor's Add Stage made.
	/// </summary>
	WbSubMission sub { get { return mission.subMissions[0]; } }

	// E5: context menu "Add Condition" (every offered type), the hover button "Add Child Condition", a drag from the palette
	[Fact]
	public void everyOfferedConditionIsAddedUnderTheSubmission()
	{
		run("rightclick " + at("SubMission") + "\nchoose Add Condition");
		List<string> names = offered("Conditions");
		// The palette is already open from the context menu, so the first type is clicked
		// directly.
		run("click " + names[0] + "\nframe");
		// Digging is left out here because it is added later by a drag from the palette.
		foreach (string name in names.Skip(1).Where(n => n != "Digging")) add("SubMission", "Condition", name);
		// Clicking the title hovers the node, which brings up its hover buttons. Index 1 is the
		// second unlabelled button.
		run("click " + at("Group", null) + "\nframe");
		run("click " + at("Group", "Button \"\"", 1) + "\nclick Event Trigger\nframe");
		run("click Open Condition & Action Window\nframe\ndrag Digging to SubMission");

		// Every offered type appears once, Digging included. The Event Trigger under Group is a
		// child condition, so it is not counted here.
		Assert.Equal(names.Count, sub.conditions.Count);
		Assert.Equal(names.Count, sub.conditions.Select(c => c.GetType()).Distinct().Count());
		Assert.All(sub.conditions, c => Assert.Equal(sub.transform, c.transform.parent));
		Assert.Equal(mission.earthLogicParent, sub.conditions.OfType<WbConditionDigging>().Single().earthLogicParent);   // initOnEditorAddCondition
		WbMissionCondition group = sub.conditions.OfType<WbConditionGroup>().Single();
		Assert.IsType<WbConditionEventTrigger>(group.childConditions.Single());
		Assert.Equal(group.transform, group.childConditions[0].transform.parent);
	}

	// E6: context menu "Add Action" (every offered type), hover buttons "Add Child Action" and "Add Action (Same Level)", palette
	[Fact]
	public void everyOfferedActionIsAddedUnderTheCondition()
	{
		add("SubMission", "Condition", "Wait For Seconds");
		run("rightclick " + at("Wait For Seconds") + "\nchoose Add Action");
		List<string> names = offered("Actions");
		run("click " + names[0] + "\nframe");
		// Set Digging Terrain is left out because it is added later by a drag.
		foreach (string name in names.Skip(1).Where(n => n != "Set Digging Terrain")) add("Wait For Seconds", "Action", name);
		run("click " + at("Wait For Seconds", null) + "\nframe");
		// The third hover button on the condition appends Crane Area to the condition's own
		// actions.
		run("click " + at("Wait For Seconds", "Button \"\"", 2) + "\nclick Crane Area\nframe");
		run("click " + at("Load Object", null) + "\nframe");
		// The first hover button on Load Object inserts Delete Object right after it, at the same
		// level.
		run("click " + at("Load Object", "Button \"\"", 0) + "\nclick Delete Object\nframe");
		run("click Open Condition & Action Window\nframe\ndrag Set Digging Terrain to Wait For Seconds");

		WbMissionCondition condition = sub.conditions.Single();
		// The two actions added by hover buttons are the extra 2. Both sit directly under the
		// condition.
		Assert.Equal(names.Count + 2, condition.actions.Count(a => a.transform.parent == condition.transform));
		// The type count stays names.Count, so the hover-added actions repeat types already
		// offered.
		Assert.Equal(names.Count, condition.actions.Select(a => a.GetType()).Distinct().Count());
		Assert.Equal(mission.earthLogicParent, condition.actions.OfType<WbActionSetDiggingTerrain>().Single().earthLogicParent);   // initOnEditorAddAction
		// Crane Area is second to last because Set Digging Terrain, dragged last, comes after it.
		Assert.IsType<WbActionCraneArea>(condition.actions[condition.actions.Count - 2]);
		Assert.IsType<WbActionDeleteObject>(condition.actions[condition.actions.FindIndex(a => a is WbActionLoadObject) + 1]);
	}

	// E5, E6: the palette windows as the editor restores them after a reload or restart, drawn with no open() before
	[Fact]
	public void restoredPaletteWindowsOfferTheirTypesToDrag()
	{
		add("SubMission", "Condition", "Wait For Seconds");
		// GetWindow(false) makes the palettes without calling open(), as the editor does when it
		// restores them.
		EditorWindow.GetWindow<WbMissionEditorConditionWindow>(false);
		EditorWindow.GetWindow<WbMissionEditorActionWindow>(false);
		run("frame\ndrag Digging to SubMission\nframe\ndrag Set Digging Terrain to Wait For Seconds\nframe");
		Assert.Single(sub.conditions.OfType<WbConditionDigging>());
		Assert.Single(sub.conditions[0].actions.OfType<WbActionSetDiggingTerrain>());
	}

	// E7: reparent, reorder, enable/disable, collapse, delete and Alt-copy through the nodes
	[Fact]
	public void nodesAreMovedToggledCollapsedDeletedAndCopied()
	{
		foreach (string name in new[] { "Wait For Seconds", "Event Trigger", "Group" }) add("SubMission", "Condition", name);
		foreach (string name in new[] { "Load Object", "Delete Object", "Set Fill Level" }) add("Wait For Seconds", "Action", name);
		WbMissionCondition wait = sub.conditions[0], trigger = sub.conditions[1], group = sub.conditions[2];
		WbMissionAction load = wait.actions[0], delete = wait.actions[1];

		run("drag Event Trigger to Wait For Seconds\nframe 12");   // onto a condition: its child
		Assert.Equal(new[] { wait, group }, sub.conditions);
		Assert.Equal(new[] { trigger }, wait.childConditions);
		Assert.Equal(wait.transform, trigger.transform.parent);
		run("drag Load Object to Delete Object\nframe 12");   // onto an action: after it
		Assert.Equal(new WbMissionAction[] { delete, load }, wait.actions.Take(2));
		run("drag Wait For Seconds to SubMission\nframe 12");   // onto the submission: its last condition
		Assert.Equal(new[] { group, wait }, sub.conditions);

		run("click " + at("Group", null) + "\nframe");
		// Back from the hovered title, the nearest Toggle is the node's enable switch.
		run("click " + at("Group", "Toggle") + "\nframe");
		Assert.False(group.gameObject.activeSelf);
		run("click " + at("Wait For Seconds", null) + "\nframe");
		// The "▼" box is the collapse arrow shown while the node is hovered. Collapsing hides the
		// child condition and the actions.
		run("click " + at("Wait For Seconds", "Box \"▼\"") + "\nframe");
		string shown = run("show Mission Editor");
		Assert.DoesNotContain("Event Trigger", shown);
		Assert.DoesNotContain("Load Object", shown);
		run("rightclick " + at("Group") + "\nchoose Delete\nframe 12");
		Assert.Equal(new[] { wait }, sub.conditions);
		// Unity's ==: the deleted condition's object is destroyed.
		Assert.True(group == null);

		run("click Add Stage\nframe");
		// nth = 1 picks the second "SubMission" title. The alt modifier copies the dragged node
		// instead of moving it.
		run("drag SubMission to " + at("SubMission", null, -1, 1) + " alt\nframe 12");   // a copy of the first after the last
		Assert.Equal(3, mission.subMissions.Count);
		WbSubMission copy = mission.subMissions[2];
		Assert.IsType<WbConditionWaitForSeconds>(copy.conditions.Single());
		// The copy's condition is parented under the copy, not under the original.
		Assert.Equal(copy.transform, copy.conditions[0].transform.parent);
	}

	// E8: a node's box opens the window inspector: fields by reflection, scene GUI, hotkey, list drop zone and delete
	[Fact]
	public void theInspectorEditsFieldsListsSceneObjectsAndHotkeys()
	{
		add("SubMission", "Condition", "Vehicle Trigger");
		// The frame after the location settings lets the inspector redraw before customPosition is
		// set.
		run("click " + at("Vehicle Trigger") + "\nframe\nset locationType = Custom\nset locationName = Mission\nset Trigger Direction = OnExit\nframe\nset customPosition = 1,2,3\nframe");
		WbConditionVehicleTrigger trigger = (WbConditionVehicleTrigger)sub.conditions[0];
		Assert.Equal(WbLocationType.Custom, trigger.locationType);
		Assert.Equal(WbTriggerDirection.OnExit, trigger.triggerDirection);
		Assert.Equal(new Vector3(1, 2, 3), trigger.customPosition);
		Assert.NotNull(trigger.transform.FindChild("VehicleTrigger").GetComponent<BoxCollider>());   // its [MissionEditorSceneGUI]

		Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/Cargo"));
		// The editor host reads prefabs written as JSON.
		File.WriteAllText(Path.Combine(dir, "Assets/Resources/Cargo/Crate.prefab"), "{ \"name\": \"Crate\", \"components\": [ { \"type\": \"WbCargoObject\" } ] }");
		run("place Assets/Resources/Cargo/Crate.prefab under Mission at 1 0 2");
		add("SubMission", "Condition", "Set Object");
		// Ctrl+Alt+G runs the hotkey on the selected Crate, which makes one generated cargo
		// object.
		run("click " + at("Set Object") + "\nframe\nset Is Drilling Pipe = true\nselect Mission/Crate\nkey G ctrl alt\nframe");   // its [HotkeyAction]
		WbConditionSetObject setObject = (WbConditionSetObject)sub.conditions[1];
		Assert.True(setObject.isDrillingPipe);
		Assert.Single(setObject.generatedCargoObjects);

		GameObject wall = new GameObject("Wall");
		wall.AddComponent<WbConstructionKitElement>();
		add("Set Object", "Action", "Delete Object");
		run("click " + at("Delete Object") + "\nframe\nshow Mission Editor Inspector\ndrag scene:Wall to #6\nframe");   // #6: the list's drop zone
		WbActionDeleteObject delete = (WbActionDeleteObject)setObject.actions[0];
		Assert.Equal(new[] { wall }, delete.loadedObjects);
		run("click #10\nframe");   // the element's delete button
		Assert.Empty(delete.loadedObjects);
		run("click " + at("Set Object") + "\nframe");   // another node while the inspector stays open, then back
		run("click " + at("Delete Object") + "\nframe");
		Assert.Single(SceneView.onSceneGUIDelegate.GetInvocationList());   // one scene handler for the one inspector, however many nodes it showed
		run("click x\nframe");
		// Closing the inspector removes its handler. A delegate whose last handler is removed
		// becomes null.
		Assert.Null(SceneView.onSceneGUIDelegate);

		// One more scene object than cargo objects makes the two lists uneven.
		setObject.loadedObjects.Add(new GameObject("Extra"));   // more scene objects than cargo objects
		// Running on a task with a 10 second limit turns a deleteAll that never returns into a
		// failure instead of a hung test.
		Assert.True(System.Threading.Tasks.Task.Run(() => setObject.deleteAll()).Wait(10000));
		Assert.Empty(setObject.generatedCargoObjects);
	}

	// E8: a scene drag from a handle's point moves the handle: the custom position's, then the radius's on its circle
	[Fact]
	public void aSceneDragMovesAConditionsHandles()
	{
		add("SubMission", "Condition", "Context Trigger");
		// The first drag moves the custom position to (1, 2). The second starts on the radius
		// circle and ends at (1, 5), which is 5 - 2 = 3 from the centre.
		run("click " + at("Context Trigger") + "\nframe\nset locationType = Custom\nset locationName = Mission\nframe\nsceneclick 0 0\nscenedrag 1 2\nsceneclick 1 4\nscenedrag 1 5\nframe");
		WbConditionContextTrigger trigger = (WbConditionContextTrigger)sub.conditions[0];
		// customPosition is kept in the condition's local space, so it is turned into world space
		// before the check.
		Assert.Equal(new Vector3(1, 0, 2), trigger.transform.TransformPoint(trigger.customPosition));
		Assert.Equal(3f, trigger.triggerRadius);
	}

	// E9: a model dropped from the project onto a condition's node: Dynamic makes nothing yet, Static a LoadObject action
	[Fact]
	public void aModelDroppedOnAConditionAsksAndAddsALoadObjectAction()
	{
		Directory.CreateDirectory(Path.Combine(dir, "Assets/Resources/Walls"));
		File.WriteAllText(Path.Combine(dir, "Assets/Resources/Walls/Wall.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
		add("SubMission", "Condition", "Wait For Seconds");
		// "yes" picks Dynamic in the Type of Object dialog, which adds no action yet. The later
		// "no" picks Static.
		string shown = run("answer yes\ndrag asset:Assets/Resources/Walls/Wall.obj to Wait For Seconds\nframe");
		Assert.Contains("Dialog: Type of Object:", shown);
		Assert.Empty(sub.conditions[0].actions);
		Assert.DoesNotContain("Exception", run("answer no\ndrag asset:Assets/Resources/Walls/Wall.obj to Wait For Seconds\nframe"));
		WbActionLoadObject load = Assert.IsType<WbActionLoadObject>(sub.conditions[0].actions.Single());
		Assert.Equal(sub.conditions[0].transform, load.transform.parent);
	}

	// E17: "Set to Done" is offered in play mode only, on the mission the game's part runs from the exported file and the
	// editor hooks to: on a condition's node it disables the condition, on a submission's it skips it
	[Fact]
	public void setToDoneIsOfferedWhilePlaying()
	{
		add("SubMission", "Condition", "Wait For Seconds");
		((WbConditionWaitForSeconds)sub.conditions[0]).seconds = 1000f;
		// Not offered in edit mode.
		Assert.DoesNotContain("Set to Done", run("rightclick " + at("Wait For Seconds") + "\nshow Mission Editor"));
		mission.missionId = "m1"; mission.author = "Me"; mission.type = WbMissionType.Mod;
		mission.constructionSiteSize = WbConstructionSiteSize.Empty;
		string path = Path.Combine(dir, "m.wbm");
		Assert.Contains("Mission saved successfully!", run("click File\npath " + path + "\nchoose Export Mission to...\nframe"));
		// After the reset, the hooked mission can only come from the exported file, not from the
		// hand-built one.
		EditorHost.Reset();   // a new scene
		run("menu Mission Editor/Open\nframe\nplay\nmission " + path + "\nframe 3\nclick Hook to Mission\nframe");
		// The sub property reads this field, so it must point at the mission that was loaded.
		mission = UnityEngine.Object.FindObjectOfType<WbMission>();
		Assert.Contains("Set to Done", run("rightclick " + at("Wait For Seconds") + "\nshow Mission Editor"));
		run("choose Set to Done\nframe");
		Assert.Equal(WbMissionConditionState.Done, sub.conditions[0].state);
		run("rightclick " + at("SubMission") + "\nchoose Set to Done\nframe 3");
		Assert.Equal(WbMissionState.Done, sub.state);
		run("stop");
	}
}
