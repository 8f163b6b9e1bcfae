/*
 * Event payloads for slot view events: the reel index for a touch or a finished spin, the new bet
 * value and the selected slot name.
 */
using System;

public class ReelTouchedEventArgs : EventArgs
{
    public ReelTouchedEventArgs()
    { 
    }

    /// <summary>
    /// SpinningGameState uses this index to stop only the touched reel.
    /// </summary>
    public Int32 ReelIndex { get; set; }
}

public class BetChangedEventArgs : EventArgs
{
    public BetChangedEventArgs()
    { 
    }

    public float BetValue { get; set; }
}

public class SpinCompleteEventArgs : EventArgs
{
    public SpinCompleteEventArgs()
    { 
    }

    public Int32 ReelIndex { get; set; }
}

public class SlotSelectEventArgs : EventArgs {
	public SlotSelectEventArgs() { 
	}
	
	public String Name { get; set; }
}
