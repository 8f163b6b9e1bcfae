/*
 * Reads a slot machine's JSON config once, in the constructor, and turns it into ready objects:
 * names in reel strips, payouts and paytable entries become references to the Symbol instances of
 * the Symbols list, and each payline's row list becomes a MachineMask. Optional lists default to
 * empty and missing reward types to Credits, while Reels, Paylines and Payouts have no default, so
 * a config without them throws. State is read-only after construction except the symbols'
 * HitCount, which ResetSymbolHitCounts clears. GetWinSound and IsLocked answer queries from
 * WinSounds and Achievements.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Engine
{
	/// <summary>
	/// A slot machine definition read from its JSON config. Reel strips name their symbols; a strip
	/// entry is a symbol name or { "Symbol": name, "Weight": n } (a stop's chance is its weight over
	/// the strip's total). A payline lists the row it crosses on each reel. A payout is a "Line"
	/// (counted from the leftmost reel, wilds substituting), a "Scatter" (counted anywhere in view)
	/// or an "Independant" scatter (each cell pays by itself).
	/// </summary>
	public class SlotConfig
	{
		public SlotConfig(Stream stream)
		{
			// Missing numbers and flags stay 0 or false and missing strings null; only BetResource
			// and the optional lists get defaults below.
			ConfigData data = JsonSerializer.Deserialize<ConfigData>(stream, JsonOptions);

			Name = data.Name;
			BetResource = data.BetResource ?? "Credits";
			Managed = data.Managed;
			VisibleSymbolsPerReel = data.VisibleSymbolsPerReel;
			SymbolBG = data.SymbolBG ?? new List<string>();
			HelpDialogMultiplier = data.HelpDialogMultiplier;
			AutoSpin = data.AutoSpin;
			HighRoller = data.HighRoller;
			AvoidEdgeWilds = data.AvoidEdgeWilds;
			SpinPattern = data.SpinPattern;
			FreespinTransition = data.FreespinTransition;
			StickyPattern = data.StickyPattern;
			StickyClearPattern = data.StickyClearPattern;
			BigWinThreshold = data.BigWinThreshold;
			MegaWinThreshold = data.MegaWinThreshold;
			UltraWinThreshold = data.UltraWinThreshold;
			SpinningSpeed = data.SpinningSpeed;
			AnticipationSpinningSpeed = data.AnticipationSpinningSpeed;
			SpinTimeBeforeFirstStop = data.SpinTimeBeforeFirstStop;
			SpinTimeBetweenEachStop = data.SpinTimeBetweenEachStop;
			AnticiationSpinTimeBetweenEachStop = data.AnticiationSpinTimeBetweenEachStop;
			Bets = data.Bets ?? new List<BetData>();
			WinSounds = data.WinSounds ?? new List<WinSoundData>();
			ResourceGrants = data.ResourceGrants ?? new List<ResourceGrantData>();
			Trades = data.Trades ?? new List<TradeData>();

			// Symbols and Name must both be set before the first FindSymbol call below, since it
			// searches this list and puts Name in its error.
			Symbols = data.Symbols;

			Layout = new List<List<WeightedSymbol>>();
			Weights = new List<List<double>>();
			// Each reel becomes two parallel lists, a Layout strip and a Weights list, with one
			// item per entry in file order.
			foreach (List<JsonElement> reel in data.Reels)
			{
				List<WeightedSymbol> strip = new List<WeightedSymbol>();
				List<double> weights = new List<double>();
				foreach (JsonElement entry in reel)
				{
					// A string entry is the name itself; an object must have a Symbol key, and any
					// other kind of entry throws when read.
					string name = entry.ValueKind == JsonValueKind.String ? entry.GetString() : entry.GetProperty("Symbol").GetString();
					JsonElement weight;
					// Weight defaults to 1: for ["A", {"Symbol": "B", "Weight": 3}] the weights
					// are [1, 3], so B takes 3 of the 4 units.
					weights.Add(entry.ValueKind == JsonValueKind.Object && entry.TryGetProperty("Weight", out weight) ? weight.GetDouble() : 1);
					// Only Symbol is set, so SubPiecePosition and TotalPieces stay 0; an unknown
					// name stops the whole load with InvalidDataException.
					strip.Add(new WeightedSymbol { Symbol = FindSymbol(name) });
				}
				Layout.Add(strip);
				Weights.Add(weights);
			}
			// ReelCount comes from the number of strips, not from a separate setting.
			ReelCount = Layout.Count;

			Paylines = new List<Payline>();
			// Paylines are built before Payouts, which copy their count.
			foreach (List<int> rows in data.Paylines)
			{
				MachineMask mask = new MachineMask();
				// One ReelMask per listed row, so a mask's length follows the payline's list, not
				// ReelCount.
				foreach (int row in rows)
				{
					ReelMask reelMask = new ReelMask();
					// For 3 visible rows and rows [1, 0, 2] the masks are [F,T,F], [T,F,F],
					// [F,F,T]; a row outside 0..2 gives an all-false mask.
					for (int y = 0; y < VisibleSymbolsPerReel; y++)
					{
						reelMask.Add(y == row);
					}
					mask.Add(reelMask);
				}
				Paylines.Add(new Payline { Mask = mask, Rows = rows });
			}

			Payouts = new List<Payout>();
			foreach (PayoutData p in data.Payouts)
			{
				// Every payout, whatever its Kind, gets the same LineCount: the total number of
				// paylines.
				Payouts.Add(new Payout
				{
					Symbol = FindSymbol(p.Symbol),
					Count = p.Count,
					Amount = p.Amount,
					RewardType = p.RewardType ?? "Credits",
					Kind = p.Kind ?? "Line",
					LineCount = Paylines.Count
				});
			}

			PaytableLayout = new List<PaytableEntry>();
			foreach (PaytableData entry in data.PaytableLayout ?? new List<PaytableData>())
			{
				// Image becomes an empty string when absent; Symbol stays null when absent, but a
				// named symbol that does not exist throws.
				PaytableLayout.Add(new PaytableEntry { Type = entry.Type, Text = entry.Text, Image = entry.Image ?? string.Empty, Symbol = entry.Symbol == null ? null : FindSymbol(entry.Symbol) });
			}

			Achievements = new List<Config.Achievement>();
			foreach (AchievementData a in data.Achievements ?? new List<AchievementData>())
			{
				// Each achievement wraps a single quest named from the machine and the id, so Name
				// Fruit and Id a1 give Fruit_a1; list order is kept, which IsLocked relies on.
				Achievements.Add(new Config.Achievement
				{
					Id = a.Id,
					Set = a.Set,
					SubQuests = new List<Quest> { new Quest { Name = Name + "_" + a.Id, Title = a.Title, Description = a.Description, TrackedResource = a.Resource, ResourceTarget = a.Target, RewardCredits = a.RewardCredits } }
				});
			}
			AchievementGroups = data.AchievementGroups ?? new List<AchievementGroupData>();
		}

		public string Name { get; private set; }
		public string BetResource { get; private set; }
		public int ReelCount { get; private set; }
		public int VisibleSymbolsPerReel { get; private set; }
		public List<Symbol> Symbols { get; private set; }
		public List<List<WeightedSymbol>> Layout { get; private set; }
		public List<Payout> Payouts { get; private set; }
		public List<Payline> Paylines { get; private set; }
		public List<string> SymbolBG { get; private set; }
		public List<PaytableEntry> PaytableLayout { get; private set; }
		public double HelpDialogMultiplier { get; private set; }
		public bool AutoSpin { get; private set; }
		public bool HighRoller { get; private set; }
		public bool AvoidEdgeWilds { get; private set; }
		public string SpinPattern { get; private set; }
		public string FreespinTransition { get; private set; }
		public string StickyPattern { get; private set; }
		public string StickyClearPattern { get; private set; }
		public double BigWinThreshold { get; private set; }
		public double MegaWinThreshold { get; private set; }
		public double UltraWinThreshold { get; private set; }
		public float SpinningSpeed { get; private set; }
		public float AnticipationSpinningSpeed { get; private set; }
		public float SpinTimeBeforeFirstStop { get; private set; }
		public float SpinTimeBetweenEachStop { get; private set; }
		public float AnticiationSpinTimeBetweenEachStop { get; private set; }

		// The stop weights of each strip entry, parallel to Layout.
		internal List<List<double>> Weights { get; private set; }
		internal List<BetData> Bets { get; private set; }
		internal List<WinSoundData> WinSounds { get; private set; }
		internal List<ResourceGrantData> ResourceGrants { get; private set; }
		internal List<TradeData> Trades { get; private set; }
		// High-roller achievements: each is one quest, done when the player holds Target of its Resource.
		internal List<Config.Achievement> Achievements { get; private set; }
		internal List<AchievementGroupData> AchievementGroups { get; private set; }
		private bool Managed;

		public bool IsManaged()
		{
			return Managed;
		}

		/// <summary>
		/// The sound of the highest WinSounds step whose Multiple (of the bet) the winnings reach.
		/// </summary>
		public string GetWinSound(double winnings, double bet)
		{
			// Returns null when WinSounds is empty or no step is reached. Steps may come in any
			// order; on equal Multiple the first wins, since the test is strictly greater.
			// Example: steps 2 and 5, bet 10, winnings 30: 30 reaches 20 but not 50, so step 2's
			// sound. With a bet of 0, any winnings of 0 or more reach every step, so the highest
			// Multiple wins.
			string sound = null;
			double best = double.MinValue;
			foreach (WinSoundData step in WinSounds)
			{
				if (winnings >= step.Multiple * bet && step.Multiple > best)
				{
					best = step.Multiple;
					sound = step.Sound;
				}
			}
			return sound;
		}

		// Tiers open one after another: an achievement is locked while one listed before it in
		// another tier is not complete ("Complete the current open trials to unlock more").
		internal bool IsLocked(User user, Config.Achievement achievement)
		{
			// TakeWhile stops at the achievement itself by reference, so only earlier ones count
			// and same-Set ones never lock it. Example: [A set1, B set1, C set2]: B is never
			// locked; C stays locked until A and B are both complete. An achievement not in the
			// list is checked against the whole list.
			return Achievements.TakeWhile(a => a != achievement).Any(a => a.Set != achievement.Set && !a.IsComplete(user));
		}

		public void ResetSymbolHitCounts()
		{
			// Symbols holds the very instances the strips, payouts and paytable point to, so the
			// reset shows through all of them.
			foreach (Symbol symbol in Symbols)
			{
				symbol.HitCount = 0;
			}
		}

		private Symbol FindSymbol(string name)
		{
			// Exact, case-sensitive match; with duplicate names the first in Symbols is used.
			Symbol symbol = Symbols.Find(s => s.Name == name);
			if (symbol == null)
			{
				throw new InvalidDataException("Slot config " + Name + ": unknown symbol " + name);
			}
			return symbol;
		}

		/// <summary>
		/// Keys match properties in any letter case, and comments and trailing commas in the file
		/// are accepted.
		/// </summary>
		private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

		/// <summary>
		/// Mirror of the JSON file; Reels stays raw JsonElement so a strip entry may be a string or
		/// an object.
		/// </summary>
		internal class ConfigData
		{
			public string Name { get; set; }
			public string BetResource { get; set; }
			public bool Managed { get; set; }
			public int VisibleSymbolsPerReel { get; set; }
			public List<string> SymbolBG { get; set; }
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
			public List<Symbol> Symbols { get; set; }
			public List<List<JsonElement>> Reels { get; set; }
			public List<List<int>> Paylines { get; set; }
			public List<PayoutData> Payouts { get; set; }
			public List<BetData> Bets { get; set; }
			public List<WinSoundData> WinSounds { get; set; }
			public List<PaytableData> PaytableLayout { get; set; }
			public List<ResourceGrantData> ResourceGrants { get; set; }
			public List<TradeData> Trades { get; set; }
			public List<AchievementData> Achievements { get; set; }
			public List<AchievementGroupData> AchievementGroups { get; set; }
		}

		internal class PayoutData
		{
			public string Symbol { get; set; }
			public int Count { get; set; }
			public double Amount { get; set; }
			public string RewardType { get; set; }
			public string Kind { get; set; }
		}

		// A bet offered from player level Level on.
		internal class BetData
		{
			public int Level { get; set; }
			public double Bet { get; set; }
		}

		internal class WinSoundData
		{
			public double Multiple { get; set; }
			public string Sound { get; set; }
		}

		internal class PaytableData
		{
			public string Type { get; set; }
			public string Text { get; set; }
			public string Image { get; set; }
			public string Symbol { get; set; }
		}

		// Each spin grants one of Resource with this Chance (0..1).
		internal class ResourceGrantData
		{
			public string Resource { get; set; }
			public double Chance { get; set; }
		}

		// Holding Cost of Source trades it for Amount of Result.
		internal class TradeData
		{
			public string Source { get; set; }
			public double Cost { get; set; }
			public string Result { get; set; }
			public double Amount { get; set; }
		}

		internal class AchievementData
		{
			public string Id { get; set; }
			public string Set { get; set; }
			public string Title { get; set; }
			public string Description { get; set; }
			public string Resource { get; set; }
			public double Target { get; set; }
			public double RewardCredits { get; set; }
		}

		// Completing every achievement of Group pays RewardCredits and shows RewardText.
		internal class AchievementGroupData
		{
			public string Group { get; set; }
			public string RewardText { get; set; }
			public double RewardCredits { get; set; }
		}
	}

}
