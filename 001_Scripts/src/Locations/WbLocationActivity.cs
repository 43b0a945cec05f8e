/*
 * Base for behaviour attached under a WbLocation. WbLocation.init calls setupLocation on each
 * activity, which stores the location and then runs the subclass init exactly once; later calls
 * are ignored.
 */
using UnityEngine;

public abstract class WbLocationActivity : WbRestorableObject {

    public WbLocation location;
    public string locationActivityName = "Bimmel und Bammel";

    private bool initialized = false;

    /// <summary>
    /// The location field is set before init runs, so subclasses can use it inside init.
    /// </summary>
    public void setupLocation(WbLocation location)
    {
        if (initialized)
        {
            return;
        }
        this.location = location;
        init();

        initialized = true;
    }

    public abstract void init();
}
