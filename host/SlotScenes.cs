// The host's "Slot" scene (the MayanLoad loading screen) and the machine levels it loads
// additively: the GameObjects and the public fields a Unity scene would set. Art is blank.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using UnityEngine;

public static class SlotScenes
{
	// Level indices: "Slot" is SlotLevel, machine i of Machines is FirstMachineLevel + i.
	public const int SlotLevel = 20;
	public const int FirstMachineLevel = 21;

	// The machines of the bundle config and the bonus view each one shows (GameLogic.Bonus).
	public static readonly string[] Machines = { "Classic", "Offer", "Pairs", "HiLo", "Wheel", "Pachinko", "HighRoller" };
	static readonly string[] BonusViews = { "PickRandomBonusView", "DealNoDealBonusView", "FindPairBonusView", "HiLoBonusView", "WheelBonusView", "PachinkoBonusView", "PickRandomBonusView" };

	public static void Register()
	{
		EngineHost.RegisterScene("Slot", SlotLevel, BuildSlot);
		for (int i = 0; i < Machines.Length; i++)
		{
			int machine = i;
			EngineHost.RegisterScene("Machine" + Machines[i], FirstMachineLevel + i, () => BuildMachine(machine));
		}
	}

	// The loading screen: MayanLoad loads the machine level of the LoadTarget behind it (the newest:
	// on a jump from a machine the one before is still there until the end of this frame).
	static void BuildSlot()
	{
		LoadTarget[] targets = UnityEngine.Object.FindObjectsOfType<LoadTarget>();
		LoadTarget target = targets[targets.Length - 1];
		int machine = Array.IndexOf(Machines, target.MachineName);
		if (machine < 0)
			throw new ArgumentException("no machine level for " + target.MachineName);

		GameObject root = new GameObject("Loading");
		MayanLoad load = Add<MayanLoad>(root);
		load.LevelToLoad = FirstMachineLevel + machine;
		load.LoadingCamera = Add<Camera>(Child(root, "LoadingCamera"));
		load.Content = Child(root, "Content");
		load.Progress = Add<tk2dUIProgressBar>(Child(load.Content, "Progress"));
		load.ContinueButton = Add<tk2dUIItem>(Child(load.Content, "ContinueButton"));
		load.BG = Child(load.Content, "BG");
	}

	// One machine level: "UI" (UILogic and its dialogs), "Game" (its screens, background and, last
	// so that it starts after the screens, GameLogic) and the prefabs GameLogic and the slot views
	// clone. The level is built inactive and then activated, so every field is set before Awake.
	static void BuildMachine(int machine)
	{
		string name = Machines[machine];
		TextAsset bonusConfig = Resources.Load(name + "Bonus") as TextAsset;
		JsonElement items;
		itemCount = bonusConfig != null && JsonDocument.Parse(bonusConfig.bytes).RootElement.TryGetProperty("Items", out items) ? items.GetInt32() : 12;
		prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		UILogic ui = BuildUI(name == "HighRoller");

		GameObject game = new GameObject("Game");
		game.SetActive(false);
		GameObject reel = Prefab("Reel");
		GameObject symbol = Prefab("Symbol");
		Add<tk2dSpriteAnimator>(symbol);
		Add<tk2dClippedSprite>(Child(symbol, "SymbolImage"));
		Add<tk2dClippedSprite>(Child(symbol, "SymbolBG"));
		SymbolView symbolView = Add<SymbolView>(symbol);
		symbolView.SymbolImage = Named(symbol, "SymbolImage");
		symbolView.SymbolBG = Named(symbol, "SymbolBG");
		Fill(symbolView);
		ReelView reelView = Add<ReelView>(reel);
		reelView.SymbolPrefab = symbol;
		reelView.StickyEffect = Prefab("StickyEffect");
		Fill(reelView);

		GameObject doubleOrNothing = Prefab("DoubleOrNothing");

		// The screens start before GameLogic, which reads their machines in its Start.
		SlotMachineView main = BuildSlotView(game, "MainSlot", name, name, true);
		SlotMachineView freeSpin = BuildSlotView(game, "FreeSpinSlot", name, name + "FreeSpin", false);
		GameObject bonusObject = Child(game, "Bonus");
		ScreenBehavior bonus = (ScreenBehavior)Add(bonusObject, typeof(GameLogic).Assembly.GetType(BonusViews[machine]));
		bonus.ScreenType = "Bonus";
		Set(bonus, "MachineName", name);
		Set(bonus, "ConfigName", name + "Bonus");
		GameObject result = Prefab("Result");
		Add<tk2dTextMesh>(Child(result, "Text"));
		Add<tk2dSprite>(Child(result, "Sprite"));
		Set(bonus, "ResultPrefab", result);
		ScreenBehavior doubleView = Add<DoubleOrNothingView>(doubleOrNothing);
		doubleView.ScreenType = "DoubleOrNothing";

		BGManager background = Add<BGManager>(Child(game, "Background"));
		Fill(background);
		tk2dSpriteCollectionData artSet = Add<tk2dSpriteCollectionData>(Child(game, "ArtSet"));

		GameLogic logic = Add<GameLogic>(Child(game, "Logic"));
		logic.UI = ui;
		logic.Screens = new ScreenBehavior[] { main, freeSpin, bonus, doubleView };
		logic.MainSlot = main;
		logic.FreeSpinSlot = freeSpin;
		logic.Bonus = bonus;
		logic.DoubleOrNothingPrefab = doubleView;
		logic.ReelPrefab = reel;
		logic.Background = background;
		logic.ArtSet = artSet;
		logic.HelpDialog = ui.HelpDialog;
		foreach (ScreenBehavior screen in logic.Screens)
		{
			Set(screen, "GameLogic", logic);
			Fill(screen);
		}
		ui.gameObject.SetActive(true);
		game.SetActive(true);
	}

	static SlotMachineView BuildSlotView(GameObject game, string objectName, string machineName, string configName, bool primary)
	{
		GameObject go = Child(game, objectName);
		SlotMachineView view = Add<SlotMachineView>(go);
		view.ScreenType = objectName;
		view.MachineName = machineName;
		view.SlotConfigName = configName;
		view.IsPrimarySlot = primary;
		view.ReelRect = new Vector4 { x = -500, y = 300, z = 1000, w = 600 };
		GameObject spawner = Prefab("DooberSpawner");
		Fill(Add<DooberEmitter>(spawner));
		view.DooberSpawnerPrefab = spawner;
		GameObject highlight = Prefab("Highlight");
		Fill(Add<Highlight>(highlight));
		view.HighlightEffect = highlight;
		view.PaylineRenderer = Prefab("PaylineRenderer");
		Add<Trail>(view.PaylineRenderer);
		view.BorderRenderer = Prefab("BorderRenderer");
		Add<Trail>(view.BorderRenderer);
		view.SwapAnimationDoober = Add<SwapAnimationDoober>(Prefab("SwapAnimationDoober"));
		view.ResourceGrantDoober = Add<Doober>(Prefab("ResourceGrantDoober"));
		Add<tk2dSprite>(view.ResourceGrantDoober.gameObject);
		return view;
	}

	// The UI: HUD buttons wired to UILogic's handlers, every dialog, text and camera UILogic uses.
	static UILogic BuildUI(bool highRoller)
	{
		GameObject root = new GameObject("UI");
		root.SetActive(false);
		UILogic ui = Add<UILogic>(root);
		ui.Camera = Add<Camera>(Child(root, "Camera"));
		ui.FlipCamera = Add<Camera>(Child(root, "FlipCamera"));
		ui.FlashingShader = Shader.Find("Flashing");
		ui.NormalShader = Shader.Find("Normal");

		GameObject hud = Child(root, "HUD");
		ui.SlotUI = new GameObject[] { hud };
		tk2dUIItem spin = Button(hud, "SpinButton", root, null, "UISpin_Down", "UISpin_Up");
		ui.SpinButtonArt = Add<tk2dSprite>(Child(spin.gameObject, "SpinButtonArt"));
		ui.SpinButtonText = Add<tk2dTextMesh>(Child(spin.gameObject, "SpinButtonText"));
		ui.BetAddButton = Button(hud, "BetAddButton", root, "UIAddBet", null, null);
		ui.BetSubtractButton = Button(hud, "BetSubtractButton", root, "UISubBet", null, null);
		Button(hud, "MenuButton", root, "UIMenu", null, null);
		Fill(Add<QuestButton>(Button(hud, "QuestsButton", root, "UIQuests", null, null).gameObject));
		ui.CreditDisplay = Add<tk2dTextMesh>(Child(hud, "CreditDisplay"));
		ui.BetDisplay = Add<tk2dTextMesh>(Child(hud, "BetDisplay"));
		ui.WinDisplay = Add<tk2dTextMesh>(Child(hud, "WinDisplay"));
		ui.NotifDisplay = Add<tk2dTextMesh>(Child(hud, "NotifDisplay"));
		ui.LevelUI = Add<LevelUI>(Child(hud, "LevelUI"));
		ui.AchievementUI = Child(hud, "AchievementUI");
		Add<tk2dUIItem>(Child(ui.AchievementUI, "HelpTrigger"));
		ui.AchievementButton = Add<tk2dUIItem>(Child(ui.AchievementUI, "AchievementButton"));
		ui.FireText = Add<tk2dTextMesh>(Child(ui.AchievementUI, "FireText"));
		ui.WaterText = Add<tk2dTextMesh>(Child(ui.AchievementUI, "WaterText"));
		ui.LightningText = Add<tk2dTextMesh>(Child(ui.AchievementUI, "LightningText"));
		MoreGamesButton moreGames = Add<MoreGamesButton>(Child(root, "MoreGamesButton"));
		ui.MoreGamesButton = Add<tk2dUIItem>(moreGames.gameObject);
		moreGames.PlacementName = "more_games";
		moreGames.Notif = Add<NotifJewel>(Child(moreGames.gameObject, "Notif"));
		moreGames.Notif.DateTimeKey = "MoreGamesNotif";
		MoreGamesButtonArtCycle art = Add<MoreGamesButtonArtCycle>(moreGames.gameObject);
		art.Sprites = new tk2dSprite[3];
		for (int i = 0; i < art.Sprites.Length; i++)
			art.Sprites[i] = Add<tk2dSprite>(Child(moreGames.gameObject, "Art" + (i + 1)));

		// Dialogs start hidden, except help, which a machine opens with (a high-roller one opens
		// with its achievements dialog).
		ui.TransitionDialog = Child(root, "TransitionDialog");
		Button(ui.TransitionDialog, "ConfirmButton", root, "UITransitionConfirm", null, null);
		ui.FreeSpinSummaryDialog = Child(root, "FreeSpinSummaryDialog");
		Add<tk2dTextMesh>(Child(ui.FreeSpinSummaryDialog, "Text"));
		ui.HelpDialog = Add<HelpDialog>(Child(root, "HelpDialog"));
		ui.PurchaseDialog = Add<PurchaseDialog>(Child(root, "PurchaseDialog"));
		ui.PurchaseDialog.Buttons = new PurchaseButton[6];
		for (int i = 0; i < ui.PurchaseDialog.Buttons.Length; i++)
		{
			GameObject button = Child(ui.PurchaseDialog.gameObject, "PurchaseButton" + (i + 1));
			Add<tk2dUIItem>(button);
			ui.PurchaseDialog.Buttons[i] = Add<PurchaseButton>(button);
		}
		ui.RateAppFlow = Add<RateAppFlow>(Child(root, "RateAppFlow"));
		ui.RateAppFlow.RateAppDialog = Add<RateAppDialog>(Child(ui.RateAppFlow.gameObject, "RateAppDialog"));
		ui.RateAppFlow.RateAppDialog.StarButton = new tk2dUIItem[5];
		for (int i = 0; i < 5; i++)
			ui.RateAppFlow.RateAppDialog.StarButton[i] = Add<tk2dUIItem>(Child(ui.RateAppFlow.RateAppDialog.gameObject, "StarButton" + (i + 1)));
		ui.QuestDialog = Add<QuestDialog>(Child(root, "QuestDialog"));
		FBViralDialog viral = Add<FBViralDialog>(Child(root, "FBViralDialog"));
		Fill(viral);
		Button(hud, "FacebookButton", viral.gameObject, "Open", null, null);
		Wire(viral.InviteButton, viral.gameObject, "InviteChain");
		Wire(viral.LogInButton, viral.gameObject, "GrantLoginReward");
		MFSDialog gifts = Add<MFSDialog>(Child(root, "MFSDialog"));
		Fill(gifts);
		Fill(Add<NetworkIssuesDialog>(Child(root, "NetworkIssuesDialog")));
		UserModNotif notif = Add<UserModNotif>(Child(root, "UserModNotif"));
		Fill(notif);
		ui.UserModNotif = notif;
		Button(notif.gameObject, "PlayButton", notif.gameObject, "UIPlay", null, null);
		if (highRoller)
		{
			ui.AchievementsDialog = Add<AchievementDialog>(Prefab("AchievementsDialog"));
			Fill(ui.AchievementsDialog);
			Panel(ui.AchievementsDialog.LockedDialog, ui.AchievementsDialog.LockedText);
			ui.AchievementInfoDialog = Add<AchievementInfoDialog>(Prefab("AchievementInfoDialog"));
			Fill(ui.AchievementInfoDialog);
		}
		Fill(ui);
		// The menu's more-games item carries its own button, as the HUD's does.
		Add<MoreGamesButton>(ui.MenuDialog.MoreGamesButton.gameObject).PlacementName = moreGames.PlacementName;
		// These dialogs stay active and show or hide a panel that holds their buttons and texts.
		Panel(ui.PurchaseDialog.WaitingDialog, ui.PurchaseDialog.CloseWaitingDialogButton, ui.PurchaseDialog.CustomerSupportButton, ui.PurchaseDialog.WaitingDialogText);
		Panel(ui.PurchaseDialog.Content, Children(ui.PurchaseDialog.gameObject, ui.PurchaseDialog.Content, ui.PurchaseDialog.WaitingDialog));
		Panel(ui.QuestDialog.ScrollContainer.gameObject, Children(ui.QuestDialog.gameObject, ui.QuestDialog.ScrollContainer.gameObject));
		ui.QuestDialog.ScrollContainer.contentContainer = ui.QuestDialog.ContentContainer;
		Panel(viral.Content, Children(viral.gameObject, viral.Content));
		foreach (string dialog in new string[] { "TransitionDialog", "FreeSpinSummaryDialog", "LevelUpDialog", "GenericTextDialog", "MenuDialog",
			"OutOfCreditsDialog", "BigWin", "BetReminderDialog", "QuestCompleteDialog", "WatchToEarnDialog",
			"RedeemedCreditsDialog", "MFSDialog", "NetworkIssuesDialog", "UserModNotif", "ModalBG", "BoardWinDisplay",
			"LargeNotifDisplay", "DoubleOrNothingButton", "WatchToEarnButton" })
			Named(root, dialog).SetActive(false);
		ui.HelpDialog.gameObject.SetActive(!highRoller);
		foreach (string dialog in new string[] { "RateAppDialog", "RateAppRequest", "RateAppFeedback" })
			Named(ui.RateAppFlow.gameObject, dialog).SetActive(false);
		return ui;
	}

	// Moves the parts under panel and hides it.
	static void Panel(GameObject panel, params Component[] parts)
	{
		foreach (Component part in parts)
			part.transform.parent = panel.transform;
		panel.SetActive(false);
	}

	// The children of go other than those kept.
	static Component[] Children(GameObject go, params GameObject[] kept)
	{
		List<Component> children = new List<Component>();
		for (int i = 0; i < go.transform.childCount; i++)
			if (Array.IndexOf(kept, go.transform.GetChild(i).gameObject) < 0)
				children.Add(go.transform.GetChild(i));
		return children.ToArray();
	}

	static void Wire(tk2dUIItem item, GameObject target, string click)
	{
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = click;
	}

	// A button under parent that sends its click, down and up to target's methods of those names.
	static tk2dUIItem Button(GameObject parent, string name, GameObject target, string click, string down, string up)
	{
		tk2dUIItem item = Add<tk2dUIItem>(Child(parent, name));
		Add<tk2dSprite>(item.gameObject);
		Wire(item, target, click);
		item.SendMessageOnDownMethodName = down;
		item.SendMessageOnUpMethodName = up;
		return item;
	}

	// The machine level's prefabs hang under the inactive root "Prefabs": they stay out of the
	// frame loop, and a clone made by Instantiate comes out active, as from a prefab asset.
	static GameObject prefabs;

	static GameObject Prefab(string name)
	{
		return Child(prefabs, name);
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Named(GameObject parent, string name)
	{
		return parent.transform.FindChild(name).gameObject;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	static Component Add(GameObject go, Type type)
	{
		return (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
	}

	static void Set(Component c, string field, object value)
	{
		FieldInfo f = c.GetType().GetField(field);
		if (f != null)
			f.SetValue(c, value);
	}

	// How many buttons (and texts) an array of them gets: the pick bonus's "Items" when its config
	// names them, else twelve.
	static int itemCount = 12;

	// Fills every unset public field of c as a scene would: a GameObject, text, button, sprite,
	// camera or game component gets a child object named after the field (a button with its
	// sprite), a "...Prefab" field a prefab (game components, new or set by the builder, are filled
	// the same way); arrays of buttons or texts get itemCount, other arrays and lists start empty.
	// The game logic links are set by hand.
	static void Fill(Component c)
	{
		Fill(c, new HashSet<Component>());
	}

	static void Fill(Component c, HashSet<Component> done)
	{
		if (!done.Add(c))
			return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			object value = f.GetValue(c);
			if (t.IsValueType || t == typeof(string) || typeof(Delegate).IsAssignableFrom(t) || Array.IndexOf(Unfilled, f.Name) >= 0)
				continue;
			if (value != null && t.IsArray)
			{
				foreach (object item in (Array)value)
					if (item is Component && item.GetType().Assembly == typeof(GameLogic).Assembly)
						Fill((Component)item, done);
			}
			else if (value == null && t.IsArray)
			{
				Type element = t.GetElementType();
				bool parts = element == typeof(tk2dUIItem) || element == typeof(tk2dTextMesh);
				Array items = Array.CreateInstance(element, parts ? itemCount : 0);
				for (int i = 0; i < items.Length; i++)
				{
					Component item = Add(Child(c.gameObject, f.Name + (i + 1)), element);
					if (element == typeof(tk2dUIItem))
						Add<tk2dSprite>(item.gameObject);
					items.SetValue(item, i);
				}
				f.SetValue(c, items);
			}
			else if (value == null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				f.SetValue(c, Activator.CreateInstance(t));
			else if (value == null && f.Name.Contains("Prefab"))
			{
				GameObject prefab = Prefab(f.Name.Replace("Prefab", ""));
				if (t == typeof(GameObject))
					f.SetValue(c, prefab);
				else if (typeof(Component).IsAssignableFrom(t))
				{
					Component added = Add(prefab, t);
					f.SetValue(c, added);
					if (t.Assembly == typeof(GameLogic).Assembly)
						Fill(added, done);
				}
			}
			else if (value == null && t == typeof(GameObject))
				f.SetValue(c, Child(c.gameObject, f.Name));
			else if (value == null && t == typeof(Shader))
				f.SetValue(c, Shader.Find(f.Name));
			else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(GameLogic) && t != typeof(UILogic) && !typeof(ScreenBehavior).IsAssignableFrom(t))
			{
				Component added = value == null ? Add(Child(c.gameObject, f.Name), t) : (Component)value;
				f.SetValue(c, added);
				if (value == null && t == typeof(tk2dUIItem))
					Add<tk2dSprite>(added.gameObject);
				if (t.Assembly == typeof(GameLogic).Assembly)
					Fill(added, done);
				else
					EmptyArrays(added);
			}
		}
	}

	// An outside component (as a sprite animation library) starts with empty lists, not null.
	static void EmptyArrays(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType.IsArray && f.GetValue(c) == null)
				f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
	}

	// Fields a scene leaves empty: the achievement dialogs exist only on the high-roller machine;
	// the symbol background effect is optional.
	static readonly string[] Unfilled = { "AchievementsDialog", "AchievementInfoDialog", "SymbolBGEffectPrefab" };
}
