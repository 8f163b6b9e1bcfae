/*
 * Drives the slot machine HUD: it shows credits, bet, win and board-win numbers with HOTween
 * roll-ups, opens and closes dialogs, and passes button presses and dialog results to listeners
 * through its events. Start wires handlers onto the dialogs and UserManager. Most of those
 * handlers refresh credits from the user record and set Modal, whose setter shows or hides ModalBG
 * and moves it in depth. Completed quests wait in a queue, and one dialog opens at a time as each
 * one closes. A board-win display runs as a sequence that ends by adding its value into the Win
 * total, while coroutines time the bet reminder, the return of screen sleep and reward downloads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using Engine.Payouts;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using Holoville.HOTween.Core;
using Engine;

/// <summary>
/// Read by the Modal setter: Off and Blocked hide ModalBG, while Dialog, UI and Machine show it,
/// each at its own depth.
/// </summary>
public enum ModalMode
{
	Off,
	Dialog,
	UI,
	Machine,
	Blocked
}

public class UILogic : MonoBehaviour {

	public event Action OnShakeScreen;
	public event Action OnDisplayingHelp;
	public event Action<float> OnMusicPlayed;
	public event Action OnDoubleOrNothing;
	public event Action OnDialogBlockComplete;
	public event Action OnQuestCompleteDialogOpen;
	public event Action<string> OnRewardRedeemed;
	public event Action OnUIMenuClicked;
	public event Action OnUIQuestsClicked;
	public event Action OnUISpin_Down;
	public event Action OnUISpin_Up;
	public event Action OnUISpin;
	public event Action OnUIAddBet;
	public event Action OnUISubBet;
	public event Action OnUITransitionConfirm;
	/// <summary>
	/// Unlike the Action events, this one is raised with this and EventArgs.Empty. It fires from
	/// Escape, from the menu's Map action, and after a level-up when no bundle matches.
	/// </summary>
	public event EventHandler OnGotoLobby;	
	public event Action OnSoundSettingsChanged;
	public event Action OnLevelUpDialogClosed;
	/// <summary>
	/// Arguments are the machine id or bundle name, a load type and a high-roller flag.
	/// </summary>
	public event Action<string, string, bool> OnJumpToMachine;
	/// <summary>
	/// Switched on and off as a group by ActivateUI and DeactivateUI.
	/// </summary>
	public GameObject[] SlotUI;
	public GameObject ModalBG;

	public tk2dUIItem MoreGamesButton;
	public tk2dUIItem DoubleOrNothingButton;
	public tk2dUIItem WatchToEarnButton;

	public tk2dTextMesh CreditDisplay;
	public tk2dTextMesh BetDisplay;
	public tk2dTextMesh WinDisplay;
	public tk2dTextMesh NotifDisplay;
	public tk2dTextMesh LargeNotifDisplay;
	
	public tk2dTextMesh BoardWinDisplay;
	public tk2dFontData BigWinFont;
	public tk2dFontData NormalWinFont;

	public GameObject TransitionDialog;

	public LevelUpDialog LevelUpDialog;
	public GenericTextDialog GenericTextDialog;
	public GameObject FreeSpinSummaryDialog;
	public MenuDialog MenuDialog;
	public OutOfCreditsDialog OutOfCreditsDialog;
	public BigWin BigWin;
	public GameObject BetReminderDialog;
	public tk2dTextMesh BetReminderAmount;

	public HelpDialog HelpDialog;
	public PurchaseDialog PurchaseDialog;
	public RateAppFlow RateAppFlow;
	public QuestDialog QuestDialog;
	public QuestCompleteDialog QuestCompleteDialog;
	public WatchToEarnDialog WatchToEarnDialog;
	public RedeemedCreditsDialog RedeemedCreditsDialog;
	public UserModNotif UserModNotif;
	public AchievementDialog AchievementsDialog;
	public AchievementInfoDialog AchievementInfoDialog;

	public tk2dSprite MachineHUD;
	public tk2dUIItem AchievementButton;
	public tk2dTextMesh FireText;
	public tk2dTextMesh WaterText;
	public tk2dTextMesh LightningText;
	public GameObject AchievementUI;

	public LevelUI LevelUI;

	public DooberEmitter SpinDooberEmitter;

	public tk2dSprite SpinButtonArt;
	public tk2dTextMesh SpinButtonText;
	public tk2dUIItem BetAddButton;
	public tk2dUIItem BetSubtractButton;

	public Camera FlipCamera;
	public Camera Camera;

	public Shader FlashingShader;
	public Shader NormalShader;

	/// <summary>
	/// Achievements waiting for QuestCompleteDialog. The head is opened and then removed, and an
	/// achievement already queued is not added again.
	/// </summary>
	public List<Achievement> QuestCompletionDialogQueue;

	/// <summary>
	/// These tween handles are kept so that a new roll-up, pulse or board display can kill or
	/// complete the running one before starting its own.
	/// </summary>
	private Tweener CreditTween;
	private Sequence WinTween;
	private Sequence BoardWinTween;
	private Tweener BoardWinCountTween;
	private Sequence BigWinTween;

	/// <summary>
	/// Backing fields for the Credits, BoardWin and Win properties, whose setters also write the
	/// text meshes.
	/// </summary>
	private double credits;
	private double boardWin;
	private double win;

	private ModalMode modal;

	// Use this for initialization
	void Start () {
		// The flip camera gets orthographic transparency sorting and starts disabled.
		FlipCamera.transparencySortMode = TransparencySortMode.Orthographic;
		FlipCamera.gameObject.SetActive(false);

		MenuDialog.OnClick += MenuDialog_OnClick;
		MenuDialog.OnSoundSettingsChanged += MenuDialog_OnSoundSettingsChanged;
		LevelUpDialog.OnComplete += LevelUpDialog_OnComplete;
		LevelUpDialog.OnGotoNewMachine += LevelUpDialog_OnGotoNewMachine;
		OutOfCreditsDialog.OnClose += OutOfCreditsDialog_OnClose;
		OutOfCreditsDialog.OnBuy += OutOfCreditsDialog_OnBuy;
		PurchaseDialog.OnPurchaseComplete += PurchaseDialog_OnPurchaseComplete;
		PurchaseDialog.OnClose += PurchaseDialog_OnClose;
		BigWin.OnShakeScreen += BigWinShake;
		BigWin.OnMusicPlayed += BigWin_OnMusicPlayed;

		RateAppFlow.OnClose += RateAppFlow_OnClose;
		RateAppFlow.OnCreditUpdate += RateAppFlow_OnCreditUpdate;

		// The queue is created before QuestComplete is subscribed, because that handler adds to
		// it.
		QuestCompletionDialogQueue = new List<Achievement>();
		QuestDialog.OnClose += QuestDialog_OnClose;
		// These two UserManager subscriptions are removed again in OnDestroy.
		UserManager.Instance.QuestComplete += Instance_QuestComplete;
		UserManager.Instance.OnRewardLink += Instance_OnRewardLink;
		QuestCompleteDialog.OnClose += QuestCompleteDialog_OnClose;
		QuestCompleteDialog.OnReward += QuestCompleteDialog_OnReward;

		DoubleOrNothingButton.OnClick += DoubleOrNothingButton_OnClick;
		WatchToEarnButton.OnClick += WatchToEarnButton_OnClick;

		RedeemedCreditsDialog.OnClose += RedeemedCreditsDialog_OnClose;
		WatchToEarnDialog.OnClose += WatchToEarnDialog_OnClose;



		// Blocked hides ModalBG just as Off does, but it leaves modal different from Off.
		Modal = ModalMode.Blocked;
	}

	void WatchToEarnDialog_OnClose ()
	{
		Modal = ModalMode.Off;
	}

	/// <summary>
	/// The credit display rolls up to the value in the user record, and the roll-up sound plays
	/// before the modal clears.
	/// </summary>
	void RedeemedCreditsDialog_OnClose ()
	{
		UpdateCredits(UserManager.Instance.User.Credits);

		SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip);

		Modal = ModalMode.Off;
	}

	/// <summary>
	/// The dialog is opened with the "megabet" tag, and the button is hidden until
	/// ToggleWatchToEarn(true) shows it again.
	/// </summary>
	void WatchToEarnButton_OnClick ()
	{
		Modal = ModalMode.Dialog;
		WatchToEarnDialog.Open("megabet", true);
		ToggleWatchToEarn(false);
	}

	void DoubleOrNothingButton_OnClick ()
	{
		if(OnDoubleOrNothing != null)
			OnDoubleOrNothing();
	}

	public void ToggleDoubleOrNothing(bool visible)
	{
		DoubleOrNothingButton.gameObject.SetActive(visible);
	}

	public void ToggleWatchToEarn(bool visible)
	{
		// A hide always hides the button. When no full-screen ad is ready, a call to show it leaves
		// it as it is.
		if(!visible || AdManager.Instance.HasFullScreenAdReady)
			WatchToEarnButton.gameObject.SetActive(visible);
	}

	/// <summary>
	/// Credits and experience both animate to the user record. Listeners get a null message here,
	/// whereas RedeemReward passes the mod's message.
	/// </summary>
	void QuestCompleteDialog_OnReward ()
	{
		UpdateCredits(UserManager.Instance.User.Credits);
		UpdateExp(UserManager.Instance.User.Exp);

		if(OnRewardRedeemed != null)
			OnRewardRedeemed(null);
	}

	/// <summary>
	/// When another achievement is queued, its dialog opens at once and the modal stays up. Only
	/// when the queue is empty does Modal go Off and OnDialogBlockComplete fire.
	/// </summary>
	void QuestCompleteDialog_OnClose ()
	{
		Debug.Log("Quest complete close");

		if(!PumpQuestCompletionDialogQueue())
		{
			Modal = ModalMode.Off;

			if(OnDialogBlockComplete != null)
				OnDialogBlockComplete();
		}
	}

	/// <summary>
	/// True while any quest completion is queued or shown, or while the rate-app flow is open.
	/// RateAppFlow_OnClose uses it to decide whether the dialog block has ended.
	/// </summary>
	public bool HasDialogBlock()
	{
		if(QuestCompletionDialogQueue.Count > 0  ||
		   QuestCompleteDialog.IsOpen ||
		   RateAppFlow.IsOpen)
			return true;

		return false;
	}

	/// <summary>
	/// Contains skips an achievement already waiting. When a quest-complete dialog is already open,
	/// the pump does nothing and the new one waits its turn.
	/// </summary>
	void Instance_QuestComplete (Achievement achievement)
	{
		Debug.Log("QUEsT COMPLETE");

		if(!QuestCompletionDialogQueue.Contains(achievement))
			QuestCompletionDialogQueue.Add(achievement);

		PumpQuestCompletionDialogQueue();
	}

	/// <summary>
	/// Opens the head of the queue only when no quest-complete dialog is open, and returns whether
	/// it opened one. Example: A is shown while B and C arrive, so the queue holds two. Each close
	/// opens the next one, and the close after C returns false.
	/// </summary>
	public bool PumpQuestCompletionDialogQueue()
	{
		if(!QuestCompleteDialog.IsOpen && QuestCompletionDialogQueue.Count > 0)
		{
			Debug.Log("Quest complete open");

			Modal = ModalMode.Dialog;
			QuestCompleteDialog.Open(QuestCompletionDialogQueue[0]);
			QuestCompletionDialogQueue.RemoveAt(0);

			if(OnQuestCompleteDialogOpen != null)
				OnQuestCompleteDialogOpen();

			return true;
		}

		return false;
	}

	/// <summary>
	/// Fixed local positions for the More Games button in the two layouts.
	/// </summary>
	public void AdjustForAspectRatio(bool tablet)
	{
		if(tablet)
		{
			MoreGamesButton.transform.localPosition = new Vector3(136.8281f, -12.2243f, 0);
		}
		else
		{
			MoreGamesButton.transform.localPosition = new Vector3(20.39435f, -84.22122f, 0f);
		}
	}

	void QuestDialog_OnClose ()
	{
		Modal = ModalMode.Off;
		UserManager.Instance.CheckForCompletedAchievements();
	}

	/// <summary>
	/// The download runs as a coroutine on this component, so it stops if the component's
	/// GameObject is destroyed.
	/// </summary>
	void Instance_OnRewardLink (string rewardID)
	{
		StartCoroutine(RedeemReward(rewardID));
	}

	public IEnumerator RedeemReward(string rewardID)
	{
		// The reward file is fetched by its ID. On a download error nothing happens and nothing is
		// reported. If the mod runs, credits are refreshed, its notice shows its message and the
		// message is passed to listeners.
		WWW rewardDownload = new WWW(PlatformConstants.S3_BASE + "/Rewards/" + rewardID + ".bytes");

		yield return rewardDownload;

		if(String.IsNullOrEmpty(rewardDownload.error))
		{
			// The downloaded bytes are wrapped in a MemoryStream to build the mod. The user record
			// changes only through TryExecuteMod.
			var userMod = new Engine.UserMod(new System.IO.MemoryStream(rewardDownload.bytes));

			if(userMod.TryExecuteMod(UserManager.Instance.User))
			{
				// The mod's version is logged only when it ran.
				StatsManager.Instance.LogEvent("Reward_Executed", new Dictionary<string, object>
				 {
					{"Version", userMod.Version}
				});

				UpdateCredits(UserManager.Instance.User.Credits);
				UserModNotif.Text.text = userMod.Message;
				UserModNotif.Text.Commit();
				UserModNotif.gameObject.SetActive(true);

				if(OnRewardRedeemed != null)
					OnRewardRedeemed(userMod.Message);
			}
		}

		yield return null;
	}

	void RateAppFlow_OnCreditUpdate ()
	{
		UpdateCredits(UserManager.Instance.User.Credits);
	}

	/// <summary>
	/// Escape is honoured only while UIAdjustmentsAllowed is set. The user is saved before lobby
	/// listeners run.
	/// </summary>
	void Update()
	{
		if(UIAdjustmentsAllowed && Input.GetKeyDown(KeyCode.Escape))
		{
			UserManager.Instance.Save(true);

			if(OnGotoLobby != null)
				OnGotoLobby(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Detaches from UserManager so its events stop calling into this component. It also kills the
	/// tweens that would otherwise keep writing Credits, Win or BoardWin into text meshes being
	/// torn down.
	/// </summary>
	void OnDestroy()
	{
		UserManager.Instance.QuestComplete -= Instance_QuestComplete;
		UserManager.Instance.OnRewardLink -= Instance_OnRewardLink;
		if(BoardWinTween != null)
			BoardWinTween.Kill();
		if(BoardWinCountTween != null)
			BoardWinCountTween.Kill();
		if(CreditTween != null)
			CreditTween.Kill();
		if(WinTween != null)
			WinTween.Kill();
	}

	/// <summary>
	/// Passes BigWin's music length on to listeners unchanged.
	/// </summary>
	void BigWin_OnMusicPlayed (float length)
	{
		if(OnMusicPlayed != null)
			OnMusicPlayed(length);
	}

	public void BigWinShake()
	{
		if(OnShakeScreen != null)
			OnShakeScreen();
	}

	/// <summary>
	/// Unlike the rest of SlotUI, the More Games button is shown only when its own component's
	/// ShouldShow allows it. DeactivateUI does not touch it.
	/// </summary>
	public void ActivateUI()
	{
		foreach(var o in SlotUI)
			o.SetActive(true);

		MoreGamesButton.gameObject.SetActive(MoreGamesButton.GetComponent<MoreGamesButton>().ShouldShow);
	}

	public void DeactivateUI()
	{
		foreach(var o in SlotUI)
			o.SetActive(false);
	}

	/// <summary>
	/// Gated by UIAdjustmentsAllowed, like the Escape key in Update.
	/// </summary>
	public void UIMenu()
	{
		if(UIAdjustmentsAllowed && OnUIMenuClicked != null)
			OnUIMenuClicked();
	}

	/// <summary>
	/// The event fires before the dialog opens. The dialog is then initialised, refreshed and
	/// opened in that order.
	/// </summary>
	public void UIQuests()
	{
		if(OnUIQuestsClicked != null)
			OnUIQuestsClicked();

		Modal = ModalMode.Dialog;
		QuestDialog.Init();
		QuestDialog.Refresh();
		QuestDialog.Open();
	}

	/// <summary>
	/// This and the UI methods below only raise the event of the same name, so a press with no
	/// listener has no effect.
	/// </summary>
	public void UISpin_Down()
	{
		if(OnUISpin_Down != null)
			OnUISpin_Down();
	}

	public void UISpin_Up()
	{
		if(OnUISpin_Up != null)
			OnUISpin_Up();
	}

	public void UISpin()
	{
		if(OnUISpin != null)
			OnUISpin();
	}

	public void UIAddBet()
	{
		if(OnUIAddBet != null)
			OnUIAddBet();
	}

	public void UISubBet()
	{
		if(OnUISubBet != null)
			OnUISubBet();
	}

	public void UITransitionConfirm()
	{
		if(OnUITransitionConfirm != null)
			OnUITransitionConfirm();
	}

	/// <summary>
	/// The menu is hidden for every action. Map and Help leave Modal as it was, and Purchase
	/// switches it to Dialog until PurchaseDialog_OnClose sets it Off.
	/// </summary>
	void MenuDialog_OnClick (object sender, MenuEventArgs e)
	{
		MenuDialog.gameObject.SetActive(false);

		switch(e.ClickAction)
		{
		case ClickAction.Close:
			Modal = ModalMode.Off;
			break;
		case ClickAction.Map:
			StatsManager.Instance.QuickEvent("UI_Menu_ReturnToMap");

			if(OnGotoLobby != null)
				OnGotoLobby(this, EventArgs.Empty);
			break;
		case ClickAction.Purchase:
			Modal = ModalMode.Dialog;
			PurchaseDialog.Open("menu");
			break;
		case ClickAction.Help:
			StatsManager.Instance.QuickEvent("UI_Menu_Help");
			HelpDialog.gameObject.SetActive(true);

			if(OnDisplayingHelp != null)
				OnDisplayingHelp();
			break;
		case ClickAction.Support:
			StatsManager.Instance.QuickEvent("UI_Menu_Support", true);
			UserManager.Instance.InvokeSupportEmail("Menu", null);
			Modal = ModalMode.Off;
			break;
		}
	}

	void MenuDialog_OnSoundSettingsChanged ()
	{
		if(OnSoundSettingsChanged != null)
			OnSoundSettingsChanged();
	}

	public void UpdateCredits(double value, bool instant = false)
	{
		// The old roll-up is killed, not completed, so Credits keeps the value it had reached and
		// the new difference is measured from there.
		if(CreditTween != null)
		{
			CreditTween.Kill();
			CreditTween = null;
		}

		// The tween is speed based, so this number is a rate in credits per second, not a
		// duration. It starts at the bet amount and is lowered when the gap to cover is large.
		// Example: bet 50, rising 1000 to 3000, diff 2000 takes 40 seconds at 50 per second, which
		// is over 10, so the rate becomes 2000/10 = 200 per second and the roll-up takes 10
		// seconds. A bet of zero divides by zero here.
		double speed = UserManager.Instance.User.BetAmount;
		var diff = value - this.Credits;
		double rollUpSeconds = diff / speed;
		if(rollUpSeconds > 10)
			speed = diff / 10;

		// A drop, or an instant call, sets the display at once. Only a rise is tweened.
		if(value < this.Credits || instant)
		{
			this.Credits = value;
		}
		else
		{
			// HOTween drives the Credits property through PlugDouble, so the setter reformats the
			// display on each tween step.
			CreditTween = HOTween.To(this, (float)speed, new TweenParms().Prop("Credits", new PlugDouble(value)).SpeedBased());
		}
	}

	/// <summary>
	/// Win changes at once with no count-up; only a scale pulse (1 to 1.2 and back over 0.3
	/// seconds) is animated, and only when the new Win is non-zero. Example: with Win at 100,
	/// UpdateWin(50, true) shows 150 and pulses.
	/// </summary>
	public void UpdateWin(double value, bool delta = false, bool instant = false)
	{
		if(WinTween != null)
		{
			WinTween.Kill();
		}

		if(!delta)
			this.Win = value;
		else
			this.Win += value;

		if(this.Win != 0)
		{
			WinTween = new Sequence();
			WinTween.Append(HOTween.To(WinDisplay.transform, .15f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Ease(EaseType.Linear)));
			WinTween.Append(HOTween.To(WinDisplay.transform, .15f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.Linear)));

			WinTween.Play();
		}
	}

	public void ShowBoardWin(double value, float time, bool delta, bool scrolling, bool bigwinmode)
	{
		// A running board tween is completed, not killed, so its final callback still runs. That
		// callback hands its value on to UpdateWin before the next display starts. A running
		// count-up is killed, so it stops writing into the display.
		if(BoardWinTween != null)
			BoardWinTween.Complete();
		if(BoardWinCountTween != null)
			BoardWinCountTween.Kill();

		// The hold time is what remains of time after the lead-in, the 0.2 second scale-in and one
		// more second. Example: time 3 without scrolling gives 3 - (0.5 + 0.2 + 1) = 1.3 seconds.
		// With scrolling the lead-in is 0, giving 1.8.
		float startTime = .5f;
		if(scrolling)
			startTime = 0f;

		float displayTime = time - (startTime + .2f + 1);
		if(scrolling)
		{
			BoardWin = 0;
			// While scrolling, the number counts up from zero across the hold time. This tween is
			// kept, so the next board display and OnDestroy stop it.
			BoardWinCountTween = HOTween.To(this, displayTime, new TweenParms().Prop("BoardWin", new PlugDouble(value)).Delay(startTime));
		}
		else
		{
			BoardWin = value;
		}



		// Big-win mode holds 0.5 seconds longer and uses the big font. It drops the gradient, sets
		// a white colour and the flashing shader, and starts smaller at its own fixed spot.
		if(bigwinmode)
		{
			displayTime += .5f;

			BoardWinDisplay.transform.localPosition = new Vector3(15, 160, 0);
			BoardWinDisplay.transform.localScale = new Vector3(.5f, .5f, .5f);

			BoardWinDisplay.font = BigWinFont;
			BoardWinDisplay.useGradient = false;
			BoardWinDisplay.color = Color.white;

			BoardWinDisplay.renderer.material.shader = FlashingShader;
		}
		else
		{
			BoardWinDisplay.transform.localPosition = new Vector3(0, 280f, 0);
			BoardWinDisplay.transform.localScale = new Vector3(3, 3, 3);

			BoardWinDisplay.font = NormalWinFont;
			BoardWinDisplay.useGradient = true;
			BoardWinDisplay.color = new Color(.99607843f, .6392157f, .105882354f);
			BoardWinDisplay.color2 = new Color(.81960785f, .78039217f, .011764706f);

			BoardWinDisplay.renderer.material.shader = NormalShader;
		}

		// The order is: wait the lead-in, show, scale to 1 over 0.2 seconds, hold, then fly to the
		// win display's world position while shrinking to 0.5 over 0.5 seconds. Finally it hides
		// and passes the value on.
		BoardWinTween = new Sequence();

		BoardWinTween.AppendInterval(startTime);
		BoardWinTween.AppendCallback(()=>
		{
			BoardWinDisplay.gameObject.SetActive(true);
		});
		BoardWinTween.Append(HOTween.To(BoardWinDisplay.transform, .2f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));
		BoardWinTween.AppendInterval(displayTime);
		BoardWinTween.Append(HOTween.To(BoardWinDisplay.transform, .5f, new TweenParms().Prop("position", WinDisplay.transform.position).Prop("localScale", new Vector3(.5f, .5f, .5f))));
		BoardWinTween.AppendCallback(()=>
		{
			BoardWinDisplay.gameObject.SetActive(false);

			// The captured value and delta go to UpdateWin without instant, so the win total
			// changes only when the sequence ends or is completed early.
			UpdateWin(value, delta);
		});
		
		BoardWinTween.Play();
	}

	/// <summary>
	/// Activates the big-win object, then hands the duration, type and optional hit callback to it.
	/// </summary>
	public void ShowBoardBigWin(float time, BigWinType type, Action actionOnHit = null)
	{
		BigWin.gameObject.SetActive(true);
		BigWin.FireBigWin(time, type, actionOnHit);
	}

	public void CancelBigWin()
	{
		if(BigWin != null)
			BigWin.CancelBigWin();
	}

	/// <summary>
	/// Completing the previous sequence first still delivers any pending board win to UpdateWin.
	/// This text appears at once in the normal style, holds for time, and hides without touching
	/// Win.
	/// </summary>
	public void ShowBoardText(string text, float time)
	{
		if(BoardWinTween != null)
			BoardWinTween.Complete();
		if(BoardWinCountTween != null)
			BoardWinCountTween.Kill();
		
		BoardWinDisplay.text = text;
		BoardWinDisplay.Commit();

		BoardWinDisplay.transform.localPosition = new Vector3(0, 280f, 0);
		BoardWinDisplay.transform.localScale = new Vector3(3, 3, 3);

		BoardWinDisplay.font = NormalWinFont;
		BoardWinDisplay.useGradient = true;
		BoardWinDisplay.color = new Color(.99607843f, .6392157f, .105882354f);
		BoardWinDisplay.color2 = new Color(.81960785f, .78039217f, .011764706f);
		BoardWinDisplay.renderer.material.shader = NormalShader;
		
		BoardWinTween = new Sequence();
		
		BoardWinTween.AppendCallback(()=>
		{
			BoardWinDisplay.gameObject.SetActive(true);
		});
		BoardWinTween.Append(HOTween.To(BoardWinDisplay.transform, .2f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1))));
		BoardWinTween.AppendInterval(time);
		BoardWinTween.AppendCallback(()=>
		{
			BoardWinDisplay.gameObject.SetActive(false);
		});
		
		BoardWinTween.Play();
	}

	/// <summary>
	/// Completing rather than killing jumps to the end, so the hide and the UpdateWin callback
	/// still run. A running count-up tween is left alone.
	/// </summary>
	public void StopShowBoardWin()
	{
		if(BoardWinTween != null)
			BoardWinTween.Complete();
	}

	public void UpdateNotif(string text)
	{
		NotifDisplay.text = text;
		NotifDisplay.Commit();
	}

	public void SetLargeNotifLocation(float y)
	{
		var pos = LargeNotifDisplay.transform.localPosition;
		pos.y = y;
		LargeNotifDisplay.transform.localPosition = pos;
	}

	/// <summary>
	/// Null or empty text hides the large notice; any other text shows it.
	/// </summary>
	public void UpdateLargeNotif(string text)
	{
		if(String.IsNullOrEmpty(text))
		{
			LargeNotifDisplay.gameObject.SetActive(false);
		}
		else
		{
			LargeNotifDisplay.gameObject.SetActive(true);
			LargeNotifDisplay.text = text;
			LargeNotifDisplay.Commit();
		}
	}

	/// <summary>
	/// Without instant, LevelUI animates to the value over one second.
	/// </summary>
	public void UpdateExp(double value, bool instant = false)
	{
		if(instant)
		{
			LevelUI.Exp = value;
		}
		else
		{
			LevelUI.StartAnimation(value, 1f);
		}
	}

	/// <summary>
	/// The text is reformatted on each set, including each tween step. Scale drops to 5 at
	/// 10,000,000 or more and returns to 6 below it, and the scale checks mean it is only rewritten
	/// when crossing. Example: 9,999,999 shows at 6, and 10,000,000 shows at 5.
	/// </summary>
	public double Credits
	{
		get { return credits; }
		set 
		{ 
			credits = value;

			CreditDisplay.text = Util.CreditFormat(credits, false, false, Util.DecimalFormat.NoDecimalsOverMillion);

			if(credits >= 10000000 && CreditDisplay.scale.x > 5)
				CreditDisplay.scale = new Vector3(5, 5, 5);
			else if(credits < 10000000 && CreditDisplay.scale.x < 6)
				CreditDisplay.scale = new Vector3(6, 6, 6);

			CreditDisplay.Commit();
		}
	}
	
	/// <summary>
	/// Target of the scrolling count-up. It formats with optional decimals and does no rescaling.
	/// </summary>
	public double BoardWin
	{
		get { return boardWin; }
		set 
		{ 
			boardWin = value;

			BoardWinDisplay.text = Util.CreditFormat(boardWin, false, false, Util.DecimalFormat.OptionalDecimals);	
			BoardWinDisplay.Commit();
		}
	}
	
	/// <summary>
	/// Uses the same 10,000,000 threshold and 5/6 scales as Credits.
	/// </summary>
	public double Win
	{
		get { return win; }
		set 
		{ 
			win = value;

			WinDisplay.text = Util.CreditFormat(win, false, false, Util.DecimalFormat.OptionalDecimals);

			if(win >= 10000000 && WinDisplay.scale.x > 5)
				WinDisplay.scale = new Vector3(5, 5, 5);
			else if(win < 10000000 && WinDisplay.scale.x < 6)
				WinDisplay.scale = new Vector3(6, 6, 6);

			WinDisplay.Commit();
		}
	}

	/// <summary>
	/// Rewrites the win text from the stored value without changing its scale.
	/// </summary>
	public void FinalizeWin()
	{
		WinDisplay.text = Util.CreditFormat(win, false, false, Util.DecimalFormat.OptionalDecimals);	
		WinDisplay.Commit();
	}

	/// <summary>
	/// Write-only. Here the scale depends on the length of the formatted text, not on the value:
	/// more than five characters gives 5, otherwise 6.
	/// </summary>
	public double Bet
	{
		set
		{
			var betText = Util.CreditFormat(value, true, true, Util.DecimalFormat.OptionalDecimals);
			BetDisplay.text = betText;

			if(betText.Length > 5 && BetDisplay.scale.x > 5)
				BetDisplay.scale = new Vector3(5, 5, 5);
			else if(betText.Length <= 5 && BetDisplay.scale.x < 6)
				BetDisplay.scale = new Vector3(6, 6, 6);

			BetDisplay.Commit();
		}
	}

	/// <summary>
	/// The dialog's action callback asks listeners to jump to the high-roller machine by its id,
	/// with "Local" and the high-roller flag set.
	/// </summary>
	public GenericTextDialog ShowHighRollerUnlockDialog(HighRollerConfig config)
	{
		var text =  "Congratulations, you've unlocked the High Roller Machine! You can access it from the lobby.";

		return ShowGenericTextDialog(text, ()=>
		                             {
			if(OnJumpToMachine != null)
				OnJumpToMachine(config.Id, "Local", true);
		});
	}

	public GenericTextDialog ShowGenericTextDialog(string text, Action actionCallback = null)
	{
		// The dialog clears OnClose on each dismissal but keeps OnAction, so OnAction is set, not
		// added to, and does not stack up on the shared dialog.
		GenericTextDialog.OnClose += ()=>
		{
			Modal = ModalMode.Off;
		};

		GenericTextDialog.OnAction = ()=>
		{
			Modal = ModalMode.Off;
		};

		GenericTextDialog.Show(text, actionCallback);

		// Modal is set after Show, and the shared dialog is returned so the caller can work with
		// it further.
		Modal = ModalMode.Dialog;

		return GenericTextDialog;
	}

	public void ShowLevelUpDialog(Level newLevel)
	{
		LevelUpDialog.DisplayLevelUp(newLevel);
		Modal = ModalMode.Dialog;
	}

	/// <summary>
	/// When the new level's dialog type is "Bet", the bet reminder is started before listeners hear
	/// the dialog closed.
	/// </summary>
	void LevelUpDialog_OnComplete (object sender, EventArgs e)
	{
		Modal = ModalMode.Off;

		if(UserManager.Instance.User.Level.DialogType == "Bet")
			ShowBetReminder();

		if(OnLevelUpDialogClosed != null)
			OnLevelUpDialogClosed();
	}

	/// <summary>
	/// Looks up the bundle whose Level matches the user's current level in the last bundle config
	/// under the "Bundles" experiment. A match jumps there as a normal machine; no match falls back
	/// to the lobby.
	/// </summary>
	void LevelUpDialog_OnGotoNewMachine ()
	{
		var bundle = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
			.Find(b => b.Level == UserManager.Instance.User.Level.LevelNum);

		if(bundle != null)
		{
			var isHighRoller = false;

			if(OnJumpToMachine != null)
				OnJumpToMachine(bundle.Name, bundle.LoadType, isHighRoller);
		}
		else
		{
			if(OnGotoLobby != null)
				OnGotoLobby(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// The summary drops from y 400 to 0 over 0.5 seconds with an overshoot, stays for 1.75
	/// seconds, then hides. Its text is the first tk2dTextMesh found under it.
	/// </summary>
	public void DisplayFreeSpinDialog(double amount)
	{
		FreeSpinSummaryDialog.SetActive(true);
		FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>().text = "You won " + Util.CreditFormat(amount, false, false, Util.DecimalFormat.OptionalDecimals) + " credits!";
		FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>().Commit();

		FreeSpinSummaryDialog.transform.localPosition = new Vector3(FreeSpinSummaryDialog.transform.localPosition.x, 400f, FreeSpinSummaryDialog.transform.localPosition.z);

		var tween = new Sequence();
		tween.Append(HOTween.To(FreeSpinSummaryDialog.transform, .5f, new TweenParms().Prop("localPosition", new Vector3(FreeSpinSummaryDialog.transform.localPosition.x, 0f, FreeSpinSummaryDialog.transform.localPosition.z)).Ease(EaseType.EaseOutBack)));
		tween.AppendInterval(1.75f);
		tween.AppendCallback(()=>
		{
			FreeSpinSummaryDialog.SetActive(false);
		});

		tween.Play();
	}

	/// <summary>
	/// Keeps the screen awake during free spins and cancels any pending countdown so it cannot
	/// restore sleep mid-run.
	/// </summary>
	public void ShowFreeSpinCount(int count)
	{
		SetSpinButtonArt("slotmachine_button_freespin");

		SpinButtonText.gameObject.SetActive(true);
		SpinButtonText.text = count.ToString();
		SpinButtonText.Commit();
		
		CancelReenableSleep ();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// During autospin the screen stays awake and the countdown is cancelled. Otherwise the 60
	/// second countdown to normal sleep restarts.
	/// </summary>
	public void HideFreeSpinCount(bool autospinning = false)
	{
		if(autospinning)
		{
			SetSpinButtonArt("slotmachine_button_spin_auto");
			CancelReenableSleep ();
		}
		else
		{
			SetSpinButtonArt("slotmachine_button_spin");
			StartReenableSleep();
		}

		SpinButtonText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Finishes running credit and win tweens so both displays show their final values before the
	/// next spin.
	/// </summary>
	public void ClearForSpin()
	{
		if(CreditTween != null && !CreditTween.isComplete)
			CreditTween.Complete();

		if(WinTween != null && !WinTween.isComplete)
			WinTween.Complete();

		HideBetReminder();
	}

	/// <summary>
	/// ReenableSleep is started by name so that it can be stopped by name here. StartReenableSleep
	/// stops it first, so repeated calls restart the 60 seconds.
	/// </summary>
	public void CancelReenableSleep()
	{
		StopCoroutine("ReenableSleep");
	}

	public void StartReenableSleep()
	{
		StopCoroutine("ReenableSleep");
		StartCoroutine("ReenableSleep");
	}

	/// <summary>
	/// After 60 seconds the screen's sleep timeout goes back to the system setting.
	/// </summary>
	IEnumerator ReenableSleep()
	{
		yield return new WaitForSeconds(60);

		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		yield return null;
	}

	public void SpinExp(int count)
	{
		StartCoroutine(DelayedDooberSpray(count));
	}

	IEnumerator DelayedDooberSpray(int count)
	{
		//this "fixes" the emitter position

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// The emitter fires only after two end-of-frame waits.
		SpinDooberEmitter.Emit(count, .2f, Rect.MinMaxRect(-50, 100, 50, 40));

		yield return null;
	}

	/// <summary>
	/// Gates the Escape key and the menu button. It is false until something sets it.
	/// </summary>
	public bool UIAdjustmentsAllowed { get; set; }
	
	public void SetSpinButtonArt(string name)
	{
		SpinButtonArt.SetSprite(name);
	}

	/// <summary>
	/// For the visible modes only the z of ModalBG's local position changes; x and y are kept. A
	/// mode with no case of its own keeps the current z.
	/// </summary>
	public ModalMode Modal
	{
		get { return modal; }
		set
		{
			modal = value;

			if(modal == ModalMode.Off || modal == ModalMode.Blocked)
			{
				ModalBG.SetActive(false);
			}
			else
			{
				ModalBG.SetActive(true);
				var pos = ModalBG.transform.localPosition;

				switch(modal)
				{
				case ModalMode.Dialog:
					pos.z = -18.38f;
					break;			
				case ModalMode.UI:
					pos.z = 237.137f;
					break;			
				case ModalMode.Machine:
					pos.z = 998.077f;
					break;			
				}

				ModalBG.transform.localPosition = pos;
			}
		}
	}

	/// <summary>
	/// Plays the voice-over and fires the "sale_out_of_credits" ad hook along with showing the
	/// dialog.
	/// </summary>
	public void DisplayOutOfCreditsDialog()
	{
		OutOfCreditsDialog.gameObject.SetActive(true);
		SlotsAudioManager.Instance.PlaySound("VO_BuyCredits", string.Empty);
		AdManager.Instance.TriggerAdHook("sale_out_of_credits");

		Modal = ModalMode.Dialog;
	}

	/// <summary>
	/// Modal stays Dialog while the purchase dialog takes over; its close handler sets it Off.
	/// </summary>
	void OutOfCreditsDialog_OnBuy ()
	{
		OutOfCreditsDialog.gameObject.SetActive(false);
		PurchaseDialog.Open("ooCreditsDialog");
	}

	void OutOfCreditsDialog_OnClose ()
	{
		Modal = ModalMode.Off;
		OutOfCreditsDialog.gameObject.SetActive(false);
	}

	void PurchaseDialog_OnPurchaseComplete(object sender, EventArgs e)
	{
		UpdateCredits(UserManager.Instance.User.Credits);
	}

	void PurchaseDialog_OnClose(object sender, EventArgs e)
	{
		Modal = ModalMode.Off;
	}

	/// <summary>
	/// The dialog block ends here only if no quest completion is queued or shown. Otherwise
	/// QuestCompleteDialog_OnClose raises it later.
	/// </summary>
	void RateAppFlow_OnClose()
	{
		Modal = ModalMode.Off;
		if(!HasDialogBlock() && OnDialogBlockComplete != null)
			OnDialogBlockComplete();
	}
	
	/// <summary>
	/// Restarting the coroutine means repeated calls restart the three second window instead of
	/// stacking.
	/// </summary>
	public void ShowBetReminder()
	{
		StopCoroutine("TriggerBetReminder");
		StartCoroutine("TriggerBetReminder");
	}

	public void HideBetReminder()
	{
		StopCoroutine("TriggerBetReminder");
		BetReminderDialog.SetActive(false);
	}

	/// <summary>
	/// Shows the ExpValue from SymbolViewPool for three seconds. HideBetReminder can cut this
	/// short.
	/// </summary>
	public IEnumerator TriggerBetReminder()
	{
		BetReminderAmount.text = Util.CreditFormat(SymbolViewPool.Instance.ExpValue, false, false, Util.DecimalFormat.OptionalDecimals);
		BetReminderAmount.Commit();

		BetReminderDialog.SetActive(true);
		yield return new WaitForSeconds(3f);
		BetReminderDialog.SetActive(false);
	}

	/// <summary>
	/// Modal becomes Dialog only when the flow actually fires; the return value tells the caller
	/// whether it did.
	/// </summary>
	public bool TryRateAppFlow(double winMultiplier)
	{
		if(RateAppFlow.TryFire(winMultiplier))
		{
			Modal = ModalMode.Dialog;
			return true;
		}

		return false;
	}
}
