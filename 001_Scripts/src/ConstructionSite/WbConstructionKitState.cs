/*
 * Lists the states of a construction kit element, valued 0 to 4.
 */
using UnityEngine;

public enum WbConstructionKitState 
{
    Construction,
    ConstructionFinal,
    Final,
    Off ,
    Concrete
}
