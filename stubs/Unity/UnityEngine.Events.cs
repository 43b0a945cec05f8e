// Stand-in for Unity: generated skeleton of UnityEngine.Events
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEngine.Events
{
public class UnityEvent {
	public UnityEvent() { }
	public void AddListener(UnityAction call) { }
}

public delegate void UnityAction();
}
