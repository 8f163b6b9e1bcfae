using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class Level
	{
		public int LevelNum { get; set; }
		public double RequiredExp { get; set; }
		public double CreditGrant { get; set; }
		public double DailyBonus { get; set; }
		public string DialogType { get; set; }
		public double ExpMultiplier0 { get; set; }
		public double ExpMultiplier1 { get; set; }
		public double ExpMultiplier2 { get; set; }
	}

}
