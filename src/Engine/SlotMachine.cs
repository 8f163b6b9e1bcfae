using System;
using System.Collections.Generic;

namespace Engine
{
	public class SlotMachine
	{
		private MachineResultCollection Results;

		public SlotMachine(SlotConfig config, MachineResultCollection results)
		{
			Config = config;
			Results = results;
		}

		public SlotConfig Config { get; private set; }

		/// <summary>
		/// Every bet the config offers from a level at or below this one, smallest first.
		/// </summary>
		public List<Bet> GetBetsForLevel(int level)
		{
			List<Bet> bets = new List<Bet>();
			foreach (SlotConfig.BetData bet in Config.Bets)
			{
				if (bet.Level <= level)
				{
					bets.Add(new Bet { BetAmount = bet.Bet });
				}
			}
			bets.Sort((a, b) => a.BetAmount.CompareTo(b.BetAmount));
			return bets;
		}

		/// <summary>
		/// Plays one spin for the player: takes its cost from the config's BetResource (the bet in
		/// credits, or one of the counter, e.g. one free spin), stops the reels (the next managed
		/// result, or a weighted random stop per reel), pays every line, scatter and grant to the
		/// player and adds the spin's experience. A spin that pays no credits is played again up to
		/// badLogicAttempts times, and once more with the chance luck (0..1).
		/// </summary>
		public Spin Spin(double betAmount, User user, double luck, int badLogicAttempts, double expMultiplier, bool flag, bool forceManaged)
		{
			if (Config.BetResource == "Credits")
			{
				user.Credits -= betAmount;
			}
			else
			{
				user.GetResource(Config.BetResource).Count -= 1;
			}

			List<Buff> buffs = user.BuffManager.GetValidActiveBuffs(Config.Name, Config.BetResource);
			List<StickySymbolBuff> stickies = new List<StickySymbolBuff>();
			double multiplier = 1;
			foreach (Buff buff in buffs)
			{
				if (buff is StickySymbolBuff)
				{
					stickies.Add(buff as StickySymbolBuff);
				}
				else if (buff is MultiplierBuff)
				{
					multiplier *= (buff as MultiplierBuff).Multiplier;
				}
			}

			List<int> stops;
			List<List<Symbol>> grid;
			List<Winning> winnings;
			if (forceManaged && Results != null)
			{
				stops = new List<int>(Results.Next());
				grid = BuildGrid(stops, stickies);
				winnings = Evaluate(grid, multiplier);
			}
			else
			{
				int attempts = badLogicAttempts + (UnityEngine.Random.Range(0f, 1f) < luck ? 1 : 0);
				do
				{
					stops = RandomStops();
					grid = BuildGrid(stops, stickies);
					winnings = Evaluate(grid, multiplier);
				}
				while (attempts-- > 0 && winnings.Find(w => w.Payout.RewardType == "Credits") == null);
			}

			SpinResult result = new SpinResult
			{
				Winnings = winnings,
				FinalPositions = stops,
				PositionShifts = new List<int>(),
				AnticipationReels = new List<int>(),
				AnticipatingSymbols = new List<Point2>(),
				CompletedAchievements = new List<Config.Achievement>(),
				CompletedGroupAchievements = new List<Config.AchievementGroupReward>()
			};
			for (int x = 0; x < Config.ReelCount; x++)
			{
				result.PositionShifts.Add(0);
			}
			FindAnticipation(grid, result);
			GrantResources(user, winnings);

			// Experience comes with spins paid in credits: one point per credit bet, times the
			// experience multiplier.
			if (Config.BetResource == "Credits")
			{
				result.SpinExp = betAmount * expMultiplier;
			}

			Spin spin = new Spin { BetAmount = betAmount, Result = result };

			List<Resource> won = spin.AllWinnings();
			foreach (Resource resource in won)
			{
				// Experience won is raised by the experience multiplier, as the Exp symbol shows it.
				user.UpdateResource(resource.Name == "Exp" ? new Resource { Name = "Exp", Count = resource.Count * expMultiplier } : resource);
			}
			user.Exp += result.SpinExp;
			if (won.Count > 0)
			{
				user.DrainWinPoints(won);
			}

			if (!String.IsNullOrEmpty(Config.StickyPattern))
			{
				StickSymbols(user, grid, stickies);
			}

			if (Config.HighRoller)
			{
				CompleteAchievements(user, result);
			}

			return spin;
		}

		/// <summary>
		/// A random stop per reel, each strip entry chosen with the chance of its weight.
		/// </summary>
		private List<int> RandomStops()
		{
			List<int> stops = new List<int>();
			for (int x = 0; x < Config.ReelCount; x++)
			{
				stops.Add(BonusMachine.PickWeighted(Config.Weights[x]));
			}
			return stops;
		}

		/// <summary>
		/// The visible symbols, [reel][row]: a reel stopped at p shows strip entries p, p+1, ...
		/// (wrapping); a sticky symbol covers its cell.
		/// </summary>
		private List<List<Symbol>> BuildGrid(List<int> stops, List<StickySymbolBuff> stickies)
		{
			List<List<Symbol>> grid = new List<List<Symbol>>();
			for (int x = 0; x < Config.ReelCount; x++)
			{
				List<WeightedSymbol> strip = Config.Layout[x];
				List<Symbol> column = new List<Symbol>();
				for (int y = 0; y < Config.VisibleSymbolsPerReel; y++)
				{
					column.Add(strip[(stops[x] + y) % strip.Count].Symbol);
				}
				grid.Add(column);
			}
			foreach (StickySymbolBuff sticky in stickies)
			{
				grid[sticky.X][sticky.Y] = sticky.StuckSymbol;
			}
			return grid;
		}

		private List<Winning> Evaluate(List<List<Symbol>> grid, double multiplier)
		{
			List<Winning> winnings = new List<Winning>();

			// Lines pay from the leftmost reel: the first symbol that is not wild names the line,
			// wilds stand in for it, and a run of wilds alone pays as wilds when that pays more.
			foreach (Payline line in Config.Paylines)
			{
				List<SymbolWithPosition> symbols = new List<SymbolWithPosition>();
				for (int x = 0; x < Config.ReelCount; x++)
				{
					symbols.Add(new SymbolWithPosition { x = x, y = line.Rows[x], Symbol = grid[x][line.Rows[x]] });
				}

				SymbolWithPosition named = symbols.Find(s => !s.Symbol.IsWild());
				Payout payout = null;
				if (named != null)
				{
					int count = 0;
					while (count < symbols.Count && (symbols[count].Symbol == named.Symbol || symbols[count].Symbol.IsWild()))
					{
						count++;
					}
					payout = BestPayout("Line", named.Symbol, count);
				}

				int wilds = 0;
				while (wilds < symbols.Count && symbols[wilds].Symbol.IsWild())
				{
					wilds++;
				}
				if (wilds > 0)
				{
					Payout wildPayout = BestPayout("Line", symbols[0].Symbol, wilds);
					if (wildPayout != null && (payout == null || wildPayout.Amount > payout.Amount))
					{
						payout = wildPayout;
					}
				}

				if (payout != null)
				{
					winnings.Add(new WinningLine { Payline = line, Symbols = symbols, Multiplier = multiplier, Payout = payout });
				}
			}

			// Scatters pay by how many are in view, wherever they are, once per reward type.
			List<Payout> paid = new List<Payout>();
			foreach (Payout scatter in Config.Payouts)
			{
				if (scatter.Kind != "Scatter" || paid.Exists(p => p.Symbol == scatter.Symbol && p.RewardType == scatter.RewardType))
				{
					continue;
				}
				List<Point2> matches = FindSymbol(grid, scatter.Symbol);
				Payout payout = BestPayout("Scatter", scatter.Symbol, matches.Count, scatter.RewardType);
				paid.Add(scatter);
				if (payout != null)
				{
					winnings.Add(new WinningScatter { Payout = payout, Matches = matches });
				}
			}

			// An independant scatter pays for each cell it shows in.
			foreach (Payout single in Config.Payouts)
			{
				if (single.Kind == "Independant")
				{
					foreach (Point2 pos in FindSymbol(grid, single.Symbol))
					{
						winnings.Add(new WinningIndependantScatter { Payout = single, Pos = pos });
					}
				}
			}

			return winnings;
		}

		/// <summary>
		/// The payout of that kind for the symbol (and reward type, when one is given) with the
		/// highest count the run reaches.
		/// </summary>
		private Payout BestPayout(string kind, Symbol symbol, int count, string rewardType = null)
		{
			Payout best = null;
			foreach (Payout p in Config.Payouts)
			{
				if (p.Kind == kind && p.Symbol == symbol && (rewardType == null || p.RewardType == rewardType) && p.Count <= count && (best == null || p.Count > best.Count))
				{
					best = p;
				}
			}
			return best;
		}

		private List<Point2> FindSymbol(List<List<Symbol>> grid, Symbol symbol)
		{
			List<Point2> found = new List<Point2>();
			for (int x = 0; x < grid.Count; x++)
			{
				for (int y = 0; y < grid[x].Count; y++)
				{
					if (grid[x][y] == symbol)
					{
						found.Add(new Point2 { x = x, y = y });
					}
				}
			}
			return found;
		}

		/// <summary>
		/// A reel anticipates when the reels left of it already show all but one of the symbols a
		/// free-spin or bonus scatter needs; those symbols are the anticipating ones.
		/// </summary>
		private void FindAnticipation(List<List<Symbol>> grid, SpinResult result)
		{
			foreach (Payout trigger in Config.Payouts)
			{
				if (trigger.Kind != "Scatter" || (trigger.RewardType != "FreeSpin" && trigger.RewardType != "Bonus"))
				{
					continue;
				}
				int seen = 0;
				bool anticipating = false;
				for (int x = 0; x < Config.ReelCount; x++)
				{
					if (seen >= trigger.Count - 1)
					{
						anticipating = true;
						if (!result.AnticipationReels.Contains(x))
						{
							result.AnticipationReels.Add(x);
						}
					}
					seen += grid[x].FindAll(s => s == trigger.Symbol).Count;
				}
				if (anticipating)
				{
					foreach (Point2 pos in FindSymbol(grid, trigger.Symbol))
					{
						if (!result.AnticipatingSymbols.Exists(p => p.x == pos.x && p.y == pos.y))
						{
							result.AnticipatingSymbols.Add(pos);
						}
					}
				}
			}
			result.AnticipationReels.Sort();
		}

		/// <summary>
		/// Each grant of the config comes with its chance; then the first trade whose source the
		/// player holds enough of (with this spin's grants) trades it for its result.
		/// </summary>
		private void GrantResources(User user, List<Winning> winnings)
		{
			foreach (SlotConfig.ResourceGrantData grant in Config.ResourceGrants)
			{
				if (UnityEngine.Random.Range(0f, 1f) < grant.Chance)
				{
					winnings.Add(new ResourceGrant { Payout = new Payout { RewardType = grant.Resource, Count = 1, Amount = 1 } });
				}
			}

			foreach (SlotConfig.TradeData trade in Config.Trades)
			{
				double held = user.GetResource(trade.Source).Count + winnings.FindAll(w => w is ResourceGrant && w.Payout.RewardType == trade.Source).Count;
				if (held >= trade.Cost)
				{
					winnings.Add(new TradeSource { Payout = new Payout { RewardType = trade.Source, Count = 1, Amount = -trade.Cost } });
					winnings.Add(new TradeResult { Payout = new Payout { RewardType = trade.Result, Count = 1, Amount = trade.Amount } });
					break;
				}
			}
		}

		/// <summary>
		/// The symbol StickyPattern names stays where it landed for the following spins of this
		/// slot, until its buffs are cleared.
		/// </summary>
		private void StickSymbols(User user, List<List<Symbol>> grid, List<StickySymbolBuff> stickies)
		{
			for (int x = 0; x < grid.Count; x++)
			{
				for (int y = 0; y < grid[x].Count; y++)
				{
					if (grid[x][y].Name == Config.StickyPattern && !stickies.Exists(s => s.X == x && s.Y == y))
					{
						user.BuffManager.AddBuff(new StickySymbolBuff { X = x, Y = y, StuckSymbol = grid[x][y] }, Config.Name, Config.BetResource);
					}
				}
			}
		}

		/// <summary>
		/// A high-roller achievement completes, once, when the player holds its quest's target of
		/// the tracked resource and its tier is open: its quest is marked completed and collected
		/// and its credits are paid. A group completes with its last achievement and pays its own
		/// reward.
		/// </summary>
		private void CompleteAchievements(User user, SpinResult result)
		{
			user.Stats.HighRollerTotalSpins++;
			user.Stats.HighRollerTierSpins++;
			if (user.Stats.HighRollerTierStartDate == null)
			{
				user.Stats.HighRollerTierStartDate = DateTime.UtcNow;
			}

			foreach (Config.Achievement achievement in Config.Achievements)
			{
				Quest quest = achievement.SubQuests[0];
				if (!achievement.IsComplete(user) && quest.IsCompleted(user) && !Config.IsLocked(user, achievement))
				{
					user.GetResource(quest.GetCompletionToken()).Count = 1;
					user.GetResource(quest.GetCollectionToken()).Count = 1;
					user.Credits += quest.RewardCredits;
					result.CompletedAchievements.Add(achievement);
				}
			}

			foreach (SlotConfig.AchievementGroupData group in Config.AchievementGroups)
			{
				List<Config.Achievement> members = Config.Achievements.FindAll(a => a.Set == group.Group);
				if (result.CompletedAchievements.Exists(a => a.Set == group.Group)
					&& members.TrueForAll(a => a.IsComplete(user)))
				{
					user.Credits += group.RewardCredits;
					result.CompletedGroupAchievements.Add(new Config.AchievementGroupReward { Group = group.Group, RewardText = group.RewardText });
				}
			}
		}
	}

}
