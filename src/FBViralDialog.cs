/*
 * Runs a Facebook "earn credits" panel with three reward buttons: log in, like, and invite
 * friends. Open fills the reward labels from the user's last bundle config, sets each button's
 * sprite and clickability from the login, like and invite status, shows Content and logs a view
 * event. The like status is checked asynchronously through CheckLike, both on Open and when the
 * app resumes while the panel is visible. Each check refreshes the buttons and may show a reward
 * flyup. The flyup helpers spawn floating text at the rewarded button, play a roll-up sound and
 * raise OnCreditGrant. Close hides Content and raises OnClose.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Engine;

public class FBViralDialog : MonoBehaviour {
	public tk2dUIItem LogInButton;
	public tk2dUIItem LikeButton;
	public tk2dUIItem InviteButton;
	public tk2dUIItem CloseButton;

	public tk2dClippedSprite InviteProgress;

	public event Action OnClose;
	public event Action OnCreditGrant;

	public tk2dTextMesh FriendRewardAmount;
	public tk2dTextMesh FriendIndividualAmount;
	public tk2dTextMesh LogInRewardAmount;
	public tk2dTextMesh LikeRewardAmount;

	public GameObject Content;

	public FlyupText FlyupTextPrefab;

	/// <summary>
	/// Null until Instance_OnFBFriendsUpdated first assigns it from GetValidInviteFriends; its
	/// Count decides whether the invite button stays usable.
	/// </summary>
	private List<FBFriend> InviteTargets = null;

	/// <summary>
	/// Each state maps in SetButtonToState to one sprite; LogInRequired and Done also make the
	/// button unclickable.
	/// </summary>
	private enum FBViralButtonState {
		LogInRequired,
		Done,
		LogIn,
		Like,
		Invite
	}

	// Use this for initialization
	void Start () {
		CloseButton.OnClick += CloseButton_OnClick;
	}

	void CloseButton_OnClick()
	{
		Close();
	}

	private void InviteChain() {
		InviteButton.enabled = false;

		if(UserManager.Instance.GetExperiment("FBInvite") == 1) {
		}
		else if(UserManager.Instance.GetExperiment("FBInvite") == 2) {
		}
	}

	/// <summary>
	/// Re-enables the invite button and refreshes the invite targets. When at least one invite went
	/// out, it adds the count to the "Invites_Sent" quest resource and chains again if friends
	/// remain. For example, count 3 with 2 targets left chains, while count 0 does neither.
	/// </summary>
	public void InviteCallback(int count, double reward) {
		InviteButton.enabled = true;

		// Must run before the Count check below, since it reassigns InviteTargets.
		Instance_OnFBFriendsUpdated();

		if(count > 0) {
			UserManager.Instance.SetQuestResource("Invites_Sent", count, true);
		}
		if(count > 0 && InviteTargets.Count > 0) {
			InviteChain();
		}
		
		// Called whatever the count; a reward of 0 or less shows nothing.
		ShowInviteReward(reward);
	}

	private void GrantLoginReward() {
		double reward = UserManager.Instance.GrantLoginReward();
		if(reward > 0) {
		    FlyupText flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
		    flyup.SmallMode = true;
		    flyup.Fire("+" + reward + " Credits", LogInButton.transform.position + new Vector3(0,0,-1));
  	  		SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1f, 0.0f, -1f);
		    if(OnCreditGrant != null) OnCreditGrant();
		}
	}

	/// <summary>
	/// An amount of 0 or less shows nothing and raises no event, so the CheckLike callbacks can
	/// call this unconditionally.
	/// </summary>
	private void ShowLikeReward(double amount) {
		if(amount > 0) {
		    FlyupText flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
		    flyup.SmallMode = true;
		    flyup.Fire("+" + amount + " Credits", LikeButton.transform.position + new Vector3(0,0,-1));
  	  		SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1f, 0.0f, -1f);
		    if(OnCreditGrant != null) OnCreditGrant();
		}
	}
	
	private void ShowInviteReward(double amount) {
		if(amount > 0) {
		    FlyupText flyup = Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity) as FlyupText;
		    flyup.SmallMode = true;
		    flyup.Fire("+" + amount + " Credits", InviteButton.transform.position + new Vector3(0,0,-1));
  	  		SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1f, 0.0f, -1f);
		    if(OnCreditGrant != null) OnCreditGrant();
		}
	}

	/// <summary>
	/// Invite stays available only while valid friends remain and InviteBountyTotal is under 50000.
	/// For example, 3 friends at 49000 gives Invite; no friends, or 50000 reached, gives Done and a
	/// disabled button.
	/// </summary>
	private void Instance_OnFBFriendsUpdated () {
		InviteTargets = UserManager.Instance.GetValidInviteFriends();
		
		if(InviteTargets.Count > 0 && UserManager.Instance.User.GetResource("InviteBountyTotal").Count < 50000) {
			SetButtonToState(InviteButton, FBViralButtonState.Invite);
		}
		else {
			SetButtonToState(InviteButton, FBViralButtonState.Done);
		}
	}
	
	public void Open() {
		// Experiment value 2 advertises the per-friend InstallBounty, anything else the
		// per-invitation InviteBounty. The headline figure is that gift times 1000, so a gift of
		// 50 shows 50000.
		if(UserManager.Instance.GetExperiment("FBInvite") == 2) {
			FriendRewardAmount.text = (UserManager.Instance.User.LastBundleConfig.GetGift("InstallBounty").Count * 1000).CreditFormat(false, false, Util.DecimalFormat.NoDecimals);
			FriendIndividualAmount.text = "(Earn " + (UserManager.Instance.User.LastBundleConfig.GetGift("InstallBounty").Count).CreditFormat(false, false, Util.DecimalFormat.NoDecimals) + " credits per friend)";
		}
		else {
			FriendRewardAmount.text = (UserManager.Instance.User.LastBundleConfig.GetGift("InviteBounty").Count * 1000).CreditFormat(false, false, Util.DecimalFormat.NoDecimals);
			FriendIndividualAmount.text = "(Earn " + (UserManager.Instance.User.LastBundleConfig.GetGift("InviteBounty").Count).CreditFormat(false, false, Util.DecimalFormat.NoDecimals) + " credits per invitation)";
		}
		LikeRewardAmount.text = (UserManager.Instance.User.LastBundleConfig.GetGift("LikeReward").Count).CreditFormat(false, false, Util.DecimalFormat.NoDecimals);
		LogInRewardAmount.text = (UserManager.Instance.User.LastBundleConfig.GetGift("FBLoginReward").Count).CreditFormat(false, false, Util.DecimalFormat.NoDecimals);

		// Text meshes only rebuild their geometry on Commit, so the new strings appear only after
		// these calls.
		LikeRewardAmount.Commit();
		LogInRewardAmount.Commit();
		FriendRewardAmount.Commit();
		FriendIndividualAmount.Commit();
			
		// The result arrives later; the UpdateBlocks call below sets the buttons at once, and this
		// callback refreshes them again with the checked status.
		UserManager.Instance.CheckLike((result, amount) => {
			UpdateBlocks();
			
			ShowLikeReward(amount);
		});
		
		UpdateBlocks();
		
		Content.SetActive(true);

		StatsManager.Instance.LogEvent("fbEarnCreditsDialogView", new Dictionary<string, object>() { {"playerLevel", UserManager.Instance.User.Level.LevelNum.ToString()} }, false, 0L, true, 0d, StatTarget.All);
	}
	
	public void Close() {
		Content.SetActive(false);
		
		if(OnClose != null) OnClose.Invoke();
	}
	
	/// <summary>
	/// When logged in, the login button is Done and Like is Done once LikeRewardGranted reaches 1;
	/// the invite state comes from the friend check. When logged out, all three buttons stay
	/// clickable with their action sprites.
	/// </summary>
	private void UpdateBlocks() {
		if(FB.IsLoggedIn) {
			SetButtonToState(LogInButton, FBViralButtonState.Done);
			
			if(UserManager.Instance.User.GetResource("LikeRewardGranted").Count >= 1) {
				SetButtonToState(LikeButton, FBViralButtonState.Done);
			}
			else {
				SetButtonToState(LikeButton, FBViralButtonState.Like);
			}
			
			Instance_OnFBFriendsUpdated();
		}
		else {
			SetButtonToState(LikeButton, FBViralButtonState.Like);
			SetButtonToState(InviteButton, FBViralButtonState.Invite);
			SetButtonToState(LogInButton, FBViralButtonState.LogIn);
		}
	}
	
	/// <summary>
	/// pauseStatus is false on resume, so the like status is re-checked only when returning to a
	/// visible panel.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus) {
		if (Content.activeInHierarchy && !pauseStatus)
		{
			UserManager.Instance.CheckLike((result, amount) => {
				UpdateBlocks();
				
				ShowLikeReward(amount);
			});
		}
	}
	
	private void SetButtonToState(tk2dUIItem button, FBViralButtonState state) {
		tk2dSprite sprite = button.GetComponent<tk2dSprite>();
		// Enabling first means every state that does not disable the button leaves it clickable,
		// undoing an earlier Done.
		button.enabled = true;
		
		switch(state) {
		case FBViralButtonState.LogInRequired:
			sprite.SetSprite("loginfirst");
			button.enabled = false;
			break;
		case FBViralButtonState.Done:
			sprite.SetSprite("done");
			button.enabled = false;
			break;
		case FBViralButtonState.Like:
			sprite.SetSprite("like");
			break;
		case FBViralButtonState.LogIn:
			sprite.SetSprite("facebookconnect");
			break;
		case FBViralButtonState.Invite:
			sprite.SetSprite("invitefriends");
			break;
		}
	}
}
