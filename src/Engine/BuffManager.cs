using System;
using System.Collections.Generic;

namespace Engine
{
	public class BuffManager
	{
		// The multipliers offered for "SelectMultiplier" free spins; one is picked at random.
		private static readonly string[] FreespinMultipliers = { "2", "3", "5" };

		public BuffManager()
		{
			ActiveBuffs = new List<Buff>();
		}

		public List<Buff> ActiveBuffs { get; private set; }

		/// <summary>
		/// The buffs of that machine and bet resource; a melting sticky symbol counts until it has
		/// no turns left.
		/// </summary>
		public List<Buff> GetValidActiveBuffs(string machineName, string betResource)
		{
			return ActiveBuffs.FindAll(b => b.MachineName == machineName && b.BetResource == betResource
				&& !(b is MeltingStickySymbolBuff && (b as MeltingStickySymbolBuff).TurnsRemaining < 0));
		}

		public void ClearBuffs(string machineName, string betResource)
		{
			ActiveBuffs.RemoveAll(b => b.MachineName == machineName && b.BetResource == betResource);
		}

		/// <summary>
		/// Picks one of the free-spin multipliers at random and makes it the multiplier of that
		/// machine's free spins (bet resource "FreeSpin"), replacing any earlier pick.
		/// </summary>
		public void BuildBuffForMultiplierFreespins(string machineName, out string pickedValue, out List<string> unpickedValues)
		{
			int picked = UnityEngine.Random.Range(0, FreespinMultipliers.Length);
			pickedValue = FreespinMultipliers[picked];
			unpickedValues = new List<string>(FreespinMultipliers);
			unpickedValues.RemoveAt(picked);

			ActiveBuffs.RemoveAll(b => b is MultiplierBuff && b.MachineName == machineName && b.BetResource == "FreeSpin");
			ActiveBuffs.Add(new MultiplierBuff { MachineName = machineName, BetResource = "FreeSpin", Multiplier = Convert.ToDouble(pickedValue) });
		}

		internal void AddBuff(Buff buff, string machineName, string betResource)
		{
			buff.MachineName = machineName;
			buff.BetResource = betResource;
			ActiveBuffs.Add(buff);
		}
	}

}
