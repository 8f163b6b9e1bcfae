using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class SlotMachine
	{
		public SlotMachine(SlotConfig config, MachineResultCollection results) { }
		public SlotConfig Config { get; set; }
		public List<Bet> GetBetsForLevel(int level) { throw new NotImplementedException("issue 5"); }
		public Spin Spin(double betAmount, User user, double luck, int badLogicAttempts, double expMultiplier, bool flag, bool forceManaged) { throw new NotImplementedException("issue 5"); }
	}

}
