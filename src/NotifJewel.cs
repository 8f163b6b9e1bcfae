/*
 * Hides a notification marker while the user's stored date for DateTimeKey lies in the future.
 * Trigger pushes that date 5 to 8 days ahead and hides it.
 */
using UnityEngine;
using System;

public class NotifJewel : MonoBehaviour {

	public string DateTimeKey;

	// Use this for initialization
	void Start () {
		if(UserManager.Instance.User.Dates.ContainsKey(DateTimeKey)) {
			if(UserManager.Instance.User.Dates[DateTimeKey] > DateTime.UtcNow) {
				gameObject.SetActive(false);
			}
		}
	}

	public void Trigger() {
		UserManager.Instance.User.Dates[DateTimeKey] = DateTime.UtcNow.AddDays(UnityEngine.Random.Range(5f, 8f));

		gameObject.SetActive(false);
	}
}
