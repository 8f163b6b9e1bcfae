/*
 * Holds a time, a callback and a validity flag that starts out true.
 */
using System;

public class TimerEntry
{
    public bool Valid;
    public float Time;
    public Action Callback;

    public TimerEntry()
    {
        Valid = true;
    }
}
