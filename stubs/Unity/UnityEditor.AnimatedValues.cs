// Stand-in for Unity: generated skeleton of UnityEditor.AnimatedValues
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditor.AnimatedValues
{
public class AnimBool : BaseAnimValue<bool> {
	public AnimBool(bool value) { }
	public float faded { get; set; }
}

public class BaseAnimValue<T> {
	public T target { get; set; }
	public UnityEvent valueChanged { get; set; }
}

}
