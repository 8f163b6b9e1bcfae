namespace Engine
{
	/// <summary>
	/// One row of the level table in the Game config. A player is at the highest level whose
	/// RequiredExp their Exp reaches. CreditGrant is paid once on reaching the level; DialogType
	/// picks the level-up notice ("Credits", "Bet", "XP", "DailyBonus", "NewMachine").
	/// </summary>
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
