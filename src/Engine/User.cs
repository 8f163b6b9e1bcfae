using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;

namespace Engine
{
	public class User
	{
		public string UserID { get; set; }
		public double Credits { get; set; }
		public double BetAmount { get; set; }
		public double Exp { get; set; }
		public int HighestGrantedLevel { get; set; }
		public Level Level { get; set; }
		public Dictionary<string, Resource> Resources { get; set; }
		public Dictionary<string, DateTime> Dates { get; set; }
		public BundleConfig LastBundleConfig { get; set; }
		public UserStats Stats { get; set; }
		public BuffManager BuffManager { get; set; }
		public bool MuteMusic { get; set; }
		public bool MuteSound { get; set; }
		public string CurrentVersion { get; set; }
		public bool IsFBUser { get; set; }
		public Dictionary<string, FBFriend> FBFriends { get; set; }
		public DoubleOrNothingData DoubleOrNothingData { get; set; }
		public Resource GetResource(string name) { throw new NotImplementedException("issue 4"); }
		public void UpdateResource(Resource resource) { throw new NotImplementedException("issue 4"); }
		public void UpdateResources(List<Resource> resources) { throw new NotImplementedException("issue 4"); }
		public void DrainWinPoints(List<Resource> winnings) { throw new NotImplementedException("issue 4"); }
		public void GrantWinPoints(double winPoints) { throw new NotImplementedException("issue 4"); }
		public bool CheckLevelUp() { throw new NotImplementedException("issue 4"); }
		public DateTime? GetDate(string key) { throw new NotImplementedException("issue 4"); }
		public void SetDate(string key, DateTime value) { throw new NotImplementedException("issue 4"); }
		public void EnsureSetup() { throw new NotImplementedException("issue 4"); }
		public void SetupNewUser() { throw new NotImplementedException("issue 4"); }
	}

}
