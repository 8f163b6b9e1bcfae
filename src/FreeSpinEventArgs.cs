using System;

/// <summary>
/// Carries the trade that paid for the free spins, or null when a spin result triggered them.
/// </summary>
public class FreeSpinEventArgs : EventArgs
{
	public FreeSpinEventArgs(string tradeSource)
	{
		TradeSource = tradeSource;
	}

	public string TradeSource { get; private set; }
}
