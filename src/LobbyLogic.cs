using System;
using System.Collections;
using UnityEngine;
using Engine;

/// <summary>
/// The lobby scene: the map with one card per machine. It is the lobby of the game state machine
/// while it is open; a card's play click opens that machine in the Slot scene, after downloading
/// it first when it is not built into the app.
/// </summary>
public class LobbyLogic : MonoBehaviour
{
	/// <summary>
	/// The lobby card art, set by PreLobbyLogic from the cached bundle or the copy in Resources.
	/// </summary>
	public static tk2dSpriteCollectionData LobbyCardData;

	/// <summary>
	/// Raised before the lobby scene loads again.
	/// </summary>
	public event Action ReloadLobby;

	public MapCard[] Cards;

	/// <summary>
	/// The lobby background bundle on the content server, or null for none.
	/// </summary>
	public LobbyConfig Background;

	void Start()
	{
		GameStateMachine.Instance.Lobby = this;
		GameStateMachine.Instance.TransitionTo(new LobbyGameState());

		foreach (MapCard card in Cards)
		{
			if (card.HeaderSprite != null)
				card.HeaderSprite.Collection = LobbyCardData;
			card.OnPlayClicked += Card_OnPlayClicked;
		}

		if (Background != null)
			StartCoroutine(LoadBackground());
	}

	/// <summary>
	/// A cached background is shown at once. One that had to be downloaded first reloads the lobby,
	/// which then finds it in the cache.
	/// </summary>
	IEnumerator LoadBackground()
	{
		LobbyLoader loader = new LobbyLoader(Background);
		bool wasCached = loader.IsCached();
		yield return StartCoroutine(loader.Load());
		if (loader.LobbyBG == null)
			yield break;

		if (!wasCached && loader.IsCached())
		{
			if (ReloadLobby != null)
				ReloadLobby();
			Application.LoadLevel("LobbyLoader");
		}
		else
		{
			GameObject bg = Instantiate(loader.LobbyBG) as GameObject;
			bg.transform.parent = transform;
			bg.SetActive(true);
		}
	}

	/// <summary>
	/// A machine that is not loaded yet is downloaded first while its card shows the progress; the
	/// card raises the click again when the download ends (see MapCard.AwaitDownload).
	/// </summary>
	void Card_OnPlayClicked(object sender, MachineClickedEvent e)
	{
		MapCard card = (MapCard)sender;
		if (!AssetBundleManager.Instance.IsMachineLoaded(e.MachineName))
		{
			if (!card.IsRemoteDownloading())
			{
				card.ShowDownloadProgress(AssetBundleManager.Instance.PromoteDownload(e.MachineName));
				StartCoroutine(card.AwaitDownload());
			}
			else if (AssetBundleManager.Instance.PromotedDownloadFailure)
			{
				card.EndDownloadProgress();
				Debug.LogError("Download of " + e.MachineName + " failed");
			}
			return;
		}
		card.EndDownloadProgress();

		HighRollerConfig highRoller = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.Find(c => c.Id == e.MachineName);
		LoadTarget target = new GameObject("LoadTarget").AddComponent<LoadTarget>();
		target.MachineName = e.MachineName;
		target.LoadType = e.LoadType;
		target.IsHighRoller = highRoller != null;
		Application.LoadLevel("Slot");
	}
}
