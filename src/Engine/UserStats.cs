using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Engine
{
	/// <summary>
	/// Saved per-player statistics: spin and bet counters, high-roller tier progress, purchases and
	/// the credits that came in and went out, by source.
	/// </summary>
	public class UserStats
	{
		public const string PURCHASE_SOURCE = "purchase";

		public int SpinCount { get; set; }
		public int BetCount { get; set; }
		public double SumBets { get; set; }
		[JsonIgnore]
		public bool HasSpunOnceThisSession { get; set; }
		public int HighRollerTotalSpins { get; set; }
		public int HighRollerTierSpins { get; set; }
		public DateTime? HighRollerTierStartDate { get; set; }
		[JsonInclude]
		public DateTime? LastPurchase { get; private set; }
		[JsonInclude]
		public DateTime? InstallDate { get; internal set; }
		[JsonInclude]
		public int TotalTransactions { get; private set; }
		[JsonInclude]
		public double SumPurchases { get; private set; }
		[JsonInclude]
		private Dictionary<string, double> Inflow { get; set; }
		[JsonInclude]
		private Dictionary<string, double> Outflow { get; set; }

		public UserStats()
		{
			Inflow = new Dictionary<string, double>();
			Outflow = new Dictionary<string, double>();
		}

		/// <summary>
		/// "Payer" once a purchase went through, else "NonPayer".
		/// </summary>
		[JsonIgnore]
		public string PayerStatus
		{
			get { return TotalTransactions > 0 ? "Payer" : "NonPayer"; }
		}

		/// <summary>
		/// Credits that came in from a source (a machine, "levelUp", "achievements", "purchase"...).
		/// A "purchase" also counts as a transaction.
		/// </summary>
		public void TrackInflow(string source, double amount)
		{
			Add(Inflow, source, amount);

			if (source == PURCHASE_SOURCE)
			{
				TotalTransactions++;
				SumPurchases += amount;
				LastPurchase = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Credits that went out to a sink (a machine's bets, "DoubleOrNothing").
		/// </summary>
		public void TrackOutflow(string sink, double amount)
		{
			Add(Outflow, sink, amount);
		}

		private static void Add(Dictionary<string, double> flows, string key, double amount)
		{
			double sum;
			flows.TryGetValue(key, out sum);
			flows[key] = sum + amount;
		}
	}

}
