/*
 * Dialog types with a completion event; RaiseComplete notifies subscribers. Subclasses add a
 * picked value with the unpicked ones, or a trade source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransitionDialog
{
    public TransitionDialog()
    {
    }

    public event Action OnComplete;
    public void RaiseComplete()
    {
        // With no subscribers OnComplete is null, so the check avoids invoking a null delegate.
        if (OnComplete != null) { OnComplete(); }
    }
}

public class TouchToBeginTransitionDialog : TransitionDialog
{
    public TouchToBeginTransitionDialog()
    {
    }
}

public class PickRewardTransitionDialog : TransitionDialog
{
    public PickRewardTransitionDialog()
    {
    }

    public String PickedValue { get; set; }
    public List<String> UnpickedValue { get; set; }
}


public class TradeDialog : TouchToBeginTransitionDialog
{
    public TradeDialog()
    {
    }

    public String TradeSource { get; set; }
}
