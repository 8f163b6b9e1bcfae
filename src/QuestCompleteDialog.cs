/*
 * Shows the reward panel for a finished quest and pays it out when the player presses Collect.
 * Open fills the title, description and reward texts, then tweens ProgVal from 0 to 1 over two
 * seconds, which fills the clipped bar and counts the progress text up to the quest's target. When
 * that tween ends, Flash jumps to 1 and fades back to 0 over one second while the stars and reward
 * texts appear, and only after the fade is the collect button shown. The collect handler relies on
 * curQuest and curAchievement set by Open, so Open must run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Engine;

public class QuestCompleteDialog : MonoBehaviour {
    public tk2dUIItem CollectButton;
    public tk2dTextMesh Title;
    public tk2dTextMesh RewardCredits;
    public tk2dTextMesh RewardExp;
    public tk2dTextMesh ProgText;
    public tk2dTextMesh DescriptionText;
    public tk2dClippedSprite ProgBar;
    public tk2dSprite star1;
    public tk2dSprite star2;
    public tk2dSprite star3;
    public tk2dSprite rewardBG1;
    public tk2dSprite rewardBG2;

    public bool IsOpen;

    /// <summary>
    /// Set by Open and read by the collect handler; null until Open has run.
    /// </summary>
    Quest curQuest;
    /// <summary>
    /// Cached from the quest so the ProgVal setter can scale the tween value; with a target of 500
    /// and ProgVal at 0.4 the text shows 200 of 500.
    /// </summary>
    double resourceTarget;
    Achievement curAchievement;

    public event Action OnClose;
    public event Action OnReward;

    void Start() {
        CollectButton.OnClick += CollectButton_OnClick;
    }

    void CollectButton_OnClick() {
        gameObject.SetActive(false);

        double credits = curQuest.RewardCredits;
        double expReward = curQuest.GetExpReward(UserManager.Instance.User);
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

        // OnReward listeners are notified here, before Collect, and again at the end after the
        // payout.
        if(OnReward != null) {
            OnReward.Invoke();
        }

        // The amount Collect returns is the one tracked as achievement inflow and logged as the
        // grant amount.
        double reward = curQuest.Collect(UserManager.Instance.User);
        UserManager.Instance.User.Stats.TrackInflow("achievements", reward);

        StatsManager.Instance.LogEvent("achievement_credit_grant", new Dictionary<string, object> {
            { "name", curQuest.Name },
            { "amount", reward.ToString() }
        });

        // Refreshes the achievement for the user once its quest has been collected.
        curAchievement.Update(UserManager.Instance.User);

        // IsOpen is cleared before OnClose fires, so close handlers already see the dialog as
        // closed.
        IsOpen = false;
        
        if(OnClose != null) {
            OnClose.Invoke();
        }
        if(OnReward != null) {
            OnReward.Invoke();
        }

        UserManager.Instance.RaiseQuestCompleteReminder();

        AdManager.Instance.TriggerAdHook("after_achievement_complete");
    }

    /// <summary>
    /// The precondition is that ach has a current quest for the user; curQuest and resourceTarget
    /// are set here and used later by Collect and ProgVal.
    /// </summary>
    public void Open(Achievement ach) {
        curAchievement = ach;
        curQuest = ach.CurrentQuest(UserManager.Instance.User);

        resourceTarget = curQuest.ResourceTarget;

        Title.text = curQuest.Title;
        Title.Commit();

        DescriptionText.text = curQuest.Description;
        DescriptionText.Commit();

        RewardCredits.text = Util.CreditFormat(curQuest.RewardCredits, false, false, Util.DecimalFormat.NoDecimals);
        RewardExp.text = Util.CreditFormat(curQuest.GetExpReward(UserManager.Instance.User), true, true, Util.DecimalFormat.NoDecimals);

        RewardCredits.Commit();
        RewardExp.Commit();

        // The reward texts stay hidden until the progress tween completes.
        RewardExp.gameObject.SetActive(false);
        RewardCredits.gameObject.SetActive(false);

        gameObject.SetActive(true);

        SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardAppear") as AudioClip);

        IsOpen = true;

        StatsManager.Instance.LogEvent("achievementComplete", new Dictionary<string, object> {
            { "achievementName", curQuest.Name },
            { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() },
            { "payerStatus", UserManager.Instance.User.Stats.PayerStatus.ToString() }
        });

        // All six sprites get the flash shader so that the _Amount value pushed by the Flash
        // setter affects each of them.
        Shader shader = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");
        star1.renderer.material.shader = shader;
        star2.renderer.material.shader = shader;
        star3.renderer.material.shader = shader;
        rewardBG1.renderer.material.shader = shader;
        rewardBG2.renderer.material.shader = shader;
        ProgBar.renderer.material.shader = shader;

        star1.gameObject.SetActive(false);
        star2.gameObject.SetActive(false);
        star3.gameObject.SetActive(false);
        CollectButton.gameObject.SetActive(false);

        // Goes through the Flash setter, so every sprite's flash amount is reset to 0 before the
        // animation starts.
        Flash = 0f;

        ProgVal = 0f;
        // questIndex is the quest's position among the achievement's sub-quests: 0 shows one star,
        // 1 shows two, 2 or more shows three; a quest not in the list gives -1 and still shows
        // star1.
        int questIndex = ach.SubQuests.IndexOf(curQuest);
        // HOTween finds ProgVal and Flash by their string names, so renaming either property
        // breaks these tweens.
        HOTween.To(this, 2f, new TweenParms().Prop("ProgVal", 1).Ease(EaseType.Linear).OnComplete(delegate() {
            Flash = 1f;
            star1.gameObject.SetActive(true);
            if(questIndex >= 1) {
                star2.gameObject.SetActive(true);
            }
            if(questIndex >= 2) {
                star3.gameObject.SetActive(true);
            }
            RewardExp.gameObject.SetActive(true);
            RewardCredits.gameObject.SetActive(true);

            // The collect button appears only after this one-second fade, so it cannot be pressed
            // mid-animation.
            HOTween.To(this, 1f, new TweenParms().Prop("Flash", 0f).OnComplete(delegate(){
                CollectButton.gameObject.SetActive(true);
            }));
        }));
    }

    float flash;
    /// <summary>
    /// Stores the value and pushes it to the _Amount shader float on every flashing sprite; Open
    /// sets their shader beforehand.
    /// </summary>
    public float Flash {
        get {
            return flash;
        }
        set {
            flash = value;
            star1.renderer.material.SetFloat("_Amount", value);
            star2.renderer.material.SetFloat("_Amount", value);
            star3.renderer.material.SetFloat("_Amount", value);
            rewardBG1.renderer.material.SetFloat("_Amount", value);
            rewardBG2.renderer.material.SetFloat("_Amount", value);
            ProgBar.renderer.material.SetFloat("_Amount", value);

        }
    }

    float progVal;
    /// <summary>
    /// The value is a 0 to 1 fraction: it sets the bar's clip width, so 0 hides the bar and 1 shows
    /// it whole, and rewrites the text as value times target over target.
    /// </summary>
    public float ProgVal {
        get {
            return progVal;
        }
        set {
            progVal = value;
            ProgBar.ClipRect = new Rect(0, 0, progVal, 1);
            ProgText.text = Util.CreditFormat(progVal * resourceTarget, false, false, Util.DecimalFormat.NoDecimals) + "/" + Util.CreditFormat(resourceTarget, false, false, Util.DecimalFormat.NoDecimals);
            ProgText.Commit();
        }
    }
}
