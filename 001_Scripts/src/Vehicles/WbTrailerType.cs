/*
 * Kinds of trailer, valued 0 to 2, with Undefined fixed at 99.
 */
using UnityEngine;

public enum WbTrailerType
{
	LowLoader,
	Halfpipe,
    Prop,
	Undefined = 99

}
