// Stand-in for Unity: UnityEditorInternal (the host is a free editor)
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditorInternal
{
public static class InternalEditorUtility {
	public static bool HasPro() { return false; }
}

}
