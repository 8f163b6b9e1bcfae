/*
 * Runs one slot-machine scene: it links the shared UI, the achievements dialogs, the help dialog
 * and ad callbacks to a set of screens, and it keeps the current screen, the bet and the autospin
 * state. Awake loads the game config if needed. Start builds the dialogs, shows only the main
 * slot, subscribes to UI events through TieIntoUI and snaps the stored bet to a valid level bet.
 * The first Update then fills in the credit, win, bet and experience displays. Screen changes go
 * from Transition to ShowTransitionDialog to CompleteTransition, which ends in one of three ways:
 * a flip tween, a full-screen fade, or an instant swap. Each way finishes with
 * RaiseTransitionComplete. OnDestroy saves the user and removes every subscription TieIntoUI made.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Engine;
using Engine.Config;

public class GameLogic : MonoBehaviour {

    /// <summary>
    /// True to return to the game when help closes; false to reopen the achievements dialog.
    /// </summary>
    bool helpReturnsToGame = true;
    /// <summary>
    /// Leave true to always reset on load
    /// </summary>
    bool initRequired = true; 

    /// <summary>
    /// Must be populated on the Unity object.
    /// </summary>
    public ScreenBehavior[] Screens;
    /// <summary>
    /// Screen that spin, bet, menu and transition handlers act on. Many of these call
    /// GetComponent&lt;SlotMachineView&gt;() on it and use the result directly, so it must carry
    /// that component whenever those handlers run.
    /// </summary>
    public ScreenBehavior CurrentScreen { get; set; }

    public AchievementDialog AchievementDialog { get; set; }
    public AchievementInfoDialog AchievementInfoDialog { get; set; }

    /// <summary>
    /// Optional (if screens a prefab - instantiate them). If they are already in the hieararchy, leave them empty.
    /// </summary>

    public ScreenBehavior MainSlot;
    public ScreenBehavior FreeSpinSlot;
    public ScreenBehavior Bonus;
    public ScreenBehavior DoubleOrNothing;
    public ScreenBehavior DoubleOrNothingPrefab;
    public GameObject ReelPrefab;
    public BGManager Background;

    public tk2dSpriteCollectionData ArtSet;

	public HelpDialog	HelpDialog;

    /// <summary>
    /// Always required.
    /// </summary>
    public UILogic UI;

    /// <summary>
    /// Passed to UI.SetLargeNotifLocation once, near the end of Start.
    /// </summary>
    public float LargeNotifPosition = 0f;

    /// <summary>
    /// Reads straight through CurrentScreen, so CurrentScreen must be set (Start sets it to
    /// MainSlot) before this is used.
    /// </summary>
    public ScreenStateMachine CurrentScreenStateMachine {
        get { return CurrentScreen.GetStateMachine(); }
    }

    /// <summary>
    /// Scans Screens in order and returns the machine of the first SlotMachineView found. It
    /// returns null only when no entry is a SlotMachineView.
    /// </summary>
    public Engine.SlotMachine CurrentSlotMachine
    {
        get
        {
            foreach (ScreenBehavior sb in Screens)
            {
                if (sb is SlotMachineView)
                {
                    return (sb as SlotMachineView).Machine;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Gates the menu dialog and bet changes. When false, those handlers still clear animations and
    /// stop autospin but go no further.
    /// </summary>
    public bool SecondaryUIEnabled { get; set; }

    void Start() {

        // Start order matters. UI must be found and wired before any UI member is used, and
        // Screens[3] must be replaced before the visibility toggles and the Screens loops in
        // TieIntoUI run.
        StatsManager.Instance.QuickEvent("Machine_Started", false);

        // Overwrites whatever was assigned to UI in the inspector with the first UILogic found in
        // the scene.
        UI = (UILogic) GameObject.FindObjectOfType(typeof(UILogic));
		UI.HelpDialog = HelpDialog;
		HelpDialog.OnPlayClicked += this.UIHelpClosed;
        tk2dUIManager.Instance.UICamera = UI.Camera;
        UI.Camera.gameObject.SetActive(true);

        // The LoadTarget in the scene carries the high-roller flag for this load.
        // UI_OnJumpToMachine creates one before loading the "Slot" level.
        LoadTarget target = (LoadTarget) GameObject.FindObjectOfType(typeof(LoadTarget));
        if (target.IsHighRoller && UI.AchievementsDialog != null)
        {
            // Achievement dialogs are created only for high-roller loads whose UI has an
            // achievements prefab. Later handlers that touch AchievementDialog therefore rely on
            // this branch having run.
            AchievementDialog = Instantiate(UI.AchievementsDialog) as AchievementDialog;
            AchievementDialog.Build(UserManager.Instance.User, GameConfig.Instance);
            AchievementDialog.LobbyButton.OnClick += () =>
            {
                if (OnGotoLobby != null)
                    OnGotoLobby(this, System.EventArgs.Empty);
            };
            // Clears helpReturnsToGame so that UIHelpClosed reopens the achievements dialog
            // instead of returning to the slot screen.
            AchievementDialog.RulesButton.OnClick += () => 
            {
                helpReturnsToGame = false;
                HelpDialog.gameObject.SetActive(true);
                AchievementDialog.gameObject.SetActive(false);
            };
            AchievementDialog.PlayButton.OnClick += PlayButton_OnClick;
            AchievementDialog.OnInfoClick += AchievementInfo_OnClick;
            AchievementDialog.OnLockedClick += AchievementInfo_OnLockedClick;

            AchievementInfoDialog = Instantiate(UI.AchievementInfoDialog) as AchievementInfoDialog;
            AchievementInfoDialog.gameObject.SetActive(false);
        }

        if (target.IsHighRoller)
        {
            UI.AchievementUI.gameObject.SetActive(true);
            UI.LevelUI.gameObject.SetActive(false);
            UI.MachineHUD.SetSprite("ui_highroller_reel_bg");
        }
        else
        {
            UI.AchievementUI.gameObject.SetActive(false);
            UI.LevelUI.gameObject.SetActive(true);
            UI.MachineHUD.SetSprite("ui_reel_bg");
        }

        // The instantiated copy replaces slot 3 of Screens, so CurrentSlotMachine, LookupScreen
        // and the hide-all loops in the transitions see the live instance. Screens needs at least
        // four entries.
        DoubleOrNothing = Instantiate(DoubleOrNothingPrefab) as ScreenBehavior;
        Screens[3] = DoubleOrNothing;

        CurrentScreen = MainSlot;
        ToggleVisibility(MainSlot, true);
        ToggleVisibility(Bonus, false);
        ToggleVisibility(FreeSpinSlot, false);
        ToggleVisibility(DoubleOrNothing, false);

        // The game state machine gets a reference to this object before its current state is told
        // that the transition is done.
        GameStateMachine.Instance.Game = this;
        ((GameState)GameStateMachine.Instance.CurrentState).TransitionComplete();

        UI.UIAdjustmentsAllowed = true;
        SecondaryUIEnabled = true;
        UI.Modal = ModalMode.Blocked;

        // Passes true when width/height is 1.55 or less. For example, 1024x768 gives 1.33 and
        // passes true, while 1920x1080 gives 1.78 and passes false.
        AdjustForAspectRatio(((float)Screen.width / (float)Screen.height) <= 1.55);
        TieIntoUI();

        StartCoroutine(AssetBundleManager.Instance.PreloadLoop(10, 30));

        // Hides the slot screen and deactivates the UI, the same as when help is shown. Play
        // resumes through UIHelpClosed or PlayButton_OnClick.
        UI_OnDisplayingHelp();
        StatsManager.Instance.QuickEvent("Machine_StartComplete", false);

        UI.SetLargeNotifLocation(this.LargeNotifPosition);

        CheckIncentives();

        // AdjustBet(0) snaps the saved bet to a bet that exists for the user's level. The result
        // is stored through SetBet and then through the Bet setter.
        Bet = UserManager.Instance.SetBet(AdjustBet(0));
        UserManager.Instance.CheckForCompletedAchievements();

        UI.ToggleDoubleOrNothing(false);
        UI.ToggleWatchToEarn(false);

        // Bet buttons are hidden when the bet list for the level ten above the user's current
        // level has exactly one entry.
        List<Engine.Bet> bets = CurrentSlotMachine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum + 10);
        if (bets.Count == 1)
        {
            UI.BetAddButton.gameObject.SetActive(false);
            UI.BetSubtractButton.gameObject.SetActive(false);
        }
        else
        {
            UI.BetAddButton.gameObject.SetActive(true);
            UI.BetSubtractButton.gameObject.SetActive(true);
        }

        // High-roller machines always play their voice line. Other machines play the enter line
        // only when Random.Range returns below 0.5, so about half the time.
        if (CurrentSlotMachine.Config.HighRoller)
        {
            SlotsAudioManager.Instance.PlaySound("VO_HighRoller", string.Empty, 1f, 0f);
        }
        else if (Random.Range(0f, 1f) < 0.5f)
        {
            SlotsAudioManager.Instance.PlaySound("VO_EnterMachine", string.Empty, 1f, 0f);
        }
    }

    /// <summary>
    /// Hides the locked-trial message before opening the info dialog, so the two never show
    /// together.
    /// </summary>
    void AchievementInfo_OnClick(Engine.Config.Achievement achievement)
    {
        AchievementDialog.HideLockedDialog();
        ShowAchievementInfoDialog(achievement);
    }

    void AchievementInfo_OnLockedClick()
    {
        AchievementInfoDialog.gameObject.SetActive(false);
        AchievementDialog.ShowLockedDialog("Complete the current open trials to unlock more and gain rewards!");
    }

    /// <summary>
    /// Closes every achievements overlay and then restores the slot screen and UI, the same way
    /// UIHelpClosed does when help returns to the game.
    /// </summary>
    void PlayButton_OnClick()
    {
        AchievementDialog.HideLockedDialog();
        AchievementInfoDialog.gameObject.SetActive(false);
        AchievementDialog.gameObject.SetActive(false);
        CurrentScreen.gameObject.SetActive(true);
        UI.ActivateUI();
        UI.Modal = ModalMode.Off;
    }

    /// <summary>
    /// Does nothing when the info dialog was never created, which is the case for loads that are
    /// not high roller.
    /// </summary>
    public void ShowAchievementInfoDialog(Engine.Config.Achievement achievement)
    {
        if (AchievementInfoDialog == null) return;
        AchievementInfoDialog.Build(achievement, UserManager.Instance.User);
        AchievementInfoDialog.gameObject.SetActive(true);
    }

    public void AdjustForAspectRatio(bool tablet) {
        UI.AdjustForAspectRatio(tablet);
        if (tablet) {

        }
    }

    /// <summary>
    /// Links events from UI to Slot Machine
    /// </summary>
    void TieIntoUI() {

        // Every handler added here has a matching removal in UntieFromUI. Removing with a new
        // delegate works because delegates compare equal by target and method.
        UI.OnUIMenuClicked += new System.Action(UI_UIMenuClicked);
		UI.OnUIQuestsClicked += new System.Action(UI_OnUIQuestsClicked);
		UI.OnLevelUpDialogClosed += new System.Action(UI_OnLevelUpDialogClosed);
        UI.OnUISpin += new System.Action(UISpin);
        UI.OnUISpin_Down += new System.Action(UISpin_Down);
        UI.OnUISpin_Up += new System.Action(UISpin_Up);
        UI.OnUIAddBet += new System.Action(UIAddBet);
        UI.OnUISubBet += new System.Action(UISubBet);
        UI.OnUITransitionConfirm += new System.Action(UITransitionConfirm);
        UI.OnGotoLobby += new System.EventHandler(UI_OnGotoLobby);
        UI.OnJumpToMachine += new System.Action<string, string, bool>(UI_OnJumpToMachine);
        UI.OnShakeScreen += new System.Action(UI_OnShakeScreen);
        UI.OnDisplayingHelp += new System.Action(UI_OnDisplayingHelp);
        UI.OnMusicPlayed += new System.Action<float>(UI_OnMusicPlayed);
        UI.OnSoundSettingsChanged += new System.Action(UI_OnSoundSettingsChanged);
        UI.OnDoubleOrNothing += new System.Action(UI_OnDoubleOrNothing);

        if (UI.AchievementButton != null) 
            UI.AchievementButton.OnClick += new System.Action(OnShowAchievements);

        // The help trigger is optional. EnableHelpTrigger returns quietly when the child or its
        // tk2dUIItem is missing.
        EnableHelpTrigger(true);

        // AdManager is a singleton, so these two subscriptions must be removed in OnDestroy to
        // stop callbacks reaching this object after the scene is gone.
        AdManager.Instance.OnCreditsRedeemed += new System.Action<float>(Instance_OnCreditsRedeemed);
        AdManager.Instance.OnSaleClicked += new System.Action<string>(Instance_OnSaleClicked);

        // Each slot view sends its effects toward the diamonds counter on the level UI, and its
        // effects are built once here.
        foreach (ScreenBehavior sb in Screens)
        {
            if (sb is SlotMachineView)
            {
                (sb as SlotMachineView).DooberTarget = UI.LevelUI.Diamonds;
                (sb as SlotMachineView).BuildEffects();
            }
        }

        UI.RateAppFlow.ShouldFireOnLobbyLoad = true;
    }

    /// <summary>
    /// Opens the purchase dialog under the "Sale" label and starts buying the product id passed in
    /// by the ad callback.
    /// </summary>
    void Instance_OnSaleClicked(string id)
    {
        UI.PurchaseDialog.Open("Sale", true);
        UI.PurchaseDialog.Purchase(id);
    }

    void Instance_OnCreditsRedeemed(float amount)
    {
        UI.RedeemedCreditsDialog.Open(amount);
        UI.Modal = ModalMode.Dialog;
    }

    /// <summary>
    /// Looks up a child named "HelpTrigger" under AchievementUI. The same path serves both
    /// subscribing and unsubscribing, so TieIntoUI and UntieFromUI stay symmetrical.
    /// </summary>
    void EnableHelpTrigger(bool enabled)
    {
        if (UI.AchievementUI == null) return;
        Transform button = UI.AchievementUI.transform.FindChild("HelpTrigger");
        if (button == null) return;
        tk2dUIItem tk2dItem = button.gameObject.GetComponent<tk2dUIItem>();
        if (tk2dItem == null) return;
        if (enabled) 
            tk2dItem.OnClick += new System.Action(UI_OnHelpTrigger);
        else
            tk2dItem.OnClick -= new System.Action(UI_OnHelpTrigger);
    }

    void UI_OnHelpTrigger()
    {
        HelpDialog.gameObject.SetActive(true);
        UI_OnDisplayingHelp();
    }

    /// <summary>
    /// Mirror of TieIntoUI. Any event added there has to be removed here, or handlers keep a
    /// reference to this object after OnDestroy.
    /// </summary>
    void UntieFromUI()
    {
        UI.OnUIMenuClicked -= new System.Action(UI_UIMenuClicked);
        UI.OnUIQuestsClicked -= new System.Action(UI_OnUIQuestsClicked);
        UI.OnLevelUpDialogClosed -= new System.Action(UI_OnLevelUpDialogClosed);
        UI.OnUISpin -= new System.Action(UISpin);
        UI.OnUISpin_Down -= new System.Action(UISpin_Down);
        UI.OnUISpin_Up -= new System.Action(UISpin_Up);
        UI.OnUIAddBet -= new System.Action(UIAddBet);
        UI.OnUISubBet -= new System.Action(UISubBet);
        UI.OnUITransitionConfirm -= new System.Action(UITransitionConfirm);
        UI.OnGotoLobby -= new System.EventHandler(UI_OnGotoLobby);
        UI.OnJumpToMachine -= new System.Action<string, string, bool>(UI_OnJumpToMachine);
        UI.OnShakeScreen -= new System.Action(UI_OnShakeScreen);
        UI.OnDisplayingHelp -= new System.Action(UI_OnDisplayingHelp);
        UI.OnMusicPlayed -= new System.Action<float>(UI_OnMusicPlayed);
        UI.OnSoundSettingsChanged -= new System.Action(UI_OnSoundSettingsChanged);
        UI.OnDoubleOrNothing -= new System.Action(UI_OnDoubleOrNothing);

        if (UI.AchievementButton != null)
            UI.AchievementButton.OnClick -= new System.Action(OnShowAchievements);

        EnableHelpTrigger(false);

        AdManager.Instance.OnCreditsRedeemed -= new System.Action<float>(Instance_OnCreditsRedeemed);
        AdManager.Instance.OnSaleClicked -= new System.Action<string>(Instance_OnSaleClicked);
    }

    void UI_OnSoundSettingsChanged()
    {
        // DontRequireReceiver lets the call pass quietly when no background component handles
        // "UpdateSounds".
        Background.SendMessage("UpdateSounds", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Builds a fresh LoadTarget that carries the machine name, load type and high-roller flag.
    /// Listeners are told, the UI camera is turned off and the "Slot" level is loaded. Start reads
    /// the high-roller flag back from a LoadTarget.
    /// </summary>
    void UI_OnJumpToMachine(string machineName, string loadType, bool isHighRoller)
    {
        StatsManager.Instance.LogEvent("Machine_DirectJump", new Dictionary<string, object> { { "MachineName", machineName } });
        LoadTarget target = new GameObject("LoadTarget").AddComponent<LoadTarget>();
        target.MachineName = machineName;
        target.LoadType = loadType;
        target.IsHighRoller = isHighRoller;
        if (OnDirectSlotJump != null)
            OnDirectSlotJump(this, System.EventArgs.Empty);
        UI.Camera.gameObject.SetActive(false);
        Application.LoadLevel("Slot");
    }

    void UI_OnGotoLobby(object sender, System.EventArgs e)
    {
        if (OnGotoLobby != null)
            OnGotoLobby(sender, e);
    }

    /// <summary>
    /// Animations are cleared and autospin stopped even when the secondary UI is disabled. Only
    /// opening the menu depends on SecondaryUIEnabled.
    /// </summary>
    void UI_UIMenuClicked()
    {
        CurrentScreen.gameObject.GetComponent<SlotMachineView>().RaiseClearAnimations();
        Autospinning = false;
        if (!SecondaryUIEnabled)
            return;
        UI.MenuDialog.gameObject.SetActive(true);
        UI.Modal = ModalMode.Dialog;
    }

    void UI_OnUIQuestsClicked()
    {
        CurrentScreen.gameObject.GetComponent<SlotMachineView>().RaiseClearAnimations();
        Autospinning = false;
    }

    void UI_OnLevelUpDialogClosed()
    {
        // Assigning Bet to itself re-runs the setter, which recomputes the Exp symbol value for
        // the user's new level and pushes the bet to the UI.
        Bet = Bet;
        CurrentScreen.gameObject.GetComponent<SlotMachineView>().RaiseAnimationComplete();
        AssetBundleManager.Instance.RefreshBundleConfig();
    }

    /// <summary>
    /// With no blocking dialog, the slot view is told at once that its animation is complete.
    /// Otherwise autospin stops and that signal waits for the block to end.
    /// </summary>
    public void WaitForBlockingDialog()
    {
        if (!UI.HasDialogBlock())
        {
            CurrentScreen.gameObject.GetComponent<SlotMachineView>().RaiseAnimationComplete();
            return;
        }
        Autospinning = false;
        UI.OnDialogBlockComplete += new System.Action(UI_OnDialogBlockComplete);
    }

    void UI_OnDialogBlockComplete()
    {
        // Removes itself first so the completion fires once for each call to
        // WaitForBlockingDialog.
        UI.OnDialogBlockComplete -= new System.Action(UI_OnDialogBlockComplete);
        CurrentScreen.gameObject.GetComponent<SlotMachineView>().RaiseAnimationComplete();
    }

    /// <summary>
    /// helpReturnsToGame picks where closing help goes. When the rules button set it to false, help
    /// closes back to the achievements dialog and the flag is reset so later closes return to the
    /// game.
    /// </summary>
    public void UIHelpClosed()
    {
        StatsManager.Instance.QuickEvent("Machine_HelpClosed", false);
        HelpDialog.gameObject.SetActive(false);
        if (helpReturnsToGame)
        {
            CurrentScreen.gameObject.SetActive(true);
            UI.ActivateUI();
            UI.Modal = ModalMode.Off;
        }
        else
        {
            AchievementDialog.gameObject.SetActive(true);
            helpReturnsToGame = true;
        }
    }

    void UI_OnDisplayingHelp()
    {
        CurrentScreen.gameObject.SetActive(false);
        Background.gameObject.SetActive(true);
        UI.DeactivateUI();
    }

    void OnShowAchievements()
    {
        // Stops slot animations before the screen is hidden. The dialog is rebuilt on every open
        // so it shows the current user state.
        CurrentScreen.gameObject.GetComponent<SlotMachineView>().StopAnimations(false);
        CurrentScreen.gameObject.SetActive(false);
        Background.gameObject.SetActive(true);
        UI.DeactivateUI();
        AchievementDialog.Build(UserManager.Instance.User, GameConfig.Instance);
        AchievementDialog.gameObject.SetActive(true);
    }

    /// <summary>
    /// Awake runs before Start, so the config loaded here from the "Game" text resource is ready
    /// when Start builds the achievement dialog. The load is skipped if the config is already
    /// marked loaded.
    /// </summary>
    void Awake() {

        if (!GameConfig.Instance.Loaded) {

            TextAsset json = Resources.Load("Game") as TextAsset;
            GameConfig.Instance.LoadConfig(new System.IO.MemoryStream(json.bytes));

        }

    }

    void OnDestroy() {

        // Saves the user, removes all event links and restores the system sleep timeout, which
        // autospin may have set to NeverSleep.
        UI.CancelBigWin();

        UserManager.Instance.Save(true);
        UntieFromUI();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SymbolViewPool.Instance.FlushAvailable();

    }

    void Update() {

        // Runs once on the first frame after Start. It fills the credit, win and experience
        // displays immediately and sets Bet from the user's stored bet amount.
        if (initRequired) {

            UI.UpdateCredits(UserManager.Instance.User.Credits, true);
            UI.UpdateWin(0, false, true);
            Bet = UserManager.Instance.User.BetAmount;
            UI.UpdateExp(UserManager.Instance.User.Exp, true);
            initRequired = false;
        }


    }

    /// <summary>
    /// Shows the bet reminder only when the bet is below the highest bet for the level and under 5%
    /// of credits. For example, with 10000 credits the limit is 500, so a bet of 100 shows the
    /// reminder.
    /// </summary>
    public void LoadingBetReminder()
    {
        List<Engine.Bet> bets = CurrentSlotMachine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);
        if (Bet != bets[bets.Count - 1].BetAmount)
        {
            if (Bet < (UserManager.Instance.User.Credits * 0.05))
            {
                UI.ShowBetReminder();
            }
        }
    }

    /// <summary>
    /// Single-pixel texture drawn over the screen during SolidColorTransition. It is null at all
    /// other times.
    /// </summary>
    Texture2D Fade;
    float FadeAlpha = 1;
    void OnGUI() {

        // The rectangle reaches 5 pixels past every edge so the fade leaves no uncovered border.
        if (Fade != null && FadeAlpha > 0) {

            GUI.color = new Color(1, 1, 1, FadeAlpha);
            GUI.DrawTexture(new Rect(-5, -5, Screen.width + 10, Screen.height + 10), Fade);

        }

    }

    /// <summary>
    /// Raises the transition complete event.
    /// </summary>
    public void RaiseTransitionComplete() {

        // Only slot screens post the payline count notice. Listeners of TransitionComplete are
        // told for every screen type.
        if (CurrentScreen is SlotMachineView) {
            UI.UpdateNotif("Playing " + ((CurrentScreen as SlotMachineView).Config.Paylines.Count) + " lines - Good Luck!");
        }

        if (TransitionComplete != null)
            TransitionComplete(this, System.EventArgs.Empty);

    }

    public void RaiseTransitionMidway() {

        if (TransitionMidway != null)
            TransitionMidway(this, System.EventArgs.Empty);

    }

    /// <summary>
    /// Snapshots of the outgoing and incoming screens. StartFlipTransition sets them and
    /// EndFlipTransition animates and destroys them, so the start must always run first.
    /// </summary>
    GameObject flipOrig;
    GameObject flipNext;

    public IEnumerator StartFlipTransition(
                            TransitionTarget target,
                            ScreenBehavior nextScreen,
                            TransitionType type,
                            TransitionDialog dialog
                       )
    {
        // Waiting for the end of the frame lets the current screen finish rendering before its
        // snapshot is taken.
        yield return new WaitForEndOfFrame();

        nextScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;
        CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;

        flipOrig = CurrentScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);
        UI.FreeSpinSummaryDialog.SetActive(false);
        // The next screen is shown only long enough to be photographed. Both real screens are then
        // hidden while the snapshots animate.
        ToggleVisibility(nextScreen, true);
        ToggleVisibility(CurrentScreen, false);
        flipNext = nextScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);
        ToggleVisibility(nextScreen, false);
        ToggleVisibility(CurrentScreen, false);

        // The incoming snapshot starts turned -90 degrees on Y, edge-on, and at half size, so it
        // stays unseen until the flip turns it to face the camera.
        flipNext.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
        flipNext.transform.localScale = new Vector3(0.5f, 0.5f, 1f);

        flipOrig.SetActive(true);
        // The outgoing snapshot shrinks to half size over 0.5 seconds. Only after that does the
        // transition dialog appear, so the flip stays paused until the dialog is confirmed.
        HOTween.To(flipOrig.transform, 0.5f,
            new TweenParms()
                .Prop("localScale", new Vector3(0.5f, 0.5f, 1f))
                .OnComplete(delegate()
                {
                    ShowTransitionDialog(target, nextScreen, type, dialog);
                })
        );

        yield return null;
    }

    public void EndFlipTransition(ScreenBehavior screen)
    {
        // Three 0.5-second steps. The old snapshot turns +90 degrees relative to edge-on and is
        // destroyed. The new one turns +90 degrees relative, from -90 to 0, and then grows back to
        // full size. Only then is the real screen shown and made current.
        Sequence flip = new Sequence();
        flip.Append(
            HOTween.To(flipOrig.transform, 0.5f,
                new TweenParms()
                    .Prop("rotation", Quaternion.Euler(new Vector3(0, 90, 0)), true)
                    .Ease(EaseType.Linear)
            )
        );
        flip.AppendCallback(delegate()
        {
            Destroy(flipOrig);
            flipNext.SetActive(true);
        });
        flip.Append(
            HOTween.To(flipNext.transform, 0.5f,
                new TweenParms()
                    .Prop("rotation", Quaternion.Euler(new Vector3(0, 90, 0)), true)
                    .Ease(EaseType.Linear)
            )
        );
        flip.AppendCallback(delegate()
        {
            UI.UpdateLargeNotif(null);
        });
        flip.Append(
            HOTween.To(flipNext.transform, 0.5f,
                new TweenParms()
                    .Prop("localScale", new Vector3(1f, 1f, 1f))
            )
        );
        flip.AppendCallback(delegate()
        {
            Destroy(flipNext);
            ToggleVisibility(screen, true);
            CurrentScreen = screen;
            // The camera is reset to the origin because transitions may have moved it, as when the
            // screen shakes.
            UI.Camera.transform.position = Vector3.zero;
            CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = true;
            RaiseTransitionComplete();
        });
        flip.Play();
    }

    /// <summary>
    /// Finds the screen that owns the given state machine by linear search, and returns null when
    /// no screen matches.
    /// </summary>
    public ScreenBehavior LookupScreen(ScreenStateMachine screenSM) {
        foreach (ScreenBehavior sb in Screens) {
            if (sb.GetStateMachine() == screenSM) {
                return sb;
            }
        }
        return null;
    }

    public void Transition( TransitionTarget target,
                            TransitionType type,
                            TransitionDialog dialog = null)
    {
        // Stops any running camera tween, such as a shake, before the screen change starts.
        HOTween.Kill(UI.Camera.transform);
        ScreenBehavior screen;
        switch (target)
        {
            case TransitionTarget.Bonus:
                TriggerEffect(TriggerPoint.StartBonusEntrance);
                screen = Bonus;
                break;
            case TransitionTarget.FreeSpinSlot:
                TriggerEffect(TriggerPoint.StartFreeSpinEntrance);
                screen = FreeSpinSlot;
                break;
            case TransitionTarget.Double:
                screen = DoubleOrNothing;
                break;
            default:
                // Every target other than Bonus, FreeSpinSlot and Double goes back to MainSlot.
                // The exit effect depends on which screen is being left.
                if (CurrentScreen == FreeSpinSlot)
                {
                    TriggerEffect(TriggerPoint.StartFreeSpinExit);
                }
                else if (CurrentScreen == Bonus)
                {
                    TriggerEffect(TriggerPoint.StartBonusExit);
                }
                else if (CurrentScreen == DoubleOrNothing)
                {
                }
                screen = MainSlot;
                break;
        }

        // Only Flip needs the snapshot coroutine first. Every other type goes straight to the
        // dialog step.
        if (type == TransitionType.Flip)
        {
            StartCoroutine(StartFlipTransition(target, screen, type, dialog));
        }
        else
        {
            ShowTransitionDialog(target, screen, type, dialog);
        }
    }

    public void ShowTransitionDialog(   TransitionTarget target,
                                        ScreenBehavior screen, 
                                        TransitionType type, 
                                        TransitionDialog dialog) 
    {
        // Without a dialog the transition completes at once. A dialog of a type other than these
        // two takes no branch, so nothing completes here.
        if (dialog != null)
        {
            if (dialog is TouchToBeginTransitionDialog)
            {
                switch (target)
                {
                    case TransitionTarget.Bonus:
                        Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.FreeSpinSlot:
                        Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                }
                UI.Modal = ModalMode.Dialog;
                // The transition completes only when UITransitionConfirm runs this action, after
                // the player touches the transition dialog.
                TransitionApproveAction = delegate()
                {
                    CompleteTransition(screen, type);
                };
                UI.TransitionDialog.SetActive(true);
            }
            else if (dialog is PickRewardTransitionDialog)
            {
                switch (target)
                {
                    case TransitionTarget.Bonus:
                        Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.FreeSpinSlot:
                        Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                }
                UI.Modal = ModalMode.Dialog;
                TransitionApproveAction = delegate()
                {
                    CompleteTransition(screen, type);
                };
                // The pick-reward dialog confirms the transition itself when it finishes, without
                // the shared transition dialog.
                dialog.OnComplete += delegate()
                {
                    UITransitionConfirm();
                };
            }
        }
        else
        {
            CompleteTransition(screen, type);
        }

    }

    /// <summary>
    /// Holds the pending CompleteTransition call between showing a transition dialog and its
    /// confirmation.
    /// </summary>
    System.Action TransitionApproveAction;

    public void CompleteTransition(ScreenBehavior screen, TransitionType type) {

        // The arguments give fade-in, hold, fade-out and delay-after-completion times in seconds.
        // FlashWhite is 0.1, 1, 3 and 0. FlashWhiteFast is 0.1, 0.1, 0.1 and 2. FadeBlack is 1, 1,
        // 1 and 0. Any other type swaps screens at once.
        if (type == TransitionType.Flip) {

            EndFlipTransition(screen);

        } else if (type == TransitionType.FlashWhite) {

            UI.UpdateLargeNotif(null);
            StartCoroutine(SolidColorTransition(screen, new Color(1, 1, 1, 1), 0.1f, 1f, 3f, 0));

        } else if (type == TransitionType.FlashWhiteFast) {

            UI.UpdateLargeNotif(null);
            StartCoroutine(SolidColorTransition(screen, new Color(1, 1, 1, 1), 0.1f, 0.1f, 0.1f, 2f));

        } else if (type == TransitionType.FadeBlack) {

            UI.UpdateLargeNotif(null);
            StartCoroutine(SolidColorTransition(screen, new Color(0, 0, 0, 1), 1f, 1f, 1f, 0));

        } else {

            UI.UpdateLargeNotif(null);
            for (int i = 0; i < Screens.Length; i++) ToggleVisibility(Screens[i], false);
            ToggleVisibility(screen, true);
            CurrentScreen = screen;
            UI.Camera.transform.position = Vector3.zero;
            RaiseTransitionComplete();
        }

    }

    /// <summary>
    /// The screens are swapped while the color fully covers the display, so the player never sees
    /// the change. The modal is cleared and TransitionMidway is raised at that same moment.
    /// </summary>
    public IEnumerator SolidColorTransition(ScreenBehavior screen, Color color, float inTime, float waitTime, float outTime, float completionWaitTime, bool hideUI = false)
    {

        FadeAlpha = 0f;
        Fade = new Texture2D(1, 1);
        Fade.SetPixel(0, 0, color);
        Fade.Apply();

        while (FadeAlpha < 1f) {
            // Alpha rises by the frame time divided by inTime, so it reaches 1 after about inTime
            // seconds. The loop then clamps it to exactly 1.
            FadeAlpha += Time.deltaTime/inTime;
            yield return new WaitForFixedUpdate();
        }

        FadeAlpha = 1f;

        Background.SendMessage("HideTransition", SendMessageOptions.DontRequireReceiver);

        UI.Modal = ModalMode.Off;
        RaiseTransitionMidway();

        for (int i = 0; i < Screens.Length; i++) ToggleVisibility(Screens[i], false);
        ToggleVisibility(screen, true);
        CurrentScreen = screen;
        UI.Camera.transform.position = Vector3.zero;

        yield return new WaitForSeconds(waitTime);

        while (FadeAlpha > 0f) {
            FadeAlpha -= Time.deltaTime/outTime;
            yield return new WaitForFixedUpdate();
        }

        FadeAlpha = 0f;
        Destroy(Fade);
        Fade = null;

        // The completion wait comes after the fade is fully gone, which delays TransitionComplete
        // listeners by that many seconds.
        yield return new WaitForSeconds(completionWaitTime);

        RaiseTransitionComplete();

    }

    /// <summary>
    /// Spins are ignored until Time.time passes this value.
    /// </summary>
    float ValidSpinTime = 0f;

    /// <summary>
    /// Blocks spins for delta seconds from now. For example, delta 2 at time 10 ignores every spin
    /// until after time 12.
    /// </summary>
    public void LockSpinButton(float delta) {
        ValidSpinTime = Time.time + delta;
    }

    /// <summary>
    /// A press stops any autospin, records the time and starts the hold check. Holding long enough
    /// restarts autospin.
    /// </summary>
    public void UISpin_Down()
    {
        spinDown = true;
        lastSpinClick = Time.time;
        StartCoroutine(HoldSpin());
        Autospinning = false;
    }

    /// <summary>
    /// Releasing before autospin begins gives a single spin. A release after a hold has started
    /// autospin does not spin again.
    /// </summary>
    public void UISpin_Up()
    {
        spinDown = false;
        if (!Autospinning)
            UISpin();
    }

    float lastSpinClick = 0;
    bool spinDown = false;
    public IEnumerator HoldSpin()
    {
        yield return new WaitForSeconds(1f);
        // The 0.9-second check against the latest press stops an earlier press's coroutine from
        // firing after a newer press. For example, presses at 0 and 0.5 make the first check, at
        // 1.0, see only 0.5 seconds and skip, while the second check fires at 1.5.
        if (spinDown && Time.time - lastSpinClick >= 0.9)
        {
            Autospinning = true;
            UISpin();
        }
        yield return null;
    }

    public void UISpin() {

        if (ValidSpinTime < Time.time) {

            UI.ClearForSpin();
            CurrentScreen.GetComponent<SlotMachineView>().Spin();

        }

    }

    /// <summary>
    /// TransitionApproveAction must already have been set by ShowTransitionDialog before this runs.
    /// </summary>
    public void UITransitionConfirm()
    {
        Autospinning = false;
        UI.TransitionDialog.SetActive(false);
        TransitionApproveAction();
    }

    /// <summary>
    /// The index ends on the last bet not above the current bet, then moves by direction and is
    /// clamped. For bets 1, 2, 5, 10 and a current bet of 3, the index is 1, and +1 returns 5. With
    /// a current bet of 0.5 the index is -1, so direction 0 jumps to the largest bet, 10, and -1
    /// gives 1. A bet of 20 with +1 stays at 10. At least one bet must exist for the level.
    /// </summary>
    public double AdjustBet(int direction) {
        double currentBet = UserManager.Instance.User.BetAmount;

        List<Engine.Bet> bets = CurrentSlotMachine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);

        int index = 0;
        for (int i = 0; i < bets.Count; i++)
        {
            if (bets[i].BetAmount > currentBet)
            {
                index = i - 1;
                break;
            }
            index = i;
        }

        index += direction;

        if (index < 0)
        {
            if (direction == 0) index = bets.Count - 1;
            else index = 0;
        }
        else if (index >= bets.Count)
            index = bets.Count - 1;

        return bets[index].BetAmount;
    }

    /// <summary>
    /// Bet changes are refused entirely while UI adjustments are disallowed. When only the
    /// secondary UI is off, animations still clear and autospin still stops.
    /// </summary>
    public void UIAddBet() {
        if (!UI.UIAdjustmentsAllowed)
            return;
        CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
        Autospinning = false;
        if (!SecondaryUIEnabled)
            return;
        Bet = UserManager.Instance.SetBet(AdjustBet(+1));
        UI.ShowBetReminder();
    }

    public void UISubBet() {
        if (!UI.UIAdjustmentsAllowed)
            return;
        CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
        Autospinning = false;
        if (!SecondaryUIEnabled)
            return;
        Bet = UserManager.Instance.SetBet(AdjustBet(-1));
        UI.ShowBetReminder();
    }

    public void LoadLobby() {
        UI.Modal = ModalMode.Off;
        Application.LoadLevel("LobbyLoader");
    }

    /// <summary>
    /// A null screen is ignored, so optional screen slots can be passed freely. Pick-random bonuses
    /// reset only when hidden and double-or-nothing only when shown. The other bonus views in the
    /// chain reset on every toggle.
    /// </summary>
    public void ToggleVisibility(ScreenBehavior sb, bool value) {
        if (sb == null)
            return;

        if (value == false && sb is PickRandomBonusView)
            (sb as PickRandomBonusView).Reset();
        else if (sb is DealNoDealBonusView)
            (sb as DealNoDealBonusView).Reset();
        else if (sb is FindPairBonusView)
            (sb as FindPairBonusView).Reset();
        else if (sb is HiLoBonusView)
            (sb as HiLoBonusView).Reset();
        else if (value && sb is DoubleOrNothingView)
            (sb as DoubleOrNothingView).Reset();
        else if (sb is WheelBonusView)
            (sb as WheelBonusView).Reset();
        else if (sb is PachinkoBonusView)
            (sb as PachinkoBonusView).Reset();

        sb.gameObject.SetActive(value);
        if (value) {
            // The background receives a message named after the screen's ScreenType. The
            // double-or-nothing view always sends "DoubleOrNothing".
            if (sb is DoubleOrNothingView)
                Background.SendMessage("DoubleOrNothing", SendMessageOptions.DontRequireReceiver);
            else
                Background.SendMessage(sb.ScreenType, SendMessageOptions.DontRequireReceiver);
        }
    }

    public bool Autospinning {
        // Button art and screen sleep change only when the state machine is not an
        // AutoSpinSlotsStateMachine. Turning autospin on keeps the device awake, and turning it
        // off starts the UI's delayed sleep re-enable. The flag itself is always forwarded.
        set {
            if (CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() is AutoSpinSlotsStateMachine == false)
            {
                if (value)
                {
                    UI.SetSpinButtonArt("slotmachine_button_spin_auto");
                    UI.CancelReenableSleep();
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                }
                else
                {
                    UI.SetSpinButtonArt("slotmachine_button_spin");
                    UI.StartReenableSleep();
                }
            }
            (CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() as SlotsStateMachine).Autospinning = value;
        }
        get {
            // The getter checks for null at every step and returns false when there is no current
            // screen, slot view or slots state machine.
            if (CurrentScreen != null)
            {
                SlotMachineView smv = CurrentScreen.GetComponent<SlotMachineView>();
                if (smv != null)
                {
                    SlotsStateMachine ssm = smv.GetStateMachine() as SlotsStateMachine;
                    if (ssm != null)
                    {
                        return ssm.Autospinning;
                    }
                }
            }
            
            return false;
        }
    }

    void OnApplicationQuit() {
        StatsManager.Instance.SessionEnd();
    }

    /// <summary>
    /// A pause ends the stats session. A resume starts a new one and checks incentives again, so
    /// rewards earned while away are collected.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {

        if (pauseStatus) StatsManager.Instance.SessionEnd();
        else
        {
            StatsManager.Instance.SessionStart();
            CheckIncentives();
        }

    }

    /// <summary>
    /// Allows button to display all paylines.
    /// </summary>
    public void ShowAllPaylines() {
        if (CurrentScreen is SlotMachineView) 
            (CurrentScreen as SlotMachineView).ShowAllPaylines();
    }

    double bet;
    /// <summary>
    /// Besides storing the value, the setter rescales the "Exp" symbol's payout for the bet,
    /// multiplies it by the user's experience multiplier and gives it to the symbol pool, then
    /// updates the UI bet display.
    /// </summary>
    public double Bet {
        get { return bet; }
        set { 
            bet = value;

            if (CurrentScreen is SlotMachineView)
            {
                Payout expPayout = (CurrentScreen as SlotMachineView).Config.Payouts.Find(p => p.Symbol.Name == "Exp");
                if (expPayout != null)
                {
                    SymbolViewPool.Instance.ChangeExpValue(expPayout.GetScaledPayout(value, UserManager.Instance.User).Count * UserManager.Instance.GetExpMultiplier());
                }
            }
            UI.Bet = bet;
        }
    }

    /// <summary>
    /// Background audio is ducked for the value returned by playing the reward clip plus five
    /// seconds.
    /// </summary>
    public void DisplayFreeSpinDialog(double amount)
    {
        UI.DisplayFreeSpinDialog(amount);
        DuckBGAudio(SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/RewardSummaryDialog"), 1f, 0f, -1f) + 5f);
    }

    public void DuckBGAudio(float time)
    {
        Background.SendMessage("DuckBGAudio", time, SendMessageOptions.DontRequireReceiver);
    }

    void UI_OnShakeScreen()
    {
        CurrentScreen.Shake(0);
    }

    void UI_OnMusicPlayed(float length)
    {
        DuckBGAudio(length);
    }

    /// <summary>
    /// All rewards are collected, and the credit display refreshes if any incentive granted a
    /// resource named "Credits". The search stops at the first match. The user is saved even when
    /// nothing was rewarded.
    /// </summary>
    public void CheckIncentives()
    {
        List<Incentive> incentives = IncentiveManager.Instance.CollectRewards();
        bool creditsRewarded = false;
        foreach (Incentive incentive in incentives)
        {
            if (incentive.Reward != null && incentive.Reward.Count > 0)
            {
                foreach (Resource resource in incentive.Reward)
                {
                    if (resource.Name == "Credits")
                    {
                        creditsRewarded = true;
                        break;
                    }
                }
                if (creditsRewarded) break;
            }
        }

        if (creditsRewarded)
        {
            UI.UpdateCredits(UserManager.Instance.User.Credits, false);
            StatsManager.Instance.QuickEvent("Incentives_ReceivedCredits", false);
        }

        UserManager.Instance.Save(true);
        StatsManager.Instance.QuickEvent("Incentives_Checked", false);
    }

    public bool TryRateAppFlow(double winMultiplier)
    {
        return UI.TryRateAppFlow(winMultiplier);
    }

    public event System.EventHandler TransitionComplete;
    public event System.EventHandler TransitionMidway;
    public event System.EventHandler<SlotSelectEventArgs> OnSlotSelected;
    /// <summary>
    /// Raised both when the UI asks for the lobby and when the achievements dialog's lobby button
    /// is clicked.
    /// </summary>
    public event System.EventHandler OnGotoLobby;
    public event System.EventHandler OnDirectSlotJump;
    public event System.Action OnDoubleOrNothing;

    void UI_OnDoubleOrNothing()
    {
        if (OnDoubleOrNothing != null)
            OnDoubleOrNothing();
    }

    public void ToggleDoubleOrNothing(bool visible)
    {
        // The button is forced hidden whenever the "DON" experiment value equals 4, whatever the
        // caller asked for.
        if (UserManager.Instance.GetExperiment("DON") == 4)
            visible = false;
        UI.ToggleDoubleOrNothing(visible);
    }

    public void ToggleWatchToEarn(bool visible)
    {
        // Users who are not eligible never see the button. The impression is logged only when the
        // button is actually shown.
        if (!AdManager.Instance.EligableForWatchToEarn())
            visible = false;
        UI.ToggleWatchToEarn(visible);
        if (visible) AdManager.Instance.LogEvent("watchToEarnButtonImpression", "megabet");
    }

    public void ShowWatchToEarnDialog()
    {
        UI.WatchToEarnDialog.Open("afterBonus", false);
        UI.Modal = ModalMode.Dialog;
    }

    /// <summary>
    /// The background receives "TriggerEffects" with the trigger point. The effect is skipped
    /// quietly when no component handles it.
    /// </summary>
    public void TriggerEffect(TriggerPoint trigger)
    {
        Background.SendMessage("TriggerEffects", trigger, SendMessageOptions.DontRequireReceiver);
    }
}
