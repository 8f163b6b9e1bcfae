namespace Engine
{
	/// <summary>
	/// A high-roller machine (Id is its machine name) that unlocks once the player holds
	/// CreditAmount credits. The unlock is marked by a user resource named GetUnlockKey().
	/// </summary>
	public class HighRollerConfig
	{
		public string Id { get; set; }
		public double CreditAmount { get; set; }

		public string GetUnlockKey()
		{
			return "HighRollerUnlocked_" + Id;
		}
	}

}
