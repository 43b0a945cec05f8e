/*
 * Declares the two kinds of cargo area and the members shared by cargo areas for reading their
 * cargo lists and fixation state.
 */
using UnityEngine;
using System.Collections.Generic;

public enum WbCargoAreaType
{
    CargoFrame,
    CargoLoading
}

public interface IWbCargoArea
{
    List<WbCargoObject>         CargoObjects { get; }
    List<WbCargoObject>         FixatedObjects { get; }
    bool                        CargoFixated { get; set; }
    bool                        canBeFixed { get; }

}
