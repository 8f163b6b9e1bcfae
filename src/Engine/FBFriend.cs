using System;

namespace Engine
{
	/// <summary>
	/// A Facebook friend saved on the player, with the invite and install bounty bookkeeping of the
	/// viral rewards (InstallBounty names the BundleConfig gift paid when an invited friend installs).
	/// </summary>
	public class FBFriend
	{
		public string ID { get; set; }
		public string Name { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Gender { get; set; }
		public bool Installed { get; set; }
		public DateTime? LastInvite { get; set; }
		public string InstallBounty { get; set; }
		public bool CollectedInviteBounty { get; set; }
		public bool CollectedInstallBounty { get; set; }
	}

}
