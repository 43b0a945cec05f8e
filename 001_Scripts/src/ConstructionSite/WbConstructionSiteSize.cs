/*
 * Lists construction site layouts; the sized ones are valued 1 to 5, and the special sites 94 to
 * 99.
 */
using UnityEngine;

public enum WbConstructionSiteSize
{
	Undefined = 0,
	_20X20 = 1,
	_20X30 = 2,
	_30X50 = 3,
	_40X40 = 4,
    _10X25 = 5,
    Date = 94,
    Invitation = 95,
    HeightMap = 96,
    Bridge = 97,
	Steam = 98,
    Empty = 99
}
