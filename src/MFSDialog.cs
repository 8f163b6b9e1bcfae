/*
 * Lets the player pick Facebook friends to send a gift to. Populate drops friends whose IDs are
 * already in SentRequests and lays out up to 50 of the rest, in random order, as a two-column grid
 * of checkbox cells. Checkbox toggles keep SelectedFriends in step and enable the send button only
 * while something is selected. Send and Send All record the recipients in SentRequests, send the
 * gift from the first configured gift if one was loaded, and then repopulate so those friends drop
 * out.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Engine;

public class MFSDialog : MonoBehaviour 
{
	public tk2dTextMesh Title;
	public tk2dTextMesh Description;
	
	public tk2dUIScrollableArea ScrollArea;
	
	public GameObject NoFriendsDisplay;
	
	public tk2dUIItem SendButton;
	public tk2dUIItem SendAllButton;
	public tk2dUIItem CloseButton;

	public FBFriendCell FriendCellPrefab;

	private List<FBFriendCell> FriendCells;
	private List<FBUser> SelectedFriends;
	private List<FBUser> AllFriends;
	
	private OpenGraphGift GiftConfig;
	
	/// <summary>
	/// Static, so it is shared by every instance and filters friends for as long as the program
	/// runs.
	/// </summary>
	public static HashSet<string> SentRequests = new HashSet<string>();
	
	void Start () 
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick += CloseButton_OnClick;
		}
		
		if (SendButton != null)
		{
			SendButton.OnClick += SendButton_OnClick;
		}
		
		if (SendAllButton != null)
		{
			SendAllButton.OnClick += SendAllButton_OnClick;
		}
		
		// If no config is found, GiftConfig stays null; sends are then skipped, but the IDs are
		// still recorded as sent.
		FacebookGiftConfig giftConfig = PlatformConstants.GetConfig<FacebookGiftConfig>();
		if(giftConfig != null) {
			GiftConfig = giftConfig.Gifts[0];
		}
	}
	
	void SendAllButton_OnClick ()
	{
		// Uses the displayed cells, at most 50, rather than all remaining friends.
		var friends = FriendCells.Select(c => c.User);
		string[] userIds = friends.Select(u => u.Id).ToArray();
		foreach(string userID in userIds) {
			SentRequests.Add(userID);
		}
		if(GiftConfig != null) {
			FacebookManager.Instance.SendGift(GiftConfig.ObjectId, GiftConfig.Message, userIds, GiftConfig.Title, GiftConfig.Data);
		}
			
		Populate(AllFriends);
	}

	void SendButton_OnClick()
	{
		// With nothing selected, the click does nothing.
		if (SelectedFriends.Count == 0) return;
		
		string[] userIds = SelectedFriends.Select(u => u.Id).ToArray();
		foreach(string userID in userIds) {
			SentRequests.Add(userID);
		}
		if(GiftConfig != null) {
			
			StatsManager.Instance.LogEvent("FacebookGiftReciprocated", new Dictionary<string, object>() { { "id", GiftConfig.ObjectId }, { "amount", userIds.Length } }, false, 0L, false, 0d, StatTarget.All);
			
			FacebookManager.Instance.SendGift(GiftConfig.ObjectId, GiftConfig.Message, userIds, GiftConfig.Title, GiftConfig.Data);
		}
			
		Populate(AllFriends);
	}
	
	void CloseButton_OnClick ()
	{
		gameObject.SetActive(false);
	}
	
	void OnDestroy()
	{
		if (CloseButton != null)
		{
			CloseButton.OnClick -= CloseButton_OnClick;
		}
	}
	
	/// <summary>
	/// Returns before resetting the selection when there is no container. Otherwise it empties the
	/// selection, destroys the cells and unhooks toggles from the old cells.
	/// </summary>
	private void ClearContent()
	{
		if (ScrollArea == null) return;
		if (ScrollArea.contentContainer == null) return;
		
		SelectedFriends = new List<FBUser>();
		for (int i=0; i < ScrollArea.contentContainer.transform.childCount; i++)
		{
			Destroy(ScrollArea.contentContainer.transform.GetChild(i).gameObject);
		}
		// Destroy waits for the end of the frame; detached now, the old cells are not measured
		// with the new ones.
		ScrollArea.contentContainer.transform.DetachChildren();
		
		if (FriendCells != null)
		{
			foreach (FBFriendCell cell in FriendCells)
			{
				if (cell.Checkbox != null)
				{
					cell.Checkbox.OnToggle -= Checkbox_OnToggle;
				}
			}
		}
	}
	
	public void Populate(List<FBUser> allUsers)
	{
		ClearContent();
		EnableSendButton(false);
		
		if (FriendCellPrefab == null)
		{
			Debug.LogError("No FriendCellPrefab assigned in MFSDialog");
			return;
		}
		if (ScrollArea == null || ScrollArea.contentContainer == null)
		{
			Debug.LogError("No content container in scroll area in MFSDialog");
			return;
		}

		// IDs sent earlier are removed here, which is why the send handlers repopulate after
		// sending.
		AllFriends = allUsers.Where(u => !SentRequests.Contains(u.Id)).ToList();
				
		if (AllFriends.Count == 0)
		{
			if (NoFriendsDisplay != null)
			{
				NoFriendsDisplay.SetActive(true);
			}
			if (SendButton != null)
			{
				SendButton.gameObject.SetActive(false);
			}
			if (SendAllButton != null)
			{
				SendAllButton.gameObject.SetActive(false);
			}
			return;
		}
		
		// Sorting by a random key shuffles the list; at most 50 friends are shown.
		FBUser[] users = AllFriends.OrderBy(u => Random.value).Take(50).ToArray();
		
		FriendCells = new List<FBFriendCell>();
				
		FBUser user = null;
		for (int i=0; i < users.Length; i++)
		{
			user = users[i];
			
			var userCell = Instantiate(FriendCellPrefab, Vector3.zero, Quaternion.identity) as FBFriendCell;
			userCell.Populate(user);
			
			userCell.transform.parent = ScrollArea.contentContainer.transform;
			// Two columns, 265 apart, with rows 60 apart starting at -30; for example, i=5 gives
			// column 1 and row 2, at (265,-150).
			var column = i % 2;
			var row = i / 2;
			userCell.transform.localPosition = new Vector3(column * 265, row * -60 - 30);
			
			if (userCell.Checkbox != null)
			{
				userCell.Checkbox.OnToggle += Checkbox_OnToggle;
			}
			
			FriendCells.Add(userCell);
		}
		
		// The measured length is shortened by 60 units before it is used.
		ScrollArea.ContentLength = ScrollArea.MeasureContentLength() - 60;
	}

	private void Checkbox_OnToggle (tk2dUIToggleButton checkbox)
	{
		// A toggle from a checkbox that is not in the current cells is ignored.
		var cell = FriendCells.FirstOrDefault(c => c.Checkbox == checkbox);
		if (cell == null) return;
		
		if (checkbox.IsOn)
		{
			SelectedFriends.Add(cell.User);
		}
		else
		{
			SelectedFriends.Remove(cell.User);
		}
		
		EnableSendButton(SelectedFriends.Count > 0);
	}
	
	private void EnableSendButton(bool enable)
	{
		string spriteName = enable ? "button_send" : "button_send_inactive";
		// Disabling the collider stops clicks, and the sprite swap shows the inactive look.
		SendButton.collider.enabled = enable;
		
		tk2dSprite sprite = SendButton.GetComponent<tk2dSprite>();
		if (sprite) {
			sprite.SetSprite(spriteName);
		}
	}
}
