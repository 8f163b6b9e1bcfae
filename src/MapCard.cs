/*
 * Sets up one machine card in the lobby. On Start it looks up the machine's bundle for the current
 * user. It then either wires the play button or shows a lock with the required level. When play is
 * used, it raises OnPlayClicked carrying the machine name and load type. Download progress reaches
 * the bar two ways: AwaitDownload polls the asset bundle manager, while ShowDownloadProgress hands
 * in a loader whose request progress Update copies each frame until EndDownloadProgress clears it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MapCard : MonoBehaviour {

	public string MachineName;
	public string LoadType;

	public tk2dUIItem PlayButton;
	public tk2dSprite PlayButtonSprite;
	public tk2dUIProgressBar DownloadProgressBar;
	public tk2dTextMesh DescriptionText;
	public tk2dSprite HeaderSprite;
	public tk2dTextMesh LockedLevel;

	private AssetBundleLoader loader;

	public event EventHandler<MachineClickedEvent> OnPlayClicked;

	public void Start() {	
		DownloadProgressBar.gameObject.SetActive(false);
		var bundle = UserManager.Instance.User.LastBundleConfig.GetBundle(MachineName, UserManager.Instance.GetExperiment("Bundles"));
		if(bundle != null) {		
			// A card is playable when the bundle's level is at or below the user's level, so a
			// level-5 bundle opens at user level 5.
			if(bundle.Level <= UserManager.Instance.User.Level.LevelNum) {
				PlayButton.OnClick += PlayButton_OnClick;
				LockedLevel.gameObject.SetActive(false);
			}
			else {
				UnityEngine.Debug.Log("LEVEL: " + bundle.Level);
				Destroy(PlayButtonSprite.GetComponent<tk2dSpriteAnimator>());
				PlayButtonSprite.SetSprite("locked");
				LockedLevel.gameObject.SetActive(true);
				LockedLevel.text = bundle.Level.ToString();
				LockedLevel.Commit();
			}

			// A description starting with "#" is a layout marker rather than text, and the
			// description is hidden. "#" alone moves the header by -60, while "#25" moves it by
			// 25. Anything after "#" that is not a number makes int.Parse throw.
			if(HeaderSprite != null && DescriptionText != null && PlayButton != null && DescriptionText.text.StartsWith("#")) {
				int newY = -60;
				if(DescriptionText.text.Length > 1) {
					newY = int.Parse(DescriptionText.text.Substring(1));
				}

				HeaderSprite.transform.Translate(new Vector3(0, newY, 0));
				DescriptionText.gameObject.SetActive(false);
			}		
		}
		else {
			// With no bundle the click handler is never attached, so this card's button never
			// raises OnPlayClicked.
			PlayButtonSprite.SetSprite("lobby_100");
		}

	}

	public void ClearDownloadBar() {
		DownloadProgressBar.gameObject.SetActive(false);
		return;
	}

	public IEnumerator AwaitDownload() {
		DownloadProgressBar.gameObject.SetActive(true);
		while(!AssetBundleManager.Instance.IsMachineLoaded(MachineName)) {
			DownloadProgressBar.Value = AssetBundleManager.Instance.GetProgress(MachineName);
			yield return new WaitForSeconds(0.1f);
			// The failure flag is checked after each 0.1 second wait, so the bar stops updating on
			// the first poll that sees it.
			if(AssetBundleManager.Instance.PromotedDownloadFailure) {
				break;
			}
		}
		// Play is raised both when the machine has loaded and after a reported download failure.
		PlayButton_OnClick();
	}

	public void ShowDownloadProgress(AssetBundleLoader loader) {
		DownloadProgressBar.gameObject.SetActive(true);
		this.loader = loader;	
	}

	public void EndDownloadProgress() {
		DownloadProgressBar.gameObject.SetActive(false);
		loader = null;
		return;
	}

	public bool IsRemoteDownloading() {
		// True from ShowDownloadProgress until EndDownloadProgress.
		return (loader != null);
	}

	private void PlayButton_OnClick() {
		if (OnPlayClicked != null) OnPlayClicked(this, new MachineClickedEvent { MachineName = MachineName, LoadType = LoadType });
	}

	void Update() {
		if(loader == null || loader.m_WWW == null) { return; }
		if(DownloadProgressBar == null) { return; }
		DownloadProgressBar.Value = loader.m_WWW.progress;
	}


}

public class MachineClickedEvent : EventArgs {
	public string MachineName;
	public string LoadType;
}
