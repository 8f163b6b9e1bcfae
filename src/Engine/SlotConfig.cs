using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class SlotConfig
	{
		public SlotConfig(Stream stream) { }
		public string Name { get; set; }
		public string BetResource { get; set; }
		public int ReelCount { get; set; }
		public int VisibleSymbolsPerReel { get; set; }
		public List<Symbol> Symbols { get; set; }
		public List<List<WeightedSymbol>> Layout { get; set; }
		public List<Payout> Payouts { get; set; }
		public List<Payline> Paylines { get; set; }
		public List<string> SymbolBG { get; set; }
		public List<PaytableEntry> PaytableLayout { get; set; }
		public double HelpDialogMultiplier { get; set; }
		public bool AutoSpin { get; set; }
		public bool HighRoller { get; set; }
		public bool AvoidEdgeWilds { get; set; }
		public string SpinPattern { get; set; }
		public string FreespinTransition { get; set; }
		public string StickyPattern { get; set; }
		public string StickyClearPattern { get; set; }
		public double BigWinThreshold { get; set; }
		public double MegaWinThreshold { get; set; }
		public double UltraWinThreshold { get; set; }
		public float SpinningSpeed { get; set; }
		public float AnticipationSpinningSpeed { get; set; }
		public float SpinTimeBeforeFirstStop { get; set; }
		public float SpinTimeBetweenEachStop { get; set; }
		public float AnticiationSpinTimeBetweenEachStop { get; set; }
		public bool IsManaged() { throw new NotImplementedException("issue 5"); }
		public string GetWinSound(double winnings, double bet) { throw new NotImplementedException("issue 5"); }
		public void ResetSymbolHitCounts() { throw new NotImplementedException("issue 5"); }
	}

}
