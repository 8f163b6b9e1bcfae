// Stand-in for the Facebook requests behind FacebookManager: nobody is logged in, so a gift is not sent.
using UnityEngine;

public class FacebookManager
{
	private static FacebookManager instance;

	public static FacebookManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new FacebookManager();
			}
			return instance;
		}
	}

	public void SendGift(string objectId, string message, string[] userIds, string title, string data)
	{
		Debug.LogError("Facebook: gift " + objectId + " to " + userIds.Length + " friends not sent: nobody is logged in");
	}
}
