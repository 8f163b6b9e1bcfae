/*
 * Shows the level-up reward popup. DisplayLevelUp activates the dialog, resets its button layout,
 * picks the reward image and text from the level's DialogType, writes the level number, then
 * starts HOTween entry animations and a sound. The OK button fires the "after_level_up" ad hook,
 * raises OnComplete and hides the dialog. The go-to-machine button hides the dialog and raises
 * OnGotoNewMachine.
 */
using System;

using UnityEngine;
using Holoville.HOTween;

using Engine;

public class LevelUpDialog : MonoBehaviour {
	public tk2dSprite RewardImage;
	public tk2dTextMesh RewardText;
	
	public tk2dTextMesh LevelText;
	
	public tk2dUIItem OKButton;
	public tk2dUIItem GotoMachineButton;

	public tk2dSprite FlairTL;
	public tk2dSprite FlairTR;
	public tk2dSprite FlairBL;
	public tk2dSprite FlairBR;

	public event EventHandler OnComplete;
	public event EventHandler OnGotoMap;
	public event Action OnGotoNewMachine;

	// Use this for initialization
	void Start () {
		OKButton.OnClick += OKButton_OnClick;
		GotoMachineButton.OnClick += GotoMachineButton_OnClick;
	}

	void GotoMachineButton_OnClick() {
        gameObject.SetActive(false);
		if(OnGotoNewMachine != null) {
			OnGotoNewMachine.Invoke();
		}
	}
	
	void OKButton_OnClick()
	{
		AdManager.Instance.TriggerAdHook("after_level_up");

		if(OnComplete != null) {
			OnComplete(this, EventArgs.Empty);
		}

		gameObject.SetActive(false);
	}
	
	public void DisplayLevelUp(Level newLevel)
	{
        gameObject.SetActive(true);
        
        // The layout is reset on every display, because an earlier NewMachine display may have
        // shown this button and moved OK.
        GotoMachineButton.gameObject.SetActive(false);
        Vector3 pos = OKButton.transform.localPosition;
        pos.x = -4.153309f;
        OKButton.transform.localPosition = pos;

		// if the level prize is a new machine and the experiment says it's not, use credts
		string currentRewardType = newLevel.DialogType;
		// A NewMachine reward falls back to Credits when the bundle list for the "Bundles"
		// experiment has no bundle at this level, or that bundle is "ComingSoon".
		if(newLevel.DialogType == "NewMachine") {
			BundleDescription unlockedBundle = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
												.Find(m => m.Level == newLevel.LevelNum);
			if(unlockedBundle == null || unlockedBundle.Name == "ComingSoon") {
				currentRewardType = "Credits";
			}
		}

        // A type matching no case leaves the image and text from the previous display.
        switch (currentRewardType)
        {
			case "Credits":
				RewardImage.SetSprite("levelup_imageCredits");
				RewardText.text = "You have received\r\n" + newLevel.CreditGrant + " Credits!";
				break;	
			case "Bet":
				RewardImage.SetSprite("levelup_imageMaxbet");
				RewardText.text = "Your Maximum bet\r\namount has increased!";
				break;
			case "XP":
				RewardImage.SetSprite("levelup_imageDiamond");
				RewardText.text = "Your bets will now\r\nyield more diamonds!";
				break;
			case "DailyBonus":
				RewardImage.SetSprite("levelup_imageCredits");
				RewardText.text = "Your Daily Bonus\r\nis now " + newLevel.DailyBonus + " Credits!";
				break;
			case "NewMachine":
				RewardImage.SetSprite("levelup_imageNewmachine");
				RewardText.text = "You have unlocked\r\na new slot machine!";
                // When the unlocked bundle is found, the go-to button is shown and OK moves left
                // so the two share the row.
                if (UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles")).Find(m => m.Level == newLevel.LevelNum) != null)
                {
                    GotoMachineButton.gameObject.SetActive(true);
                    pos.x = -83.33565f;
                    OKButton.transform.localPosition = pos;
                }
				break;
        }

		RewardText.Commit();

		LevelText.text = "Level " + newLevel.LevelNum;
		LevelText.Commit();
		
		// HOTween.From animates from the given values to the current ones. The flairs slide in
		// after 0.7 or 0.9 seconds, the reward image grows from 0.3 scale after 0.5 seconds, and
		// the whole dialog bounces up from 0.3 scale over 1 second.
		HOTween.From(FlairTL.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-91.54235f ,12.71515f ,7.016357f)).Delay(0.7f));
		HOTween.From(FlairBL.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-133.8969f ,-21.07611f,3.7f)).Delay(0.9f));
		HOTween.From(FlairTR.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(88.20316f  ,12.71515f ,7.016357f)).Delay(0.7f));
		HOTween.From(FlairBR.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(136.4521f  ,-21.07611f,3.7f)).Delay(0.9f));
		
		HOTween.From(RewardImage.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).Delay(0.5f).Ease(EaseType.EaseOutBounce));
		HOTween.From(transform, 1f, new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).Ease(EaseType.EaseOutBounce));
		
  	  	SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip, 1f, 0.0f, -1f);
	}
}
