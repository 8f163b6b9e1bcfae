/*
 * Runs the view side of a slot machine screen. Start chooses a config asset by experiment variant,
 * builds the SlotMachine model and a state machine, and creates one ReelView per reel. After that,
 * the view turns touches and state-machine requests into reel motion, effects and events. Input
 * leaves through the Raise methods and their events, and results come back through
 * DisplayAnimation, StopSpinning and the sticky-symbol methods. Effects, highlights and doober
 * emitters sit in grids indexed [reel][row] that BuildEffects fills, and spawned lines, borders
 * and win prefabs are tracked so StopAnimations can remove them. A timer queue polled in Update
 * runs delayed callbacks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using Holoville.HOTween;

public class SlotMachineView : ScreenBehavior {
	public GameObject Content;
	/// <summary>
	/// Layout math treats ReelRect as x = left edge, y = top edge, z = total width and w = total
	/// height in Content's local space. Rows count downward from the top, so each cell is z /
	/// ReelCount wide and w / VisibleSymbolsPerReel tall.
	/// </summary>
	public Vector4 ReelRect;
	public tk2dTextMesh PaylineWinDisplay;
	public GameObject PaylineRenderer;
	public GameObject BorderRenderer;
	public bool DisplayBordersOnWin;
	public GameObject StaticPaylineRenderer;
	public GameLogic GameLogic;
	public GameObject DooberSpawnerPrefab;
	public GameObject DooberTarget;
	public string MachineName;
	public string SlotConfigName;
	public GameObject HighlightEffect;
	public tk2dSpriteAnimation AnimationLibrary;
	public GameObject BGDim;
	public SwapAnimationDoober SwapAnimationDoober;
	public SymbolBGEffect SymbolBGEffectPrefab;
	public GameObject SyncHiddenPrefab;
	/// <summary>
	/// Only the primary slot builds the help dialog in Start.
	/// </summary>
	public bool IsPrimarySlot;
	public Doober ResourceGrantDoober;
	public List<GameObject> ResourceGrantEffects;

	/// <summary>
	/// These grids are indexed [reel][row] and stay null until BuildEffects runs. A BGEffects cell
	/// is null when no SymbolBGEffectPrefab is assigned.
	/// </summary>
	private List<List<DooberEmitter>> DooberSpawners;
	private List<List<SymbolBGEffect>> BGEffects;
	private List<List<Highlight>> SymbolHighlights;
	/// <summary>
	/// Holds one highlight per reel, each covering the reel's full height.
	/// </summary>
	private List<Highlight> ReelHighlights;

	public event EventHandler OnSpin;
	public event EventHandler OnClearAnimations;
	public event EventHandler<BetChangedEventArgs> OnBetChanged;
	public event EventHandler<ReelTouchedEventArgs> OnReelTouched;
	public event EventHandler OnScreenTouched;
	public event EventHandler<SpinCompleteEventArgs> OnSpinComplete;
	public event EventHandler OnWaitComplete;
	public event EventHandler<FreeSpinEventArgs> OnFreeSpin;
	public event EventHandler OnBonusRound;
	public event EventHandler OnDouble;
	public event EventHandler OnCannotAffordSpin;
	public event EventHandler OnAnimationComplete;

	/// <summary>
	/// When true and no modal UI is open, Update lets the player drag the reels and flick them into
	/// a spin.
	/// </summary>
	public bool DragModeEnabled { get; set; }

	public SlotConfig Config;
	/// <summary>
	/// This buffer is reused every frame to collect due timer entries, because TimerQueue cannot be
	/// changed while it is being enumerated.
	/// </summary>
	private List<TimerEntry> matchedTimerEntries = new List<TimerEntry>();

	private User User;

	/// <summary>
	/// The as-cast gives null when StateMachine is not a SlotsStateMachine.
	/// </summary>
	protected SlotsStateMachine SlotsStateMachine
	{
		get { return StateMachine as SlotsStateMachine; }
	}

	public SlotMachine Machine
	{
		get;
		private set;
	}

	/// <summary>
	/// Holds the delayed callbacks added by AddTimerEntry. The list is unsorted, so Update checks
	/// every entry each frame.
	/// </summary>
	private List<TimerEntry> TimerQueue;

	private void Start()
	{	
		DragModeEnabled = false;

		TimerQueue = new List<TimerEntry>();
		User = UserManager.Instance.User;

		TextAsset configData;

		// The experiment value chooses the asset variant. A machine-specific override experiment,
		// when present, replaces the global value.
		int economyVariant = UserManager.Instance.GetExperiment("E3");
		if(UserManager.Instance.HasExperiment(MachineName + "EconOverride"))
		{
			economyVariant = UserManager.Instance.GetExperiment(MachineName + "EconOverride");
		}

		// Variants 1 and 3 load the assets with the _b suffix, and any other value loads the plain
		// names. The latest downloaded bundle is used when one exists; otherwise the asset comes
		// from built-in Resources.
		if((economyVariant == 1) || (economyVariant == 3))
		{
			if(SlotLoader.LatestLoader != null)
			{
				configData = SlotLoader.LatestLoader.Bundle.Load(SlotConfigName + "_b") as TextAsset;
			}
			else
			{
				configData = Resources.Load(SlotConfigName + "_b") as TextAsset;
			}
		}
		else
		{
			if(SlotLoader.LatestLoader != null)
			{
				configData = SlotLoader.LatestLoader.Bundle.Load(SlotConfigName) as TextAsset;
			}
			else
			{
				configData = Resources.Load(SlotConfigName) as TextAsset;
			}
		}
		// If neither source has the asset, configData is null and reading its bytes throws here.
		Stream configStream = new MemoryStream(configData.bytes);

		Debug.Log("Loaded!!!");

		Config = new SlotConfig(configStream);

		MachineResultCollection results = null;
		// A managed config also needs a results asset, chosen by the same variant and source
		// rules, with "Results" or "_bResults" appended. An unmanaged machine gets null results.
		if(Config.IsManaged())
		{
			TextAsset managedResults;
			if((economyVariant == 1) || (economyVariant == 3))
			{
				if(SlotLoader.LatestLoader != null)
				{
					managedResults = SlotLoader.LatestLoader.Bundle.Load(SlotConfigName + "_bResults") as TextAsset;
				}
				else
				{
					managedResults = Resources.Load(SlotConfigName + "_bResults") as TextAsset;
				}
			}
			else
			{
				if(SlotLoader.LatestLoader != null)
				{
					managedResults = SlotLoader.LatestLoader.Bundle.Load(SlotConfigName + "Results") as TextAsset;
				}
				else
				{
					managedResults = Resources.Load(SlotConfigName + "Results") as TextAsset;
				}
			}
			Stream resultsStream = new MemoryStream(managedResults.bytes);

			results = new MachineResultCollection();
			results.ReadFromFile(resultsStream);
		}

		Machine = new SlotMachine(Config, results);

		if(IsPrimarySlot)
		{
			GameLogic.HelpDialog.BuildDialog(Config, GameLogic.ArtSet);
		}

		// Both state machines start idle. They are created before the reels, so a state machine
		// exists before any reel can raise events.
		if(Config.AutoSpin)
		{
			StateMachine = new AutoSpinSlotsStateMachine(Machine, User, this, GameLogic);
			StateMachine.TransitionTo(new IdleGameState());	
		}
		else
		{
			StateMachine = new SlotsStateMachine(Machine, User, this, GameLogic);
			StateMachine.TransitionTo(new IdleGameState());
		}

		// BuildReels copies settings from Config, so Config must be assigned first. Each reel then
		// takes its strip from Config.Layout[i], which therefore needs one entry per reel, and
		// starts at a random integer position.
		BuildReels(Config.ReelCount);
		for(int i = 0; i < Reels.Count; i++)
		{
			ReelView reel = Reels[i];
			reel.VisibleSymbols = Config.VisibleSymbolsPerReel;
			reel.SymbolBG = Config.SymbolBG;
			reel.Symbols = Config.Layout[i];
			reel.ReelPosition = UnityEngine.Random.Range(0, reel.Symbols.Count - 1);
			reel.SwapAnimationDoober = SwapAnimationDoober;
			reel.MachineName = MachineName;
		}

		RemoveBGDim();
		UpdateAchievementResources();
	}

	/// <summary>
	/// Holds the snap-back tweens from the last short drag. Spin kills them so they stop moving the
	/// reels once a real spin starts.
	/// </summary>
	List<Tweener> DragTweens = new List<Tweener>();

	/// <summary>
	/// A press that hits layer 8 sets dragging. lastWorldTouch keeps the previous hit point, and
	/// dragDelta totals the symbols scrolled since the press, which the snap-back reverses.
	/// </summary>
	bool dragging;
	Vector3 lastWorldTouch;
	float dragDelta;
	/// <summary>
	/// Keeps the most recent drag speed samples, at most 10, in reel heights per second.
	/// </summary>
	List<float> dragVelocity = new List<float>();

	private void Update()
	{
		// An entry is due once fixedTime is strictly past its Time. Due entries are run after the
		// scan finishes, and each is removed whether or not its callback ran. A callback that adds
		// a timer appends to TimerQueue, not to the list being iterated. For example,
		// AddTimerEntry(0.5f, cb) at fixedTime 10 fires on the first frame with fixedTime above
		// 10.5.
		if(TimerQueue.Count > 0)
		{
			foreach(TimerEntry entry in TimerQueue)
			{
				if(entry.Time < Time.fixedTime)
				{
					matchedTimerEntries.Add(entry);
				}
			}

			foreach(TimerEntry entry in matchedTimerEntries)
			{
				// Invalid entries are dropped without calling them, so clearing Valid on a
				// returned entry suppresses its callback.
				if(entry.Valid)
				{
					entry.Callback();
				}
				TimerQueue.Remove(entry);
			}

			matchedTimerEntries.Clear();
		}

		// Drag input is ignored while a modal UI is open. The early returns below end the whole
		// Update for that frame.
		if(DragModeEnabled && GameLogic.UI.Modal == ModalMode.Off)
		{
			bool up = false;
			bool down = false;
			Vector2 clickPosition = Vector2.zero;

			// Touch input is read first. While the left mouse button is held, mouse state replaces
			// it. up is then taken from the mouse button alone.
			if(Input.touches.Length > 0)
			{
				Touch singleTouch = Input.touches[0];

				up = (singleTouch.phase == TouchPhase.Ended || singleTouch.phase == TouchPhase.Canceled || singleTouch.phase == TouchPhase.Ended);
				down = (singleTouch.phase == TouchPhase.Began);
				clickPosition = singleTouch.position;
			}

			if(Input.GetMouseButton(0))
			{
				down = Input.GetMouseButtonDown(0);
				clickPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			}

			up = Input.GetMouseButtonUp(0);


			// A press starts a drag only if its ray hits a collider on layer 8. Starting a drag
			// resets the running totals and clears any showing win animations.
			if(down)
			{
				Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(clickPosition);
				RaycastHit hit;
				if(!Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					return;
				}

				if(hit.collider.gameObject.layer != 8)
				{
					return;
				}

				lastWorldTouch = hit.point;
				dragging = true;
				dragDelta = 0f;
				dragVelocity.Clear();

				RaiseClearAnimations();
			}

			// A release without an active drag leaves Update.
			if(up)
			{
				if(!dragging)
				{
					return;
				}

				dragging = false;

				// The samples are averaged and scaled by visible symbols, which turns reel heights
				// per second into symbols per second. With 3 visible symbols and samples averaging
				// 1.5, the result is 4.5, which exceeds 4 and becomes the spin speed. An average
				// of 1 gives 3 and snaps back instead.
				float avg = 0f;
				foreach(float velocity in dragVelocity)
				{
					avg += velocity;
				}
				avg /= dragVelocity.Count;

				avg *= Config.VisibleSymbolsPerReel;

				if(avg > 4f)
				{
					DragSpin(avg);
				}
				else
				{
					// A slow release tweens every reel by -dragDelta over one second to undo the
					// drag. Drag mode stays off until a tween's OnComplete turns it back on, which
					// stops a new drag from fighting the tweens.
					DragModeEnabled = false;
					DragTweens.Clear();
					for(int i = 0; i < Config.ReelCount; i++)
					{
						DragTweens.Add(HOTween.To(Reels[i], 1f, new TweenParms()
							.Prop("ReelPosition", -dragDelta, true)
							.Ease(EaseType.EaseOutBack)
							.OnComplete(() => {
								DragModeEnabled = true;
							})));
					}
				}
			}

			if(dragging)
			{
				Ray ray = tk2dCamera.Instance.camera.ScreenPointToRay(clickPosition);
				RaycastHit hit;
				if(!Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					return;
				}

				// This converts the finger's vertical movement into a fraction of the reel height.
				// If ReelRect.w is 600 and the hit point rises 100 units, delta is 1/6, and
				// RollReel turns that into 0.5 symbols with 3 visible.
				float delta = -(lastWorldTouch - hit.point).y / ReelRect.w;
				
				// The speed sample has the opposite sign to delta, so only drags that move the hit
				// point downward can average above the spin threshold.
				dragVelocity.Add((lastWorldTouch - hit.point).y / ReelRect.w / Time.deltaTime);
				if(dragVelocity.Count > 10)
				{
					dragVelocity.RemoveAt(0);
				}

				RollReel(delta);

				// The ray is cast again after rolling, and its hit point becomes the new reference
				// for the next frame's delta.
				ray = tk2dCamera.Instance.camera.ScreenPointToRay(clickPosition);
				if(!Physics.Raycast(ray, out hit, float.PositiveInfinity))
				{
					return;
				}
				
				lastWorldTouch = hit.point;
			}
		}
	}

	/// <summary>
	/// Moves every reel by the same amount in symbols. The total also goes into dragDelta so a
	/// snap-back can return the reels to where the press started.
	/// </summary>
	public void RollReel(float amount)
	{
		for(int i = 0; i < Config.ReelCount; ++i)
		{
			this.Reels[i].ReelPosition += amount * Config.VisibleSymbolsPerReel;
		}
		dragDelta += amount * Config.VisibleSymbolsPerReel;
	}

	public void SetReelSpinSpeed(float speed)
	{
		for(int i = 0; i < Config.ReelCount; ++i)
		{
			this.Reels[i].SpinSpeed = speed;
		}
	}

	/// <summary>
	/// Stopping PaylineSpray by name works because ShowAllPaylines starts it by name. Killing the
	/// drag tweens keeps them from pushing the reels during the spin.
	/// </summary>
	public void Spin()
	{
		StopCoroutine("PaylineSpray");

		foreach(Tweener tween in DragTweens)
		{
			tween.Kill();
		}

		SetReelSpinSpeed(Config.SpinningSpeed);
		RaiseSpin();
	}

	/// <summary>
	/// Uses the flick speed as the spin speed instead of Config.SpinningSpeed, and leaves drag
	/// tweens running.
	/// </summary>
	public void DragSpin(float velocity)
	{
		SetReelSpinSpeed(velocity);
		RaiseSpin();
	}

	/// <summary>
	/// Cancels any pending Invoke of DelayedSpinEnd so a late SpinEnd cannot reach the background
	/// after a new spin has started.
	/// </summary>
	public void SpinningStarted()
	{
		GameLogic.Background.SendMessage("SpinStart", SendMessageOptions.DontRequireReceiver);
		CancelInvoke("DelayedSpinEnd");
	}

	public void SpinningComplete()
	{
		// During autospin the background gets no SpinEnd between spins.
		if (GameLogic.Autospinning)
				return;

		DelayedSpinEnd();
	}

	public void DelayedSpinEnd()
	{
		GameLogic.Background.SendMessage("SpinEnd", SendMessageOptions.DontRequireReceiver);
	}




	/// <summary>
	/// Builds one emitter, one highlight and one optional background effect for each visible cell,
	/// plus one highlight per reel. This must run after Start has set Config, and before anything
	/// that indexes these grids.
	/// </summary>
	public void BuildEffects()
	{
		DooberSpawners = new List<List<DooberEmitter>>();
		SymbolHighlights = new List<List<Highlight>>();
		ReelHighlights = new List<Highlight>();
		BGEffects = new List<List<SymbolBGEffect>>();

		for(int i = 0; i < Config.ReelCount; i++)
		{
			List<DooberEmitter> emitters = new List<DooberEmitter>();
			List<Highlight> highlights = new List<Highlight>();
			List<SymbolBGEffect> bgeffects = new List<SymbolBGEffect>();
			for(int j = 0; j < Config.VisibleSymbolsPerReel; j++)
			{
				GameObject spawner = (GameObject)GameObject.Instantiate(DooberSpawnerPrefab, Vector3.zero, Quaternion.identity);
				spawner.transform.parent = Content.transform;
				// This is the cell centre. With ReelRect (-300, 200, 600, 450), 5 reels and 3
				// rows, cells are 120 by 150. Reel 1, row 2 then sits at x = -300 + 1.5 * 120 =
				// -120 and y = 200 - 2.5 * 150 = -175.
				spawner.transform.localPosition =  new Vector3(ReelRect.x + (i + 0.5f) * (ReelRect.z / Config.ReelCount), ReelRect.y - (j + 0.5f) * (ReelRect.w / Config.VisibleSymbolsPerReel), -0.5f);
				// Pushes the emitter 800 units along the direction from its world position toward
				// the world origin.
				Vector3 delta = Vector3.zero - spawner.transform.position;
				delta.Normalize();
				delta *= 800f;
				spawner.transform.localPosition += delta;
				spawner.transform.localRotation = Quaternion.identity;
				
				spawner.GetComponent<DooberEmitter>().Target = DooberTarget;
				
				emitters.Add(spawner.GetComponent<DooberEmitter>());
				// A cell highlight starts at the cell's top-left corner and uses a negative
				// height, so its box extends downward.
				highlights.Add(BuildHighlight(ReelRect.x + (i * (ReelRect.z / Config.ReelCount)), ReelRect.y - (j * (ReelRect.w / Config.VisibleSymbolsPerReel)), -0.12f, ReelRect.z / Config.ReelCount, -(ReelRect.w / Config.VisibleSymbolsPerReel)));
				
				SymbolBGEffect bgeffect = null;
				if(SymbolBGEffectPrefab != null)
				{
					// Background effects sit at the cell centre and stay inactive until something
					// plays them.
					bgeffect = (SymbolBGEffect)GameObject.Instantiate(SymbolBGEffectPrefab, Vector3.zero, Quaternion.identity);
					bgeffect.transform.parent = Content.transform;
					bgeffect.transform.localPosition =  new Vector3(ReelRect.x + (i + 0.5f) * (ReelRect.z / Config.ReelCount), ReelRect.y - (j + 0.5f) * (ReelRect.w / Config.VisibleSymbolsPerReel), -0.05f);
					bgeffect.gameObject.SetActive(false);
				}
				
				bgeffects.Add(bgeffect);
				
			}
			ReelHighlights.Add(BuildHighlight(ReelRect.x + (i * (ReelRect.z / Config.ReelCount)), ReelRect.y, -0.12f, ReelRect.z / Config.ReelCount, -ReelRect.w));
			SymbolHighlights.Add(highlights);
			DooberSpawners.Add(emitters);
			BGEffects.Add(bgeffects);
		}
	}

	/// <summary>
	/// Creates the highlight under Content with its origin and box set, and returns it inactive.
	/// ShowSymbolHighlight and ShowReelHighlight activate it later.
	/// </summary>
	public Highlight BuildHighlight(float x, float y, float z, float width, float height)
	{
		GameObject highlightObject = (GameObject)GameObject.Instantiate(HighlightEffect, Vector3.zero, Quaternion.identity);
		highlightObject.transform.parent = Content.transform;
		highlightObject.transform.localRotation = Quaternion.identity;

		Highlight highlight = highlightObject.GetComponent<Highlight>();
		highlight.Origin = new Vector3(x, y, z);
		highlight.Box = new Vector2(width, height);
		
		highlightObject.SetActive(false);
		
		return highlight;
	}

	/// <summary>
	/// x is the reel and y is the visible row, matching the [reel][row] grid layout.
	/// </summary>
	public void ShowSymbolHighlight(int x, int y)
	{
		SymbolHighlights[x][y].gameObject.SetActive(true);
		SymbolHighlights[x][y].Play();
	}
	
	public void ShowReelHighlight(int reelNum)
	{
		ReelHighlights[reelNum].gameObject.SetActive(true);
		ReelHighlights[reelNum].Play();
	}

	/// <summary>
	/// SymbolHighlights and ReelHighlights are null until BuildEffects runs, so this needs
	/// BuildEffects first.
	/// </summary>
	public void HideAllHighlights()
	{
		foreach(List<Highlight> reelHighlights in SymbolHighlights)
		{
			foreach(Highlight highlight in reelHighlights)
			{
				highlight.Stop();
				highlight.gameObject.SetActive(false);
			}
		}

		foreach(Highlight highlight in ReelHighlights)
		{
			highlight.Stop();
			highlight.gameObject.SetActive(false);
		}
	}

	private List<ReelView> reels;

	/// <summary>
	/// Replaces the reel list and lays the reels out left to right, each ReelRect.z / count wide
	/// and placed at its left edge.
	/// </summary>
	public void BuildReels(int count)
	{
		reels = new List<ReelView>();

		for(int i = 0; i < count; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate(GameLogic.ReelPrefab, Vector3.zero, Quaternion.identity);

			go.transform.parent = Content.transform;
			go.transform.localPosition = new Vector3(ReelRect.x + (i * (ReelRect.z / count)), ReelRect.y, -0.1f);
			go.transform.localRotation = Quaternion.identity;

			ReelView view = go.GetComponent<ReelView>();
			view.AvoidEdgeWilds = Config.AvoidEdgeWilds;
			view.ArtSet = GameLogic.ArtSet;
			view.OnSpinCompleted += reelView_OnSpinCompleted;
			// The lambda captures view, which is declared inside the loop, so each reel's handler
			// reports that reel's own ReelIndex when the event fires.
			view.OnReelTouched += (sender, e) => RaiseReelTouched(view.ReelIndex);
			view.Size = new Vector2(ReelRect.z / count, ReelRect.w);
			view.SyncHiddenPrefab = SyncHiddenPrefab;
			view.ReelIndex = i;
			view.SlotConfig = Config;

			reels.Add(view);
		}
	}

	public List<ReelView> Reels
	{
		get
		{
			return reels;
		}
	}

	public void ChangeReelSpeeds(float speed)
	{
		for(int i = 0; i < Config.ReelCount; i++)
		{
			Reels[i].ChangeReelSpeeds(speed);
		}
	}

	/// <summary>
	/// Each Raise method first checks whether the event has subscribers, because invoking an event
	/// with none throws.
	/// </summary>
	public void RaiseSpin()
	{
		if (OnSpin != null)
			OnSpin(this, EventArgs.Empty);
	}

	public void RaiseClearAnimations()
	{
		if (OnClearAnimations != null)
			OnClearAnimations(this, EventArgs.Empty);
	}

	public void RaiseBetChanged(float newBet)
	{
		if (OnBetChanged != null)
			OnBetChanged(this, new BetChangedEventArgs() { BetValue = newBet });
	}

	public void RaiseReelTouched(int reelIndex)
	{
		if (OnReelTouched != null)
			OnReelTouched(this, new ReelTouchedEventArgs() { ReelIndex = reelIndex });
	}

	public void RaiseScreenTouched()
	{
		if (OnScreenTouched != null)
			OnScreenTouched(this, EventArgs.Empty);
	}

	public void RaiseSpinComplete(int reelIndex)
	{
		if (OnSpinComplete != null)
			OnSpinComplete(this, new SpinCompleteEventArgs() { ReelIndex = reelIndex });
	}

	/// <summary>
	/// The spin pattern chooses the bool passed to each reel. With "Alternating", reels 0, 2 and 4
	/// of five get true and reels 1 and 3 get false. "AllUpwards" passes false to every reel, and
	/// any other pattern passes true.
	/// </summary>
	public void StartSpinningAllReels()
	{
		SlotsAudioManager.Instance.Play(Resources.Load("Audio/Reel_Start") as AudioClip);
		
		for(int i = 0; i < Reels.Count; i++)
		{
			if (Config.SpinPattern == "Alternating")
				Reels[i].StartSpin(1.0f, (i % 2 == 0));

			else if (Config.SpinPattern == "AllUpwards")
				Reels[i].StartSpin(1.0f, false);

			else
				Reels[i].StartSpin(1.0f, true);
		}
	}

	public void StopAnimations(bool cancellationAnimation = false)
	{
		// Clears lines, symbol animations, highlights, the board win, the payline label and
		// background effects before removing tracked prefabs.
		ClearLines();
		StopAllSymbolAnimations();
		HideAllHighlights();
		GameLogic.UI.StopShowBoardWin();
		PaylineWinDisplay.gameObject.SetActive(false);
		CancelBGAnimations();

		// Tracked prefabs are removed before the cancel prefabs are created, so the new cancel
		// effect is not destroyed along with the old ones.
		RemoveAddedPrefabs();
		
		if(cancellationAnimation)
		{
			InstantiatePrefabs(GameLogic.Background.AnimationCancelPrefabs, PaylineWinDisplay.transform.position);
		}
	}

	/// <summary>
	/// Entries may already be destroyed, which Unity's null check catches. The list is emptied
	/// afterward.
	/// </summary>
	public void RemoveAddedPrefabs()
	{
		foreach(GameObject go in AddedPrefabs)
		{
			if(go != null)
			{
				Destroy(go);
			}
		}
		AddedPrefabs.Clear();
	}

	/// <summary>
	/// Only sets cells to true and never clears one, so several payline masks can be ORed together.
	/// It covers the first length reels of target. Cells the contributor lacks are skipped, but
	/// target needs at least length reels.
	/// </summary>
	public void CombineMasks(MachineMask target, MachineMask contributor, int length)
	{
		for(int x = 0; x < length; x++)
		{
			for(int y = 0; y < target[x].Count; y++)
			{
				if(contributor.Count > x && contributor[x].Count > y && contributor[x][y])
				{
					target[x][y] = true;
				}
			}
		}
	}

	private List<GameObject> AddedPrefabs = new List<GameObject>();

	/// <summary>
	/// The first two type checks are independent ifs. From WinningLineAnimation onward the checks
	/// form one else-if chain, so only the first matching type in that chain runs.
	/// </summary>
	public void DisplayAnimation(SlotAnimation anim)
	{
		if (anim is AllWinningLinesAnimations)
		{
			// Builds an all-false mask of ReelCount reels by VisibleSymbolsPerReel rows, so
			// CombineMasks and the scatter writes have every cell they index.
			MachineMask winMask = new MachineMask();
			for(int i = 0; i < Config.ReelCount; i++)
			{
				winMask.Add(new ReelMask());
			}
			foreach(ReelMask reel in winMask)
			{
				for(int i = 0; i < Config.VisibleSymbolsPerReel; i++)
				{
					reel.Add(false);
				}
			}
			
			foreach(WinningLine line in (anim as AllWinningLinesAnimations).Lines)
			{
				// Payout.Count limits each line to its leading winning reels. A line winning on 3
				// of 5 reels marks only its rows on reels 0 to 2.
				CombineMasks(winMask, line.Payline.Mask, line.Payout.Count);
				
				if(!DisplayBordersOnWin)
				{
					DisplayTrail(line, false, 1.0f, anim.Duration);
				}
			}
			
			if(DisplayBordersOnWin)
			{
				DisplayBorders(null, winMask, false, 1.0f, 0.0f);
			}
			
			// Scatter matches are marked cell by cell, since they do not follow a payline.
			foreach(WinningScatter scatter in (anim as AllWinningLinesAnimations).Scatters)
			{
				foreach(Point2 point in scatter.Matches)
				{
					winMask[Convert.ToInt32(point.x)][Convert.ToInt32(point.y)] = true;
					
				}
			}
			
			FocusSymbols(winMask, FocusLevel.FlashAnimation);
			
			// The win tier chooses which set of background prefabs to spawn. They are tracked in
			// AddedPrefabs.
			switch((anim as AllWinningLinesAnimations).BigWin)
			{
			case BigWinType.Not:
				InstantiatePrefabs(GameLogic.Background.StandardWinPrefabs);
				break;
			case BigWinType.BigWin:
				InstantiatePrefabs(GameLogic.Background.BigWinPrefabs);	
				break;
			case BigWinType.MegaWin:
				InstantiatePrefabs(GameLogic.Background.MegaWinPrefabs);
				break;
			case BigWinType.EpicWin:
				InstantiatePrefabs(GameLogic.Background.EpicWinPrefabs);
				break;
			case BigWinType.FiveOfAKind:
				InstantiatePrefabs(GameLogic.Background.FiveOfAKindWinPrefabs);
				break;
			}
			
			// A big win shows the board win with both flags set and plays the tier banner. If a
			// big-win background animation is configured, it runs through the banner's callback; a
			// normal win plays the win background animation directly.
			if((anim as AllWinningLinesAnimations).BigWin != BigWinType.Not)
			{
				GameLogic.UI.ShowBoardWin((anim as AllWinningLinesAnimations).Reward, anim.Duration, (anim as AllWinningLinesAnimations).Deltas, true, true);
				if(String.IsNullOrEmpty(GameLogic.Background.BigWinBGAnimation))
				{
					GameLogic.UI.ShowBoardBigWin(anim.Duration, (anim as AllWinningLinesAnimations).BigWin);
				}
				else
				{
					GameLogic.UI.ShowBoardBigWin(anim.Duration, (anim as AllWinningLinesAnimations).BigWin, () => { PlayBGAnimation(1.2f, GameLogic.Background.BigWinBGAnimation);} );
				}
			}
			else
			{
				GameLogic.UI.ShowBoardWin((anim as AllWinningLinesAnimations).Reward, anim.Duration, (anim as AllWinningLinesAnimations).Deltas, false, false);
				PlayBGAnimation(1.2f, GameLogic.Background.WinBGAnimation);
			}
			
			if(!String.IsNullOrEmpty((anim as AllWinningLinesAnimations).WinSound))
			{
				GameLogic.DuckBGAudio(SlotsAudioManager.Instance.PlaySound((anim as AllWinningLinesAnimations).WinSound, MachineName));
			}
			
			// Credits are refreshed here except under the auto-spin state machine.
			if (!(this.StateMachine is AutoSpinSlotsStateMachine))
			{
				GameLogic.UI.UpdateCredits(User.Credits);
			}
			
			ApplyBGDim();
		}
		
		if(anim is DoubleExpBannerAnimation)
		{
			GameLogic.UI.ShowBoardBigWin(anim.Duration, BigWinType.DoubleExp);
		}
		
		// A single line gets either borders around its winning cells or a payline trail, both with
		// the payout label, and then its symbols are focused.
		if(anim is WinningLineAnimation)
		{
			WinningLine line = (anim as WinningLineAnimation).Line;
			
			if(DisplayBordersOnWin)
			{
				MachineMask winMask = new MachineMask();
				for(int i = 0; i < Config.ReelCount; i++)
				{
					winMask.Add(new ReelMask());
				}
				foreach(ReelMask reel in winMask)
				{
					for(int i = 0; i < Config.VisibleSymbolsPerReel; i++)
					{
						reel.Add(false);
					}
				}
				CombineMasks(winMask, line.Payline.Mask, line.Payout.Count);
				DisplayBorders(line, winMask, true, 1.0f, 0.0f);
			}
			else
			{
				DisplayTrail(line, true, 1.0f, 0.0f);
			}
			
			
			FocusSymbols(line, FocusLevel.Animation);
			ApplyBGDim();
		}
		else if(anim is WinningScatterAnimation)
		{
			
			WinningScatter scatter = (anim as WinningScatterAnimation).Scatter;
			
			FocusSymbols(scatter, FocusLevel.Bright);
			
			ApplyBGDim();
		}
		else if (anim is ShowFreeSpinSummaryDialogAnimation)
		{
			GameLogic.DisplayFreeSpinDialog((anim as ShowFreeSpinSummaryDialogAnimation).TotalWinnings);
		}
		else if (anim is ExpGrantAnimation)
		{		
			ExpGrantAnimation animation = anim as ExpGrantAnimation;
			
			// The number of doobers depends on the player's level and the grant count. They are
			// emitted from the cell at the item's position, and that symbol shows its flair.
			int count = GameConfig.Instance.NumberOfXpDoobers(UserManager.Instance.User.Level.LevelNum, animation.Count);
			DooberSpawners[System.Convert.ToInt32(animation.Item.Pos.x)][System.Convert.ToInt32(animation.Item.Pos.y)].Emit(count, 0.1f, Rect.MinMaxRect(-40,  40, 40, -40));
			
			Reels[System.Convert.ToInt32(animation.Item.Pos.x)].GetSymbolAtRelative(System.Convert.ToInt32(animation.Item.Pos.y)).ShowFlair();
			
			if (animation.TriggerExpBar)
			{
				GameLogic.UI.UpdateExp(User.Exp);
				SlotsAudioManager.Instance.PlaySound("Diamonds_Appear", MachineName, 0.4f);
			}
		}
		else if(anim is ShowLevelUpDialogAnimation)
		{
			// Each dialog case clears the board and stops autospin first. Most cases then raise
			// AnimationComplete only when their dialog closes, so listeners wait for the player.
			StopAnimations();
			
			GameLogic.UI.ShowLevelUpDialog((anim as ShowLevelUpDialogAnimation).Level);
			GameLogic.Autospinning  = false;
		}
		else if(anim is ShowHighRollerUnlockAnimation)
		{
			StopAnimations();
			
			GenericTextDialog dialog = GameLogic.UI.ShowHighRollerUnlockDialog((anim as ShowHighRollerUnlockAnimation).Config);
			GameLogic.Autospinning = false;
			
			dialog.OnClose += () => {
				RaiseAnimationComplete();
			};
		}
		else if(anim is ShowAchievementCompletedAnimation)
		{
			StopAnimations();
			GameLogic.ShowAchievementInfoDialog((anim as ShowAchievementCompletedAnimation).Achievement);
			GameLogic.Autospinning = false;
			GameLogic.TriggerEffect(TriggerPoint.AchievementComplete);
			
			GameLogic.UI.UpdateCredits(User.Credits);
			
			GameLogic.AchievementInfoDialog.OnClose += () => {
				RaiseAnimationComplete();
			};
			
		}
		else if(anim is ShowAchievementTierCompletedAnimation)
		{
			Engine.Config.AchievementGroupReward reward = (anim as ShowAchievementTierCompletedAnimation).AchievementReward;
			StopAnimations();
			GenericTextDialog dialog = GameLogic.UI.ShowGenericTextDialog(reward.RewardText);
			
			dialog.OnClose += () => {
			RaiseAnimationComplete();
		};
		}
		else if(anim is BonusSymbolTriggeredAnimation)
		{
			BonusAnimateSymbols((anim as BonusSymbolTriggeredAnimation).Symbol);
			ApplyBGDim();
		}
		else if (anim is ApplyStickySymbolsAnimation)
		{
			UpdateStickySymbols((anim as ApplyStickySymbolsAnimation).Stickies, true, true);
		}
		else if (anim is UpdateStickySymbolsAnimation)
		{
			UpdateStickySymbols((anim as UpdateStickySymbolsAnimation).Stickies, false, false);
		}
		else if (anim is LockStickySymbolsAnimation)
		{
			UpdateStickySymbols((anim as LockStickySymbolsAnimation).Stickies, true, false);
		}
		else if (anim is SwapSymbolAnimation)
		{
			// Each swap target starts 0.2 seconds after the previous one, so three targets begin
			// at 0, 0.2 and 0.4 seconds. The swap sound plays once if there is any target.
			SwapSymbolAnimation swapper = anim as SwapSymbolAnimation;
			for(int i = 0; i < swapper.Targets.Count; i++)
			{
				PlaySwapAnimation(swapper.Targets[i].x, swapper.Targets[i].y, swapper.Targets[i].Symbol, "Lotus", (i * 0.2f) );
			}
			
			if(swapper.Targets.Count > 0)
			{
				SlotsAudioManager.Instance.PlaySound("SwapSound", MachineName);
			}
		}
		else if (anim is WaitForBlockingDialog)
		{
			GameLogic.WaitForBlockingDialog();
		}
		else if (anim is ShiftReelsAnimation)
		{
			RemoveBGDim();
			
			// Finds the reel with the largest absolute shift, and only that reel gets true as
			// Shift's second argument. Because the comparison is strict, the first reel wins a
			// tie: shifts [0, -2, 2, 1] pick reel 1. If every shift is zero, maxIndex stays -1 and
			// no reel is flagged.
			List<int> shiftList = (anim as ShiftReelsAnimation).Shifts;
			int maxMove = 0;
			int maxIndex = -1;
			for(int i = 0; i < shiftList.Count; i++)
			{
				if(Math.Abs(shiftList[i]) > maxMove)
				{
					maxIndex = i;
					maxMove = Math.Abs(shiftList[i]);
				}
			}
			
			for(int i = 0; i < shiftList.Count; i++)
			{
				
				// Reels with a zero shift are not moved and their background effects are not
				// played.
				if(shiftList[i] != 0)
				{
					Reels[i].Shift(shiftList[i], i == maxIndex);
					foreach(SymbolBGEffect effect in BGEffects[i])
					{
						if(effect != null)
						{ 
							effect.Display(Math.Abs(shiftList[i]), shiftList[i] > 0, GameLogic.Background.ShiftingBGAnimation);
						}
					}
				}
			}
		}
		else if (anim is NoShiftReelsAnimation)
		{
			foreach(ReelView reel in Reels)
			{
				reel.ClearNonVisibleSwappedSymbols();
			}
		}
		else if (anim is ShowPostWinAd)
		{
			AdManager.Instance.TriggerAdHook("after_bonus_win_resolution");
		}
		else if (anim is ResouceGrantAnimation)
		{
			ResouceGrantAnimation grant = anim as ResouceGrantAnimation;
			
			// The doober starts at the granting cell's emitter and flies to DooberTarget. The
			// resource counters are refreshed when the doober dies.
			Doober doober = Instantiate(ResourceGrantDoober, DooberSpawners[grant.ReelIndex][grant.ReelPos].transform.position, Quaternion.identity) as Doober;
			
			doober.GetComponent<tk2dSprite>().SetSprite(grant.Resource.Name);
			doober.UseTarget(DooberTarget, new Rect());
			doober.transform.localScale = Vector3.one;
			doober.OnDie += () => {
				UpdateAchievementResources();
			};
			
			GameObject effect = null;
			// The extra effect is the first entry in ResourceGrantEffects whose name contains the
			// resource name. If none matches, no effect is spawned.
			foreach(GameObject fx in ResourceGrantEffects)
			{
				if(fx.name.Contains(grant.Resource.Name))
				{
					effect = fx;
					break;
				}
			}
			
			if(effect != null)
			{
				Instantiate(effect, DooberSpawners[grant.ReelIndex][grant.ReelPos].transform.position, Quaternion.identity);
			}
			
			foreach(ReelView view in Reels)
			{
				view.ClearResourceGrantSymbols();
			}
		}
	}

	/// <summary>
	/// Looks up the UILogic instance on every call and writes the Fire, Water and Lightning
	/// resource counts into its labels.
	/// </summary>
	private void UpdateAchievementResources()
	{
		UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));
		
		ui.FireText.text = User.GetResource("Fire").Count.ToString();
		ui.WaterText.text = User.GetResource("Water").Count.ToString();
		ui.LightningText.text = User.GetResource("Lightning").Count.ToString();
	}

	/// <summary>
	/// Each instance is parented to Content at local zero. When pos is given, it is then moved to
	/// that world position. Every instance is tracked so RemoveAddedPrefabs can destroy it.
	/// </summary>
	private void InstantiatePrefabs(GameObject[] prefabs, Vector3? pos = null)
	{
		foreach(GameObject prefab in prefabs)
		{	
			GameObject instance = GameObject.Instantiate(prefab) as GameObject;
			instance.transform.parent = this.Content.transform;
			instance.transform.localPosition = Vector3.zero;
			if(pos != null)
			{
				instance.transform.position = (Vector3)pos;
			}
			AddedPrefabs.Add(instance);
		}
	}

	/// <summary>
	/// Does nothing before BuildEffects or when no animation name is given. Null cells from a
	/// missing prefab are skipped.
	/// </summary>
	private void PlayBGAnimation(float length, string animation)
	{
		if(BGEffects != null && !String.IsNullOrEmpty(animation))
		{
			foreach(List<SymbolBGEffect> reelEffects in BGEffects)
			{
				foreach(SymbolBGEffect effect in reelEffects)
				{
					if(effect != null)
					{ 
						effect.Display(length, true, animation);
					}
				}
			}
		}
	}

	private void CancelBGAnimations()
	{
		if(BGEffects != null)
		{
			foreach(List<SymbolBGEffect> reelEffects in BGEffects)
			{
				foreach(SymbolBGEffect effect in reelEffects)
				{
					if(effect != null)
					{ 
						effect.CancelAnimation();
					}
				}
			}
		}
	}

	private void PlaySwapAnimation(int x, int y, Symbol target, string animation, float delay)
	{
		Debug.Log("Swap Animation at " + x + " " + y);
		Reels[x].PlaySwapAnimation(y, target, animation, delay);
	}

	/// <summary>
	/// The board text lasts 0.1 seconds per payline, matching PaylineSpray's step, so 20 paylines
	/// give 2 seconds. The coroutine is started by name so Spin can stop it by name.
	/// </summary>
	public void ShowAllPaylines()
	{
		GameLogic.UI.ShowBoardText("Paylines", Config.Paylines.Count * 0.1f);
		StartCoroutine("PaylineSpray");
	}

	/// <summary>
	/// Draws each configured payline as a trail, one every 0.1 seconds. It builds a WinningLine
	/// with only Payline set, so no payout label is shown.
	/// </summary>
	public IEnumerator PaylineSpray()
	{
		foreach(Payline payline in Config.Paylines)
		{
			WinningLine line = new WinningLine();
			line.Payline = payline;
			
			DisplayTrail(line, false, 1.0f, 0.0f);
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// The returned entry can be kept by the caller. Its Valid flag is checked before the callback
	/// runs.
	/// </summary>
	public TimerEntry AddTimerEntry(float delta, Action callback)
	{
		TimerEntry entry = new TimerEntry { Callback = callback, Time = Time.fixedTime + delta };
		TimerQueue.Add(entry);
		return entry;
	}

	/// <summary>
	/// Stops the reel at the final position of the state machine's last spin result, so a spin
	/// result must already exist.
	/// </summary>
	public void StopSpinning(int reelIndex, bool instant, List<int> anticipationSymbols)
	{
		Reels[reelIndex].CompleteSpinAt(this.SlotsStateMachine.LastSpin.Result.FinalPositions[reelIndex], false, anticipationSymbols);
	}

	/// <summary>
	/// grants needs an entry for every reel index.
	/// </summary>
	public void SetResourceGrantSymbols(List<List<Resource>> grants)
	{
		for(int i = 0; i < Reels.Count; i++)
		{
			Reels[i].ResourceGrantSymbols = grants[i];
		}
	}

	private void reelView_OnSpinCompleted(object sender, EventArgs e)
	{
		// Converts the sender into its reel index. A sender that is not in reels gives -1.
		RaiseSpinComplete(reels.IndexOf(sender as ReelView));
	}

	private List<GameObject> RenderedLines = new List<GameObject>();

	private void DisplayLine(WinningLine line)
	{
		ClearLines();

		GameObject lineObject = (GameObject)GameObject.Instantiate(PaylineRenderer, Vector3.zero, Quaternion.identity);
		Trail trail = lineObject.GetComponent<Trail>();
		lineObject.transform.parent = Content.transform;
		lineObject.transform.localRotation = Quaternion.identity;
		lineObject.transform.localPosition = Vector3.zero;

		Trail.Point[] points = new Trail.Point[line.Payline.Mask.Count + 2];
		points[0] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[0], 0, 0), Quaternion.identity);

		for(int i = 0; i < line.Payline.Mask.Count; i++)
		{
			points[i+1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[i], i, 1), Quaternion.identity);
			if(i == System.Math.Floor(Config.ReelCount / 2f))
			{
				PaylineWinDisplay.gameObject.SetActive(true);
				PaylineWinDisplay.text = line.Payout.GetScaledPayout(User.BetAmount, User, line.Multiplier).Count.ToString();
				PaylineWinDisplay.Commit();
				Vector3 pos = ConvertMaskToGlobalPosition(line.Payline.Mask[i], i, 1);
				pos.z = PaylineWinDisplay.transform.localPosition.z;
				PaylineWinDisplay.transform.localPosition = pos;
			}
		}

		points[line.Payline.Mask.Count + 1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), Quaternion.identity);

		trail.requiredPoints = points;
		trail.lifeTime = 10.0f;
		trail.BuildLine();

		RenderedLines.Add(lineObject);
	}

	/// <summary>
	/// Draws an animated border around every marked cell of mask. line is used only when
	/// displayWinning is true, and a lifeTime of 0 keeps the prefab's own trail life.
	/// </summary>
	private void DisplayBorders(WinningLine line, MachineMask mask, bool displayWinning = false, float speedScale = 1, float lifeTime = 0)
	{
		for(int i = 0; i < mask.Count; i++)
		{
			for(int j = 0; j < mask[i].Count; j++)
			{
				if(mask[i][j])
				{
					GameObject lineObject = (GameObject)GameObject.Instantiate(BorderRenderer, Vector3.zero, Quaternion.identity);
					if(lifeTime != 0) lineObject.GetComponent<Trail>().lifeTime = lifeTime;
					lineObject.transform.parent = Content.transform;
					lineObject.transform.localRotation = Quaternion.identity;

					Sequence borderSeq = new Sequence();
					
					// The rect's y is the bottom edge of the cell. With top 200 and rows 150 tall,
					// index 1 gives y = -100 and covers -100 to 50.
					Rect rectPos = ConvertMaskIndexToGlobalRect(mask[i], i, j);
					lineObject.transform.localRotation = Quaternion.identity;
					Vector3 s1 = new Vector3(rectPos.x, (rectPos.y), 0.1f);
					Vector3 s2 = new Vector3(rectPos.x + rectPos.width, (rectPos.y), 0.1f);
					Vector3 s3 = new Vector3(rectPos.x + rectPos.width, (rectPos.y + rectPos.height), 0.1f);
					Vector3 s4 = new Vector3(rectPos.x, (rectPos.y + rectPos.height), 0.1f);
					// The border starts at the bottom-right corner and moves through bottom-left,
					// top-left and top-right back to bottom-right. Each side takes 0.2 /
					// speedScale seconds, about 0.8 seconds in total, and the object is destroyed
					// after one more second.
					borderSeq.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", s1)));
					borderSeq.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", s4)));
					borderSeq.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", s3)));
					borderSeq.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", s2)));
					
					borderSeq.AppendInterval(1.0f);
					borderSeq.AppendCallback(() => {Destroy(lineObject.gameObject);});
					
					lineObject.transform.localPosition = s2;
					
					// The payout label goes on the middle reel, Floor(ReelCount / 2), which is
					// reel 2 for both 5 and 4 reels.
					if(displayWinning && i == System.Math.Floor(Config.ReelCount / 2f))
					{
						PaylineWinDisplay.gameObject.SetActive(true);
						PaylineWinDisplay.text = line.Payout.GetScaledPayout(User.BetAmount, User, line.Multiplier).Count.ToString();
						PaylineWinDisplay.Commit();
						PaylineWinDisplay.transform.position = Vector3.Lerp(Vector3.zero, new Vector3(rectPos.x + rectPos.width / 2.0f, rectPos.y + rectPos.height / 2.0f + 90, PaylineWinDisplay.transform.parent.position.z), 1200.0f / (PaylineWinDisplay.transform.parent.position.z));
					}
					
					RenderedLines.Add(lineObject);
					TrailSequences.Add(borderSeq);
					borderSeq.Play();
				}
			}
		}
	}

	/// <summary>
	/// Moves a trail object along the payline. It starts at the left edge of reel 0, passes the
	/// centre of each reel's marked row, and ends at the right edge of the last reel.
	/// </summary>
	private void DisplayTrail(WinningLine line, bool displayWinning = false, float speedScale = 1, float lifeTime = 0)
	{
		GameObject lineObject = (GameObject)GameObject.Instantiate(PaylineRenderer, Vector3.zero, Quaternion.identity);
		if(lifeTime != 0) lineObject.GetComponent<Trail>().lifeTime = lifeTime;
		lineObject.transform.parent = Content.transform;
		lineObject.transform.localRotation = Quaternion.identity;
		
		// Has one point per reel plus a final point at the right edge of the last reel.
		Trail.Point[] points = new Trail.Point[line.Payline.Mask.Count + 1];
		lineObject.transform.localPosition = ConvertMaskToGlobalPosition(line.Payline.Mask[0], 0, 0);

		Sequence trailSeq = new Sequence();

		for(int i = 0; i < line.Payline.Mask.Count; i++)
		{
			Vector3 pos = ConvertMaskToGlobalPosition(line.Payline.Mask[i], i, 1);
			points[i] = new Trail.Point(Content.transform.position + pos, Quaternion.identity);
			// The first hop takes 0.05 / speedScale seconds and later hops take 0.1 / speedScale.
			// With the final 0.05 hop, a 5-reel line takes 0.5 seconds at speedScale 1.
			trailSeq.Append(HOTween.To(lineObject.transform, i == 0 ? 0.05f / speedScale : 0.1f / speedScale, new TweenParms().Prop("localPosition", pos, false).Ease(EaseType.Linear)));
			
			if(displayWinning && i == System.Math.Floor(Config.ReelCount / 2f))
			{
				PaylineWinDisplay.gameObject.SetActive(true);
				PaylineWinDisplay.text = line.Payout.GetScaledPayout(User.BetAmount, User, line.Multiplier).Count.ToString();
				PaylineWinDisplay.Commit();
				PaylineWinDisplay.transform.position = Vector3.Lerp(Vector3.zero, new Vector3(pos.x, pos.y + 90, PaylineWinDisplay.transform.parent.position.z), 1200.0f / (PaylineWinDisplay.transform.parent.position.z));
			}
		}

		trailSeq.Append(HOTween.To(lineObject.transform, 0.05f / speedScale, new TweenParms().Prop("localPosition", ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), false).Ease(EaseType.Linear)));

		points[points.Length-1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), Quaternion.identity);

		// The final callback snaps the trail to its end point and stops emission. The null check
		// covers a trail object that was destroyed before the sequence finished.
		trailSeq.AppendCallback(() => {
			if(lineObject != null)
			{
				lineObject.transform.localPosition = ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2);
				lineObject.GetComponent<Trail>().endEmit = true;
			}
		});

		RenderedLines.Add(lineObject);
		TrailSequences.Add(trailSeq);
		trailSeq.Play();

		lineObject.GetComponent<Trail>().requiredPoints = points;

	}

	private void FocusSymbols(MachineMask mask, FocusLevel focusLevel)
	{
		for(int i = 0; i < mask.Count; i++)
		{
			Reels[i].FocusSymbolsInMask(mask[i], AnimationLibrary, focusLevel, i);
		}
	}

	/// <summary>
	/// Payout.Count is treated as the number of leading reels in the win. The remaining reels get
	/// null in place of the payline mask.
	/// </summary>
	private void FocusSymbols(WinningLine line, FocusLevel focusLevel)
	{
		for(int i = 0; i < line.Payout.Count; i++)
		{
			Reels[i].FocusSymbolsInMask(line.Payline.Mask[i], AnimationLibrary, focusLevel, i);
		}

		for(int i = line.Payout.Count; i < Config.ReelCount; i++)
		{
			Reels[i].FocusSymbolsInMask(null, AnimationLibrary, focusLevel, i);
		}
	}

	/// <summary>
	/// Focuses every visible symbol on each reel whose name matches the scatter's payout symbol.
	/// </summary>
	private void FocusSymbols(WinningScatter scatter, FocusLevel focusLevel)
	{
		for(int i = 0; i < Config.ReelCount; i++)
		{
			Reels[i].FocusSymbolsOfName(scatter.Payout.Symbol.Name, focusLevel);
		}
	}

	private void BonusAnimateSymbols(Symbol symbol)
	{
		for(int i = 0; i < Config.ReelCount; i++)
		{
			Reels[i].BonusAnimateSymbols(symbol, AnimationLibrary);
		}
	}

	private void StopAllSymbolAnimations()
	{
		for(int i = 0; i < Reels.Count; i++)
		{
			Reels[i].StopAllSymbolAnimations();
		}

		RemoveBGDim();
	}
	
	private void DimEverything()
	{
		for(int i = 0; i < Reels.Count; i++)
		{
			Reels[i].DimEverything();
		}
		
		ApplyBGDim();
	}

	/// <summary>
	/// edgeOffset 0, 1 and 2 give the reel's left edge, centre and right edge. y is the centre of
	/// the first marked row. With ReelRect (-300, 200, 600, 450) and 5 reels of 3 rows, reel 2 row
	/// 1 at offset 1 gives (0, -25). A mask with no marked row gives Vector3.zero.
	/// </summary>
	private Vector3 ConvertMaskToGlobalPosition(ReelMask lineMask, int reelNumber, int edgeOffset = 1)
	{
		float symbolWidth = ReelRect.z / Config.ReelCount;
		float symbolHeight = ReelRect.w / Config.VisibleSymbolsPerReel;
		for(int i = 0; i < lineMask.Count; i++)
		{
			if(lineMask[i])
			{
				return new Vector3(ReelRect.x + (symbolWidth * reelNumber) + (edgeOffset * (symbolWidth / 2.0f)), ReelRect.y - (i * (symbolHeight)) - (symbolHeight / 2.0f), -0.15f);
			}
		}

		return Vector3.zero;
	}

	private Rect ConvertMaskToGlobalRect(ReelMask lineMask, int reelNumber)
	{
		float symbolWidth = ReelRect.z / Config.ReelCount;
		float symbolHeight = ReelRect.w / Config.VisibleSymbolsPerReel;

		float xPos = ReelRect.x + (symbolWidth * reelNumber);
		float yPos = 0.0f;
		
		for(int i = 0; i < lineMask.Count; i++)
		{
			if(lineMask[i])
			{
				yPos = ReelRect.y - (i * (symbolHeight)) - (symbolHeight);
				break;
			}
		}
		
		return new Rect(xPos, yPos, symbolWidth, symbolHeight);
	}

	/// <summary>
	/// If index is not marked, yPos stays 0 while x and size are still set.
	/// </summary>
	private Rect ConvertMaskIndexToGlobalRect(ReelMask lineMask, int reelNumber, int index)
	{
		float symbolWidth = ReelRect.z / Config.ReelCount;
		float symbolHeight = ReelRect.w / Config.VisibleSymbolsPerReel;

		float xPos = ReelRect.x + (symbolWidth * reelNumber);
		float yPos = 0.0f;
		
		if(lineMask[index])
		{
			yPos = ReelRect.y - (index * (symbolHeight)) - (symbolHeight);

		}
			
		return new Rect(xPos, yPos, symbolWidth, symbolHeight);
	}

	private List<Sequence> TrailSequences = new List<Sequence>();

	/// <summary>
	/// Sequences are killed before their lines are removed, so border and trail callbacks cannot
	/// run on removed objects. Lines with a Trail are told to Die, and other lines are destroyed.
	/// </summary>
	private void ClearLines()
	{
		foreach(Sequence sequence in TrailSequences)
		{
			sequence.Kill();
		}
		TrailSequences.Clear();
		
		foreach(GameObject renderedLine in RenderedLines)
		{
			if(renderedLine != null && renderedLine.GetComponent<Trail>() != null)
			{
				renderedLine.GetComponent<Trail>().Die();
			}
			else
			{
				Destroy(renderedLine);
			}
		}
		RenderedLines.Clear();
	}

	public void PlayFreespinSound()
	{
		if(!String.IsNullOrEmpty(GameLogic.Background.FreeSpinTransitionSound))
		{
			SlotsAudioManager.Instance.PlaySound(GameLogic.Background.FreeSpinTransitionSound, MachineName);
		}
	}
	
	public void PlayBonusSound()
	{
		if(!String.IsNullOrEmpty(GameLogic.Background.BonusTransitionSound))
		{
			SlotsAudioManager.Instance.PlaySound(GameLogic.Background.BonusTransitionSound, MachineName);
		}
	}

	public void StopSounds()
	{
		SlotsAudioManager.Instance.Stop();
	}

	public void RaiseWaitComplete()
	{
		if (OnWaitComplete != null)
			OnWaitComplete(this, EventArgs.Empty);
	}

	public void RaiseFreeSpin(string tradeSource = null)
	{
		if (OnFreeSpin != null)
			OnFreeSpin(this, new FreeSpinEventArgs(tradeSource));
	}
	
	public void RaiseBonusRound()
	{
		if (OnBonusRound != null)
			OnBonusRound(this, EventArgs.Empty);
	}

	/// <summary>
	/// Cancels the big-win display, stops autospin and clears animations before notifying OnDouble
	/// listeners.
	/// </summary>
	public void RaiseDouble()
	{
		GameLogic.UI.CancelBigWin();
		
		GameLogic.Autospinning = false;
		RaiseClearAnimations();
		if (OnDouble != null)
			OnDouble(this, EventArgs.Empty);
	}

	public void RaiseCannotAffordSpin()
	{
		if (OnCannotAffordSpin != null)
			OnCannotAffordSpin(this, EventArgs.Empty);
	}


	public void RaiseAnimationComplete()
	{
		if (OnAnimationComplete != null)
			OnAnimationComplete(this, EventArgs.Empty);
	}
	
	public void DelayedRaiseAnimationComplete()
	{
		Debug.Log("RAISING ANIMATION COMPLETE");
		if (OnAnimationComplete != null)
		{
			OnAnimationComplete(this, EventArgs.Empty);
			Debug.Log("RAISING ANIMATION COMPLETE");
		}
	}
	
	/// <summary>
	/// Renders the view once through cam into a 2048 by 1536 temporary texture. It turns that
	/// texture into a centred, pixel-perfect sprite at Content's depth, returns the sprite
	/// inactive, and deactivates the camera again.
	/// </summary>
	public GameObject TakeSnapshot(Camera cam)
	{
		cam.gameObject.SetActive(true);
		cam.transform.position = transform.position;
		cam.transform.rotation = transform.rotation;
		
		cam.targetTexture = RenderTexture.GetTemporary(2048, 1536);
		cam.Render();
		GameObject go = tk2dSprite.CreateFromTexture(cam.targetTexture, tk2dSpriteCollectionSize.ForResolution(1.0f, 2048, 1536), new Rect(0, 0, 2048, 1536), new Vector2(1024, 768));
		
		go.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + Content.transform.localPosition.z);
		go.GetComponent<tk2dSprite>().MakePixelPerfect();
		go.SetActive(false);
		
		cam.gameObject.SetActive(false);
		
		return go;
	}
	
	public void SaveUser()
	{
		UserManager.Instance.Save(false);
	}

	private IEnumerator DelaySave()
	{
		for(int i = 0; i < 10; i++)
		{
			yield return new WaitForEndOfFrame();
		}
		
		UserManager.Instance.Save(false);
	}

	private void ApplyBGDim()
	{
		if(BGDim != null)
		{
			BGDim.SetActive(true);
		}
	}
	
	private void RemoveBGDim()
	{
		if(BGDim != null)
		{
			BGDim.SetActive(false);
		}
	}

	public void WipeStickySymbols()
	{
		for(int i = 0; i < Config.ReelCount; i++)
		{
			reels[i].WipeStickySymbols();
		}
	}

	/// <summary>
	/// The subclass type of stickies[0] decides how the whole list is handled, and an empty list
	/// does nothing. Only the melting case dims the board, and only when dimmable is true.
	/// </summary>
	public void UpdateStickySymbols(List<StickySymbolBuff> stickies, bool endOfSpin = true, bool dimmable = false)
	{
		if(stickies.Count == 0)
		{
			return;
		}
		
		bool playRevealSound = false;
		
		if(stickies[0] is MeltingStickySymbolBuff && dimmable)
		{
			DimEverything();
		}
		
		for(int i = 0; i < Config.ReelCount; i++)
		{
			// Collects the buffs whose X is reel i. Each reel's effect starts 0.05 seconds after
			// the previous reel's, so reel 3 starts at 0.15 seconds.
			List<StickySymbolBuff> stickySymbols = new List<StickySymbolBuff>();
			
			foreach(StickySymbolBuff sticky in stickies)
			{
				if(sticky.X == i)
				{
					stickySymbols.Add(sticky);
				}
			}
			
			if(stickies[0] is MeltingStickySymbolBuff)
			{
				// The config is read from GameLogic.CurrentScreen rather than from this view. The
				// count comes from the second ':'-separated token of StickyClearPattern, and a
				// count of 3 looks up symbols Wild0, Wild1 and Wild2. Find adds null for a name
				// that has no symbol.
				List<Symbol> symbols = (GameLogic.CurrentScreen as SlotMachineView).Config.Symbols;
				string pattern = (GameLogic.CurrentScreen as SlotMachineView).Config.StickyClearPattern;
				string[] tokens = pattern.Split(':');
				int stickySymbolCount = System.Convert.ToInt32(tokens[1]);
				
				List<Symbol> stickyWildSymbols = new List<Symbol>();
				for(int j = 0; j < stickySymbolCount; j++)
				{
					stickyWildSymbols.Add(symbols.Find(s => s.Name == "Wild" + j));
				}
				
				reels[i].MeltingStickySymbols(stickySymbols, i * 0.05f, stickyWildSymbols, endOfSpin);
			}
			else if (stickies[0] is SyncHiddenSymbolBuff)
			{
				playRevealSound = true;
				reels[i].ShowSyncHiddenSymbols(stickySymbols, i * 0.05f);
			}
			else if(stickies[0] is SuperStackSymbolBuff)
			{
				// Super-stack buffs are skipped on every reel.
				continue;
			}
			else if (stickies[0] is StickySymbolBuff)
			{
				reels[i].StickySymbols(stickySymbols, i * 0.05f);
			}
		}
		
		// The reveal sound plays once after all reels are started, not once per reel.
		if(playRevealSound)
		{
			SlotsAudioManager.Instance.PlaySound("CloudReveal", MachineName, 0.25f);
		}
	}
}
