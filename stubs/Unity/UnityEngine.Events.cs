// Stand-in for Unity: UnityEngine.Events (UnityEvent with listeners)
using System.Collections.Generic;

namespace UnityEngine.Events
{
public class UnityEvent {
	readonly List<UnityAction> calls = new List<UnityAction>();
	public UnityEvent() { }
	public void AddListener(UnityAction call) { calls.Add(call); }
	/// <summary>
	/// Public in Unity; internal in this stub.
	/// </summary>
	internal void Invoke() { foreach (UnityAction c in calls.ToArray()) if (c != null) c(); }
}

public delegate void UnityAction();
}
