using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class UserStats
	{
		public int SpinCount { get; set; }
		public int BetCount { get; set; }
		public double SumBets { get; set; }
		public bool HasSpunOnceThisSession { get; set; }
		public int HighRollerTotalSpins { get; set; }
		public int HighRollerTierSpins { get; set; }
		public DateTime? HighRollerTierStartDate { get; set; }
		public DateTime? LastPurchase { get; set; }
		public DateTime? InstallDate { get; set; }
		public int TotalTransactions { get; set; }
		public double SumPurchases { get; set; }
		public string PayerStatus { get; set; }
		public void TrackInflow(string source, double amount) { throw new NotImplementedException("issue 4"); }
		public void TrackOutflow(string sink, double amount) { throw new NotImplementedException("issue 4"); }
	}

}
