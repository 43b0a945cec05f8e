// Stand-in for Unity: UnityEditor.AnimatedValues (values change at once: no animation in the host)
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditor.AnimatedValues
{
public class AnimBool : BaseAnimValue<bool> {
	public AnimBool(bool value) { target = value; }
	public float faded { get { return target ? 1f : 0f; } }
}

public class BaseAnimValue<T> {
	public T target { get; set; }
	public UnityEvent valueChanged { get; set; } = new UnityEvent();
}

}
