/*
 * Runs a "deal or no deal" style bonus screen. Start loads a binary config text asset, builds the
 * config, the bonus machine and a BonusStateMachine that is handed this view. Reset, SetOfferInfo,
 * SetCurrentOffer and CompleteBonus update the offer, tries and prompt texts and animate them.
 * Take and retry clicks, a delayed begin timer and the end of the completion animation are passed
 * out through the OnTakeDeal, OnPassDeal, OnBegin and OnComplete events. The ButtonsPressable
 * flag, set only by ToggleButtons, decides whether clicks reach those events.
 */
using System;
using System.IO;
using DataResources;
using Engine;
using Engine.Animation;
using Engine.Machines.SlotMachine;
using Assets.Scripts.Common.Mobile;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DealNoDealBonusView : ScreenBehavior, IBonusView, IDealOrNoDealBonusView
{
	public tk2dTextMesh OfferText;
	public tk2dTextMesh RemainingText;
	public tk2dTextMesh PromptText;
	public tk2dUIItem TakeButton;
	public tk2dUIItem RetryButton;
	public tk2dSprite TakeButtonSprite;
	public tk2dSprite RetryButtonSprite;
	public string MachineName;
	public string ConfigName;

	public GameLogic GameLogic;

	public GameObject ResultPrefab;

	public event System.Action OnTakeDeal;
	public event System.Action OnPassDeal;
	public event System.Action OnBegin;
	public event System.Action OnComplete;

	private DealNoDealConfig Config;
	private DealNoDealBonusMachine Machine;
	private bool ButtonsPressable;

	private int Tries;

	private double Low;
	private double High;

	// Use this for initialization
	void Start()
	{

		int e3 = UserManager.Instance.GetExperiment("E3");
		TextAsset configAsset;

		// An E3 experiment value of 1 or 3 loads the asset named ConfigName plus "_b"; any other
		// value loads ConfigName itself. In both cases the latest slot loader's bundle is used
		// when one exists, and Resources otherwise.
		if(e3 == 1 || e3 == 3)
		{
			if (SlotLoader.LatestLoader != null)
			{
				configAsset = SlotLoader.LatestLoader.Bundle.Load(this.ConfigName+ "_b") as TextAsset;
			}
			else
			{
				configAsset = Resources.Load(this.ConfigName+ "_b") as TextAsset;
			}
		}
		else
		{
			if (SlotLoader.LatestLoader != null)
			{
				configAsset = SlotLoader.LatestLoader.Bundle.Load(this.ConfigName) as TextAsset;
			}
			else
			{
				configAsset = Resources.Load(this.ConfigName) as TextAsset;
			}
		}

		// The asset must exist under the chosen name, or configAsset.bytes throws here and no
		// state machine is created.
		Stream stream = new MemoryStream(configAsset.bytes);

		Config = new DealNoDealConfig(stream);
		Machine = new DealNoDealBonusMachine(Config);
		// StateMachine is not declared in this class; it is built with this view and the GameLogic
		// field as they stand when Start runs.
		StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, this.GameLogic);

		// Handlers are attached once, in Start, so each click raises at most one event.
		TakeButton.OnClick += new System.Action(TakeButton_OnClick);
		RetryButton.OnClick += new System.Action(RetryButton_OnClick);
	}

	private void Begin()
	{
		if (OnBegin != null)
			OnBegin();
	}

	void RetryButton_OnClick()
	{
		// Clicks are dropped while ButtonsPressable is false, which covers the time after Reset
		// and SetOfferInfo and the whole offer roll in AnimateNewOffer.
		if (ButtonsPressable && OnPassDeal != null)
			OnPassDeal();
	}

	void TakeButton_OnClick()
	{
		if (ButtonsPressable && OnTakeDeal != null)
			OnTakeDeal();
	}

	/// <summary>
	/// A low of 0 or less becomes 1.0, so a call with low 0 and high 500 makes later rolls show
	/// values between 1 and 500. The tries argument is not stored here; Tries is set through
	/// UpdateTries. Begin is called after 2 seconds through Unity's Invoke by method name, so
	/// renaming Begin silently stops OnBegin.
	/// </summary>
	public void SetOfferInfo(double low, double high, int tries)
	{
		Low = low;

		if (Low <= 0)
			Low = 1.0;

		High = high;

		Invoke("Begin", 2);
		ToggleButtons(false, true);
		
	}

	public void SetCurrentOffer(double value, int tries)
	{
		// Tries is updated before the coroutine starts because AnimateNewOffer reads it to decide
		// whether the retry button is shown.
		UpdateTries(tries);

		StartCoroutine(AnimateNewOffer(value));
	}

	void ToggleButtons(bool active, bool retryActive)
	{

		if (active)
		{
			ButtonsPressable = true;
			TakeButtonSprite.color = new Color(1, 1, 1);
			RetryButtonSprite.color = new Color(1, 1, 1);
            RetryButton.enabled = true;
            TakeButton.enabled = true;
		}
		else
		{
			ButtonsPressable = false;
			TakeButtonSprite.color = new Color(1, 1, 1, 0.5f);
			RetryButtonSprite.color = new Color(1, 1, 1, 0.5f);
            RetryButton.enabled = false;
            TakeButton.enabled = false;
		}

		if (retryActive)
		{
			RetryButton.gameObject.SetActive(true);
		}
		else
		{
			RetryButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows 20 random values between Low and High before the real one. The delays are ten of 0.1
	/// s, five of 0.3 s, then 0.3, 0.4, 0.5, 0.6 and 0.7 s, so the roll takes 5 s. The buttons come
	/// back 0.5 s after the final value appears.
	/// </summary>
	public IEnumerator AnimateNewOffer(double value)
	{
		// The retry button stays visible only while Tries is above zero, so when no tries remain
		// only the take button is offered.
		ToggleButtons(false, Tries > 0);
		for (var i = 0; i < 20; i++)
		{
			//Music play credit roll
	        SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditRollSingle") as AudioClip);
			OfferText.text = Util.CreditFormat(UnityEngine.Random.Range((float)Low,(float)High), false, false, Util.DecimalFormat.NoDecimals);
			OfferText.Commit();

			if (i < 10)
				yield return new WaitForSeconds(0.1f);
			else if (i < 15)
				yield return new WaitForSeconds(0.3f);
			else
				yield return new WaitForSeconds(0.3f + ((i-15) * 0.1f));
		}
		SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardAppear") as AudioClip);
		OfferText.text = Util.CreditFormat(value, false, false, Util.DecimalFormat.NoDecimals);
		// Values above 1,000,000 use scale 40 instead of 60, so longer numbers take less room.
		if(value > 1000000)
			OfferText.scale = new Vector3(40,40,40);
		else
			OfferText.scale = new Vector3(60,60,60);
		OfferText.Commit();

		yield return new WaitForSeconds(0.5f);
		ToggleButtons(true, Tries > 0);
	}

	public void UpdateTries(int tries)
	{
		Tries = tries;

		if (tries > 0)
		{
			RemainingText.text = "You have " + tries + " tries left...";
		}
		else
		{
			RemainingText.text = string.Empty;
		}

		RemainingText.Commit();

	}

	public void CompleteBonus(double amount)
	{
        StartCoroutine(CompletionAnimation(amount));
	}

	public IEnumerator CompletionAnimation(double amount)
	{	
		// Config.Name is read here, so Start must have loaded the config before a bonus completes.
		StatsManager.Instance.LogEvent("Bonus_" + Config.Name + "_DND_Complete", new Dictionary<string, object>() {
            { "TriesRemaining", Tries.ToString() },
        });

		// Background audio is ducked for 5 plus the value returned by playing the summary clip.
		GameLogic.DuckBGAudio(5f + SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardSummaryDialog") as AudioClip));
		// Eight yoyo loops of 0.5 s pulse the offer text for 4 s, while RaiseComplete fires after
		// only 2 s.
		var tween = Holoville.HOTween.HOTween.To(OfferText.transform,.5f,new Holoville.HOTween.TweenParms().Prop("localScale",new Vector3(1.5f,1.5f,1.5f)).Loops(8));
		tween.loopType = Holoville.HOTween.LoopType.Yoyo;
		yield return new WaitForSeconds(2f);
		RaiseComplete();
	}

	void RaiseComplete()
	{
		if (OnComplete != null)
			OnComplete();
	}

	public void Reset()
	{
		// Both the max and min offers come from the machine and the user's current bet. Tries are
		// reset to the config's NumPicks, and the buttons stay disabled until the first offer has
		// finished animating.
		var maxOffer = Machine.MaxOffer(UserManager.Instance.User.BetAmount);
		OfferText.text = Util.CreditFormat(maxOffer, false, false, Util.DecimalFormat.NoDecimals);
		OfferText.Commit();
		UpdateTries(Machine.Config.NumPicks);
		var minOffer = Machine.MinOffer(UserManager.Instance.User.BetAmount);
		PromptText.text = "Win between " + Util.CreditFormat(minOffer, false, false, Util.DecimalFormat.NoDecimals) + " and " + Util.CreditFormat(maxOffer, false, false, Util.DecimalFormat.NoDecimals);
		PromptText.Commit();
		ToggleButtons(false, true);


	}
}
