/*
 * Draws one slot-machine reel in Unity. A float ReelPosition is mapped onto pooled SymbolView
 * objects, one per reel index near the window, each placed at its row height. Spins and stops are
 * HOTween tweens that drive ReelPosition through its setter, and every set re-lays out the views.
 * Before a stop lands, Swaps redirect the display indices that will come to rest so they show the
 * result symbols, and StickySwaps keep overlay-driven changes on re-created views. Sticky, melting
 * and sync-hidden overlays sit in front of the regular views. VisibleSymbols must be set before
 * Symbols, and StartSpin precedes CompleteSpinAt, which ends by raising OnSpinCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class ReelView : MonoBehaviour {
	public SwapAnimationDoober SwapAnimationDoober;
	public GameObject SymbolPrefab;
	public bool DebugOutput = false;
	public Vector2 Size;
	AudioClip StopSound;
	/// <summary>
	/// The running spin tween or sequence, kept so that a speed change or a stop can kill it; it is
	/// null once a stop has begun.
	/// </summary>
	IHOTweenComponent CurrentTween = null;

	public float SpinSpeed = 20f;
	public List<string> SymbolBG;

	public tk2dSpriteCollectionData	ArtSet;
	public GameObject StickyEffect;

	/// <summary>
	/// Pending display redirects: a view whose reel index equals Target shows the symbol at Source
	/// instead; cleared when a new spin has scrolled one screen and again when a stop begins.
	/// </summary>
	List<SwappedIndex> Swaps = new List<SwappedIndex>();

	/// <summary>
	/// Symbol changes from melting and sync-hidden buffs, keyed by the reel index of the view they
	/// apply to; a view created at that index picks them up ahead of any Swap.
	/// </summary>
	List<StickySwappedIndex> StickySwaps = new List<StickySwappedIndex>();
	public bool AvoidEdgeWilds = false;

	public GameObject SyncHiddenPrefab;

	public string MachineName;
	public int ReelIndex;

	public SlotConfig SlotConfig;

	public event EventHandler OnReelTouched;
	public event EventHandler OnSpinCompleted;
	public event EventHandler OnSpinStarted;

	/// <summary>
	/// Loads the default stop sound, used when no anticipation symbol asks for a hit sound.
	/// </summary>
	void Start() {
		StopSound = Resources.Load("Audio/Reel_Stop") as AudioClip;
	}

	// A touch on the reel's collider arrives as this Unity message.
	void OnMouseDown() {
		if (OnReelTouched != null)
			OnReelTouched(this, EventArgs.Empty);
	}

	/// <summary>
	/// Index of the reel symbol drawn at the top row, fractional while moving; always kept in [0,
	/// Symbols.Count) by the setter.
	/// </summary>
	float reelPosition = 0;
	public float ReelPosition {
		get { return reelPosition; }
		set {
			if(DebugOutput)
				Debug.Log(value + " Frame Time: " + Time.frameCount);

			// The float % keeps the sign of the dividend, so negatives need the loop; with 20
			// symbols, -3.5 % 20 is -3.5 and becomes 16.5.
			value = value % symbols.Count;

			while(value < 0)
				value += symbols.Count;

			this.reelPosition = value;
			if(DebugOutput)
				Debug.Log(this.reelPosition);

			if(DebugOutput)
				Debug.Log("---");
			int currentSymbol = Convert.ToInt32(Math.Floor(value));
			int nextSymbol = currentSymbol - 1;

			if(nextSymbol < 0)
				nextSymbol += symbols.Count;

			float part = value - currentSymbol;

			EnsureExistanceOfVisibleSymbols();

			// Each view sits at its index's distance from the position, scaled to row height: with
			// Size.y 3 and 3 visible rows a row is 1 unit, and index 10 at position 9.5 lands at y
			// = -0.5.
			foreach(SymbolView view in symbolViews) {
				float pos = view.CurrentReelIndex - reelPosition;
				// Indices on the far side of the wrap are moved by a full reel length so they stay
				// next to the window: at position 0.5 with 20 symbols and 3 rows, index 19 gives
				// -18.5 + 20... rather 18.5 - 20 = -1.5, one and a half rows above the top.
				if (view.CurrentReelIndex > reelPosition + VisibleSymbols + 1) {
					pos -= symbols.Count;
				}
				if (view.CurrentReelIndex < reelPosition - 2) {
					pos += symbols.Count;
				}
				float realPos = -Size.y/VisibleSymbols * pos;
				view.transform.localPosition = new Vector3(0, realPos, -0.01f);
				view.CalculateClipping();
			}
		}
	}

	List<WeightedSymbol> symbols;
	/// <summary>
	/// Setting the strip drops all view lists without releasing their views to the pool, builds
	/// views for the window and resets to position 0; VisibleSymbols is read here, so it must
	/// already be set.
	/// </summary>
	public List<WeightedSymbol> Symbols {
		get { return symbols; }
		set {
			symbols = value;
			symbolViews = new List<SymbolView>();
			stickySymbolViews = new List<SymbolView>();
			EnsureExistanceOfVisibleSymbols();
			ReelPosition = 0;

		}
	}

	List<Resource> resourceGrantSymbols;
	public List<Resource> ResourceGrantSymbols {
		get { return resourceGrantSymbols; }
		set {
			resourceGrantSymbols = value;
		}
	}

	/// <summary>
	/// Drops the grant list and removes the icon from every current view; views created later get
	/// no icon until a new list is assigned.
	/// </summary>
	public void ClearResourceGrantSymbols() {
		ResourceGrantSymbols = null;
		foreach (SymbolView view in symbolViews) {
			if (view.ResourceGrantIcon != null) {
				view.ResourceGrantIcon = null;
			}

		}

	}

	/// <summary>
	/// Overlay views created for sticky and melting buffs, keyed by CurrentStickyPos (a row, not a
	/// reel index); they are positioned once and not moved by the ReelPosition setter.
	/// </summary>
	List<SymbolView> stickySymbolViews;

	/// <summary>
	/// Keeps exactly the views for the window plus one index above and one below: stale views go
	/// back to the pool and missing ones are taken from it and filled in.
	/// </summary>
	public void EnsureExistanceOfVisibleSymbols() {
		int first = Convert.ToInt32(Math.Floor(reelPosition)) - 1;

		if(first < 0)
			first += Symbols.Count;

		string expectedLog = "Pos:" + reelPosition + " Expected symbols: ";
		List<int> expected = new List<int>();
		// With 20 symbols, position 19.3 and 3 rows, first is 18 and the loop covers 18 to 22,
		// giving indices 18, 19, 0, 1, 2.
		for (int i = first; i < first + VisibleSymbols + 2; i++) {
			expected.Add(i % Symbols.Count);
			expectedLog += (i % Symbols.Count) + ",";
		}
		if (DebugOutput)
			Debug.Log(expectedLog);
		
		//remove all wrong symbols
		List<SymbolView> toRemove = new List<SymbolView>();
		// Collected first, then removed, because symbolViews cannot change while it is being
		// enumerated.
		foreach (SymbolView view in symbolViews) {
			if (!expected.Contains(view.CurrentReelIndex)) {
				toRemove.Add(view);
			}
		}
		foreach (SymbolView view in toRemove) {
			if(DebugOutput)
				Debug.Log("Releasing: " + view.CurrentReelIndex);
			SymbolViewPool.Instance.ReleaseSymbolView(view);
			symbolViews.Remove(view);
		}
		
		// A new view gets the strip symbol, then any redirect; its grant icon comes from the Swap
		// source when redirected, from its own index when not, and a sticky change sets no icon.
		foreach (int index in expected) {			
			if (symbolViews.Find(s => s.CurrentReelIndex == index) == null) {
				//create new views as needed
				SymbolView view = SymbolViewPool.Instance.GetSymbolView(SymbolPrefab.GetComponent<SymbolView>());
				view.ArtSet = ArtSet;
				view.CurrentReelIndex = index;
				view.SetParts(symbols[index].SubPiecePosition, symbols[index].TotalPieces);
				view.Symbol = HideSymbolIfNecessary(Symbols[index].Symbol);
				var swap			= Swaps.Find(s => s.Target == index);
				StickySwappedIndex stickySwap = StickySwaps.Find(s => s.Source == index);
				InitSymbol(view);
				if (stickySwap != null) {
					view.SwappedSymbol = stickySwap.SwappedSymbol;
				} else if(swap != null) {
					view.SetSwappedParts(symbols[swap.Source].SubPiecePosition, symbols[swap.Source].TotalPieces);
					view.SwappedSymbol = 		HideSymbolIfNecessary(symbols[swap.Source].Symbol);
					if (ResourceGrantSymbols != null && ResourceGrantSymbols.Count > swap.Source) {		
						view.ResourceGrantIcon = 		ResourceGrantSymbols[swap.Source];
					}
				} else if (ResourceGrantSymbols != null && ResourceGrantSymbols.Count > index){		
					view.ResourceGrantIcon = 		ResourceGrantSymbols[index];

				}
				symbolViews.Add(view);
				if (DebugOutput)
					Debug.Log("Adding: " + view.CurrentReelIndex);
			}
		}
	}

	/// <summary>
	/// Resolves placeholder symbols into something drawable. A hidden wild becomes a random
	/// standard symbol from this strip, excluding the Exp, Freespin and BonusRound names. A super
	/// stack becomes the stacked symbol of this reel's SuperStackVisualBuff, or a random symbol
	/// from SlotConfig when there is no such buff. The pick is random on each call, so a re-created
	/// view may show a different symbol.
	/// </summary>
	Symbol HideSymbolIfNecessary(Symbol symbol) {
		if (symbol.Type == "HiddenWild") {
			List<WeightedSymbol> options = symbols.FindAll(s => s.Symbol.Type == "Standard" && s.Symbol.Name != "Exp" && s.Symbol.Name != "Freespin" && s.Symbol.Name != "BonusRound");
			return options[UnityEngine.Random.Range(0, options.Count)].Symbol;
		} else if (symbol.Type == "SuperStack") {
			SuperStackVisualBuff buff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b => b is SuperStackVisualBuff && (b as SuperStackVisualBuff).ReelIndex == this.ReelIndex) as SuperStackVisualBuff;
			if (buff != null) {
				return buff.StackedSymbol;
			} else {
				return SlotConfig.Symbols[UnityEngine.Random.Range(0, SlotConfig.Symbols.Count)];
			}
		}
		return symbol;
	}

	List<SymbolView> symbolViews;

	/// <summary>
	/// Parents a pooled view under the reel and sizes it to one row; each call picks a new random
	/// background when SymbolBG has entries.
	/// </summary>
	public void InitSymbol(SymbolView view) {		
		view.transform.parent = transform; 
		view.transform.localRotation = Quaternion.identity; 
		if (SymbolBG.Count > 0) {
			int variant = UnityEngine.Random.Range(0, SymbolBG.Count);
			view.SymbolBGName = SymbolBG[variant];
		} else {
			view.SymbolBGName = null;
		}
		view.ReelSize = Size;
		view.Size = new Vector3(Size.x, Size.y / VisibleSymbols, 0);
	}

	bool CurrentlySpinningDownward;

	/// <summary>
	/// Runs a sequence that first scrolls one full screen at SpinSpeed, then clears the redirects,
	/// then scrolls without end. The speed argument is not read; the tweens use the SpinSpeed
	/// field. An upward spin mirrors the downward one with the opposite sign.
	/// </summary>
	public void StartSpin(float speed, bool downward = true) {
		CurrentlySpinningDownward = downward;
		Completed = false;

		Sequence s = new Sequence();

		if(downward) {
			s.Append(
				HOTween.To(this, SpinSpeed,
					new TweenParms()
						.Prop("ReelPosition", -VisibleSymbols, true)
						.SpeedBased()
						.Ease(EaseType.Linear)
				)
			);
			// The redirects are cleared only after a full screen has passed, so the previous
			// result stays on the rows still visible while the reel starts moving.
			s.AppendCallback(delegate {
				ClearSwappedSymbols();
				StickySwaps.Clear();
			});
			// A relative target this large with endless loops keeps the reel turning until
			// CompleteSpinAt or ChangeReelSpeeds kills the sequence; the setter wraps the value
			// each frame.
			s.Append(
				HOTween.To(this, SpinSpeed,
					new TweenParms()
						.Prop("ReelPosition", -10000000.0, true)
						.SpeedBased()
						.Loops(-1)
						.Ease(EaseType.Linear)
				)
			);
		} else {
			s.Append(
				HOTween.To(this, -SpinSpeed,
					new TweenParms()
						.Prop("ReelPosition", VisibleSymbols, true)
						.SpeedBased()
						.Ease(EaseType.Linear)
				)
			);
			s.AppendCallback(delegate {
				ClearSwappedSymbols();
				StickySwaps.Clear();
			});
			s.Append(
				HOTween.To(this, -SpinSpeed,
					new TweenParms()
						.Prop("ReelPosition", 10000000.0, true)
						.SpeedBased()
						.Loops(-1)
						.Ease(EaseType.Linear)
				)
			);
		}
		s.Play();
		CurrentTween = s;
	}
	/// <summary>
	/// Only acts before a stop has begun. It replaces the whole spin sequence with an endless
	/// scroll at the new speed, so if the first-screen callback has not run yet, it is dropped
	/// along with the sequence.
	/// </summary>
	public void ChangeReelSpeeds(float speed) {
		if(!Completed) {
			SpinSpeed = speed;
			
			if(CurrentTween != null) {
				CurrentTween.Kill();
			}
			
			if(CurrentlySpinningDownward)
				CurrentTween = HOTween.To(this, speed,
					new TweenParms()
						.Prop("ReelPosition", -10000.0, true)
						.SpeedBased()
						.Loops(-1)
						.Ease(EaseType.Linear));
			else
				CurrentTween = HOTween.To(this, speed,
					new TweenParms()
						.Prop("ReelPosition", 10000.0, true)
						.SpeedBased()
						.Loops(-1)
						.Ease(EaseType.Linear));
		}
	}

	/// <summary>
	/// Each view only marks its redirected symbol for clearing, which leaves the clearing itself to
	/// SymbolView, while the Swaps list is emptied at once.
	/// </summary>
	public void ClearSwappedSymbols() {
		foreach (SymbolView view in symbolViews) {
			view.MarkSwappedSymbolForClear();
		}
		Swaps.Clear();
	}

	/// <summary>
	/// Drops only the redirects whose target lies outside the rows shown now, taken from the
	/// rounded position; at position 7.6 with 3 rows and 20 symbols, indices 8, 9 and 10 keep
	/// theirs.
	/// </summary>
	public void ClearNonVisibleSwappedSymbols() {
		int topIndex = Convert.ToInt32(Math.Round(reelPosition));
		List<int> visibleIndex = new List<int>();
		for (int i = 0; i < VisibleSymbols; i++) {
			visibleIndex.Add((topIndex + i) % symbols.Count);
		}

		List<SwappedIndex> clearList = new List<SwappedIndex>();
		foreach (SwappedIndex swap in Swaps) {
			if (!visibleIndex.Contains(swap.Target)) {
				SymbolView view = symbolViews.Find(s => s.CurrentReelIndex == swap.Target);
				if (view != null) {
					view.SetSwappedParts(0, 0);
					view.SwappedSymbol = null;
				}
				clearList.Add(swap);
			}
		}
		foreach (SwappedIndex swap in clearList) {
			Swaps.Remove(swap);
		}

	}

	/// <summary>
	/// Records that display index swapTarget should show the symbol at source. If a view for the
	/// target exists it is updated at once; otherwise EnsureExistanceOfVisibleSymbols applies the
	/// redirect when the view is created.
	/// </summary>
	public void SwapSymbol(int source, int swapTarget) {
		// Adding Count before % brings in values down to -Count; the later check adds one more
		// Count for anything lower.
		source = (source + symbols.Count) % symbols.Count;
		if (source < 0) {
			source += symbols.Count;
		}
		swapTarget = (swapTarget + symbols.Count) % symbols.Count;
		if (swapTarget < 0) {
			swapTarget += symbols.Count;
		}

		SwappedIndex si = new SwappedIndex();
		si.Source = source;
		si.Target = swapTarget;
		Swaps.Add(si);
		SymbolView view = symbolViews.Find(s => s.CurrentReelIndex == swapTarget);

		if (view != null) {
			view.SetSwappedParts(symbols[source].SubPiecePosition, symbols[source].TotalPieces);
			view.SwappedSymbol = HideSymbolIfNecessary(symbols[source].Symbol);
			if (ResourceGrantSymbols != null && ResourceGrantSymbols.Count > si.Source) {	
				view.ResourceGrantIcon = 		ResourceGrantSymbols[si.Source];
			}
		}
	}

	/// <summary>
	/// Set once a stop begins so that a second stop or a speed change is ignored; only StartSpin
	/// resets it. CompletePosition holds the stop index of the result, and Shift moves it.
	/// </summary>
	bool Completed = false;
	int CompletePosition = 0;

	/// <summary>
	/// Stops the reel so that result index position, and the rows after it, come to rest in the
	/// window. It picks display indices one screen ahead in the spin direction, redirects them to
	/// the result symbols, and tweens onto them. After that it plays a sound, shows anticipation
	/// effects, bounces, and finally calls SpinComplete. anticipationSymbols holds offsets from
	/// position.
	/// </summary>
	public void CompleteSpinAt(int position, bool immediate, List<int> anticipationSymbols) {
		if(!Completed) {
			CompletePosition = position;

			Completed = true;

			if(CurrentTween != null) {
				CurrentTween.Pause();
				CurrentTween.Kill();
			}
			
			CurrentTween = null;

			float slowDownDistance = SpinSpeed / 15;
			float start;
			float stop;

			// Moving down means decreasing the position, so the landing top row is one screen
			// below the rounded current index; moving up it is one screen above.
			if(CurrentlySpinningDownward) {
				start = (float)Math.Round(ReelPosition) - VisibleSymbols;
				stop = start + slowDownDistance;
			} else {
				start = (float)Math.Round(ReelPosition) + VisibleSymbols;
				stop = start - slowDownDistance;
			}

			AudioClip sound = StopSound;

			// Clearing first leaves only the redirects made below in force during the landing.
			ClearSwappedSymbols();

			int extraTop = 0;
			int extraBottom = 0;
			int extraTopExtra = 0;
			int extraBottomExtra = 0;

			// Widens the redirected range while the symbol just above the result window (extraTop
			// goes negative) or just below it (extraBottom goes positive) is a wild, so that more
			// result-strip symbols land around the window.
			if (AvoidEdgeWilds) {
				bool good = false;
				while (!good) {
					if(symbols[PosAt(position + extraTop - 1)].Symbol.IsWild()) {
						extraTop--;
					} else {
						good = true;
					}
				}
				good = false;
				while (!good) {
					if (symbols[PosAt((position + VisibleSymbols -1) + extraBottom + 1)].Symbol.IsWild()) {
						extraBottom++;
					} else {
						good = true;
					}
				}

				// These two loops run the same wild test at offsets from the current rounded
				// position, and extraBottomExtra is then folded into extraTop.
				good = false;
				while (!good) { //down the rabbit hole!
					if (symbols[PosAt(Convert.ToInt32(Math.Round(ReelPosition)) - extraBottom + extraTopExtra - 1)].Symbol.IsWild()) {
						extraTopExtra--;
					} else {
						good = true;
					}
				}
				good = false;
				while (!good) { //down the rabbit hole!
					if (symbols[PosAt(Convert.ToInt32(Math.Round(ReelPosition)) - VisibleSymbols - extraBottom + extraTop + extraTopExtra + extraBottomExtra - 1)].Symbol.IsWild()) {
						extraBottomExtra--;
					} else {
						good = true;
					}
				}

				extraTop += extraBottomExtra;

			}			

			bool soundSet = false;
			// With no edge adjustment the extras are zero and i equals step. For example, with 3
			// rows, position 5 and a downward reel at 12, start is 9, so display indices 9, 10 and
			// 11 show result symbols 5, 6 and 7.
			for(int i = extraTop - extraBottom, step = 0; i < VisibleSymbols; i++, step++) {
				SwapSymbol(PosAt(position + extraTop + step), PosAt(Convert.ToInt32(start) + i + extraTopExtra));
				// Only rows inside the landing window are tested, and the first with a loadable
				// hit sound wins; for a super stack the sound comes from the buff's stacked
				// symbol.
				if (i >= -extraBottom && i< VisibleSymbols - extraBottom && !soundSet) {
					string hitSound = string.Empty;
					Symbol sym = symbols[PosAt(position + i)].Symbol;
					if (sym.Name == "SuperStack") {
						SuperStackVisualBuff buff = UserManager.Instance.User.BuffManager.ActiveBuffs.Find(b => b is SuperStackVisualBuff && (b as SuperStackVisualBuff).ReelIndex == this.ReelIndex) as SuperStackVisualBuff;

						if (buff != null) {
							hitSound = buff.StackedSymbol.HitSound;
						}
					} else {
						hitSound = symbols[PosAt(position + i)].Symbol.HitSound;
					}
					if (!string.IsNullOrEmpty(hitSound)) {

						// The sound is looked up in the latest slot loader's bundle first, then
						// under the machine-specific Resources folder, then under the shared Audio
						// folder.
						if (SlotLoader.LatestLoader != null && SlotLoader.LatestLoader.Bundle.Contains(hitSound)) {
							sound = SlotLoader.LatestLoader.Bundle.Load(hitSound) as AudioClip;
						} else {
							sound = Resources.Load(this.MachineName + "Audio/" + hitSound) as AudioClip;
							if (sound == null) {
								sound = Resources.Load("Audio/" + hitSound) as AudioClip;
							}
						}

						if (sound != null) {
							soundSet = true;
						}
					}
				}
			}
			
			// The offset includes the fractional part of the current position, so the tween ends
			// with the top row exactly on start (adjusted by the edge extras).
			if(CurrentlySpinningDownward) {
				HOTween.To(this, SpinSpeed,
					new TweenParms()
						.Prop("ReelPosition", start - ReelPosition - extraBottom + extraTopExtra, true)
						.SpeedBased()
						.OnComplete(delegate {						
							// The hit sound found above is played only when there are anticipation
							// symbols; otherwise the plain stop sound plays.
							if (anticipationSymbols.Count > 0) {
								SlotsAudioManager.Instance.Play(sound, 0.5f);
							} else {
								SlotsAudioManager.Instance.Play(StopSound, 0.5f);
							}
							DisplayAnticipatingSymbols(position, anticipationSymbols);
							// The bounce goes half a row past the stop over 0.2 s, then comes back
							// over 0.2 s, and only then raises the completion event.
							HOTween.To(this, 0.2f,
								new TweenParms()
									.Prop("ReelPosition", -0.5f, true)
									.Ease(EaseType.EaseOutQuad)
									.OnComplete(delegate {
										HOTween.To(this, 0.2f,
											new TweenParms()
												.Prop("ReelPosition", 0.5f, true)
												.Ease(EaseType.EaseInQuad)
												.OnComplete(SpinComplete));
									}));
						}));
			} else {
				HOTween.To(this, -SpinSpeed,
					new TweenParms()
						.Prop("ReelPosition", start - ReelPosition - extraBottom + extraTopExtra, true)
						.SpeedBased()
						.OnComplete(delegate {						
							if (anticipationSymbols.Count > 0) {
								SlotsAudioManager.Instance.Play(sound, 0.5f);
							} else {
								SlotsAudioManager.Instance.Play(StopSound, 0.5f);
							}
							DisplayAnticipatingSymbols(position, anticipationSymbols);
							HOTween.To(this, 0.2f,
								new TweenParms()
									.Prop("ReelPosition", 0.5f, true)
									.Ease(EaseType.EaseOutQuad)
									.OnComplete(delegate {
										HOTween.To(this, 0.2f,
											new TweenParms()
												.Prop("ReelPosition", -0.5f, true)
												.Ease(EaseType.EaseInQuad)
												.OnComplete(SpinComplete));
									}));
						}));
			}
		}
	}

	/// <summary>
	/// Raises OnSpinCompleted; CompleteSpinAt calls it at the end of the bounce.
	/// </summary>
	public void	SpinComplete() {
		if (OnSpinCompleted != null) {
			OnSpinCompleted(this, EventArgs.Empty);
		}
	}
	
	public void Bounce() {
		
	}

	/// <summary>
	/// Wraps any i of at least -10 times Count into range; with 20 symbols, -3 gives 197 % 20 = 17.
	/// </summary>
	public int PosAt(int i) {
		return (Symbols.Count * 10 + i) % Symbols.Count;
	}
	
	/// <summary>
	/// Returns the view at row i below the rounded top row. A sticky overlay on that row is
	/// returned in place of the regular view, and the result is null when neither exists.
	/// </summary>
	public SymbolView GetSymbolAtRelative(int i) {
		int pos = ((int)Math.Round(reelPosition) + Symbols.Count + i) % Symbols.Count;
		SymbolView regular = symbolViews.Find(s => s.CurrentReelIndex == pos);
		SymbolView posSticky = stickySymbolViews.Find(s => s.CurrentStickyPos == i);
		if (posSticky != null) {
			return posSticky;
		}
		return regular;
	}
	
	/// <summary>
	/// A null mask dims every visible row. Otherwise masked rows are highlighted, and so is any row
	/// showing the same symbol as a masked row whose match animation type is "reel".
	/// </summary>
	public void FocusSymbolsInMask(List<bool> mask, tk2dSpriteAnimation animationLibrary, FocusLevel focusLevel, int offset = 0) {
		if (mask == null) {
			for(int i = 0; i < VisibleSymbols; i++)
			{
				SymbolView symbol = GetSymbolAtRelative(i);
				symbol.ShowNotMatch(true);
			}
		} else {
			// When several masked rows qualify, the last one in mask order is the one kept.
			Symbol reelAnim = null;
			for(int i = 0; i < mask.Count; i++)
			{
					SymbolView symbol = GetSymbolAtRelative(i);
					if (mask[i] && symbol.SwappedSymbol.MatchAnimationType == "reel") {
						reelAnim = symbol.SwappedSymbol;
					}					
			}
			
			for(int i = 0; i < mask.Count; i++)
			{
				SymbolView symbol = GetSymbolAtRelative(i);
				if (mask[i] || reelAnim == symbol.SwappedSymbol) {
					symbol.ShowMatch(animationLibrary, focusLevel, offset);
				} else {
					symbol.ShowNotMatch(true);
				}
			}		
		}
	}

	/// <summary>
	/// Highlights rows whose displayed (swapped) symbol has the given name and dims the rest,
	/// playing no animation library.
	/// </summary>
	public void FocusSymbolsOfName(string name, FocusLevel focusLevel) {
		for(int i = 0; i < VisibleSymbols; i++)
		{
			SymbolView symbol = GetSymbolAtRelative(i);
			if (symbol.SwappedSymbol != null && symbol.SwappedSymbol.Name == name) {
				symbol.ShowMatch(null, focusLevel, 0);
			} else {
				symbol.ShowNotMatch(true);
			}
		}
	}

	/// <summary>
	/// Calls ShowNotMatch with false on every visible row, the variant that BonusAnimateSymbols
	/// also uses for rows that do not match.
	/// </summary>
	public void DimEverything() {
		for(int i = 0; i < VisibleSymbols; i++) {
			SymbolView symbol = GetSymbolAtRelative(i);
			symbol.ShowNotMatch(false);
		}
	}

	/// <summary>
	/// Matches by symbol name on the displayed symbol and plays its MatchAnimation; the animation
	/// library argument is not read.
	/// </summary>
	public void BonusAnimateSymbols(Symbol symbol, tk2dSpriteAnimation animationLibrary) {	
		for (int i = 0; i < VisibleSymbols; i++) {		
			SymbolView view = GetSymbolAtRelative(i);
			if (view.SwappedSymbol != null && view.SwappedSymbol.Name == symbol.Name) {
				view.DisplaySymbolEffect(view.SwappedSymbol.MatchAnimation, 1);
			} else {
				view.ShowNotMatch(false);
			}
		}
	}

	/// <summary>
	/// Each offset is turned into a result index, then the Swap that sent it to the screen is
	/// found, and then the view at that Swap's target, which gets the anticipation animation.
	/// </summary>
	public void DisplayAnticipatingSymbols(int stopPos, List<int> anticipationSymbols) {
		foreach (int p in anticipationSymbols) {
			int reelIndex = stopPos + p;
			reelIndex = reelIndex % symbols.Count;
			SwappedIndex swapped = Swaps.Find(s=> s.Source == reelIndex);

			// This return ends the whole method, so offsets after the first one without a match
			// are skipped.
			if(swapped == null)
				return;

			int swappedIndex = swapped.Target;
			SymbolView symbol = symbolViews.Find(s => s.CurrentReelIndex == swappedIndex);
			
			if(symbol == null)
				return;

			symbol.AnticipationAnimate();
		}
	}
	
	/// <summary>
	/// Stops the effect on every regular and sticky view alike, passing the same fixed name to
	/// each.
	/// </summary>
	public void StopAllSymbolAnimations() {
		for(int i = 0; i < symbolViews.Count; i++) {
			symbolViews[i].StopSymbolEffect("something");
		}
		foreach (SymbolView view in stickySymbolViews) {
			view.StopSymbolEffect("something");
		}
	}

	/// <summary>
	/// Sends every overlay back to the pool and forgets the sticky changes.
	/// </summary>
	public void WipeStickySymbols() {
		foreach (SymbolView view in stickySymbolViews) {
			SymbolViewPool.Instance.ReleaseSymbolView(view);

		}

		stickySymbolViews.Clear();

		StickySwaps.Clear();
		// Re-assigning the position reruns the setter to lay out views and fill in any missing
		// ones; views already present keep what they show.
		ReelPosition = ReelPosition;
	}


	
	/// <summary>
	/// Brings the overlays in line with the buff list: each buff row gets an overlay of its stuck
	/// symbol unless a matching one is already there. A new overlay flies in from the front after
	/// the delay, with a random twist, then lands with an effect and an impact sound. Overlays that
	/// match no buff by both row and symbol are released.
	/// </summary>
	public void StickySymbols(List<StickySymbolBuff> stickyBuffs, float delay) {
		List<SymbolView> toRemove = new List<SymbolView>();
		foreach (SymbolView currentSticky in stickySymbolViews) {
			if (stickyBuffs.Find(s => s.Y == currentSticky.CurrentStickyPos && s.StuckSymbol == currentSticky.Symbol) == null) {
				toRemove.Add(currentSticky);
			}
		}
		foreach (StickySymbolBuff buff in stickyBuffs) {
			SymbolView existing = stickySymbolViews.Find(s => s.CurrentStickyPos == buff.Y);
			if (existing != null && existing.Symbol == buff.StuckSymbol) {
				continue;
			}

			SymbolView overlappingView = GetSymbolAtRelative(buff.Y);


			SymbolView view = SymbolViewPool.Instance.GetSymbolView(SymbolPrefab.GetComponent<SymbolView>());
			view.ArtSet = ArtSet;
			view.CurrentStickyPos = buff.Y;
			view.Symbol = buff.StuckSymbol;
			view.SwappedSymbol = buff.StuckSymbol;
			InitSymbol(view);
			stickySymbolViews.Add(view);

			float pos = buff.Y;
			float realPos = -Size.y/VisibleSymbols * pos;
			// The smaller z (-0.22 against -0.01 for regular views) keeps the overlay on its own
			// depth layer in front of the strip.
			view.transform.localPosition = new Vector3(0, realPos, -0.22f);
			view.CalculateClipping();

			// The covered strip view's image is hidden for the flight and shown again on impact.
			overlappingView.SymbolImage.SetActive(false);
			// The twist and its undo take 0.4 s plus 0.55 - delay s, so the undo runs shorter as
			// the delay grows.
			HOTween.To(view.transform, 0.4f, new TweenParms()
			           .Prop("localRotation", Quaternion.Euler(0, UnityEngine.Random.RandomRange(10f, 30f), 0), true)
			           .Delay(delay)
			           .OnComplete(delegate{
				HOTween.To(view.transform, 0.55f - delay, new TweenParms()
			           .Prop("localRotation", Quaternion.identity, false));
			}));
			// Moves 300 units along -z after the delay, then returns to the row after a further
			// 0.25 - delay s.
			HOTween.To(view.transform, 0.5f, new TweenParms()
			           .Prop("localPosition", new Vector3(0, 0, -300), true)
			           .Delay(delay)
			           .Ease(EaseType.EaseOutQuad)
			           .OnComplete(delegate {
				HOTween.To(view.transform, 0.2f, new TweenParms()
				           .Prop("localPosition", new Vector3(0, realPos, -0.22f), false)
				           .Delay(0.25f - delay)
				           .Ease(EaseType.EaseInExpo)
				           .OnComplete(delegate {
					UnityEngine.Object.Instantiate(StickyEffect, view.transform.position + new Vector3(view.Size.x / 2, -view.Size.y / 2, 0.2f), Quaternion.identity);
					SlotsAudioManager.Instance.Play(Resources.Load("Audio/StickyImpact") as AudioClip);
					overlappingView.SymbolImage.SetActive(true);
				}));
			}));
		}
		// Removal waits until after the loop, so an overlay being replaced on the same row is
		// released only after its successor is added.
		foreach (SymbolView view in toRemove) {
			SymbolViewPool.Instance.ReleaseSymbolView(view);
			stickySymbolViews.Remove(view);
		}
	}

	/// <summary>
	/// Moves melting sticky overlays through meltingStates, indexed by TurnsRemaining, so the list
	/// needs an entry for each remaining-turn value used. Each buff must be a
	/// MeltingStickySymbolBuff. At most one sound plays per call, and the spawn sound takes
	/// precedence over the flash sound.
	/// </summary>
	public void MeltingStickySymbols(List<StickySymbolBuff> stickyBuffs, float delay, List<Symbol> meltingStates, bool endOfSpin) {
		bool didFlash = false;
		bool spawnedMelting = false;

		foreach (StickySymbolBuff stickyBuff in stickyBuffs) {
			MeltingStickySymbolBuff buff = stickyBuff as MeltingStickySymbolBuff;
			// With TotalTurns 3, an end-of-spin call with 2 turns left counts as a new state;
			// during a spin, any count other than 2 does.
			bool reachedNewState = ((endOfSpin && buff.TurnsRemaining == buff.TotalTurns - 1) || (!endOfSpin && !(buff.TurnsRemaining == buff.TotalTurns - 1)));
			SymbolView existing = stickySymbolViews.Find(s => s.CurrentStickyPos == buff.Y);

			if (existing != null && existing.Symbol == buff.StuckSymbol) {
				//remove the melting wild when it's fully melted
				if (endOfSpin && buff.TurnsRemaining == 0) {
					stickySymbolViews.Remove(existing);
					GameObject.Destroy(existing.gameObject);
					SymbolView back = GetSymbolAtRelative(buff.Y);
					// The final state is written into the regular view beneath and recorded as a
					// sticky change, so a view re-created at that reel index still shows the
					// melted state.
					StickySwappedIndex stickySwap = new StickySwappedIndex();
					stickySwap.Source = back.CurrentReelIndex;
					stickySwap.SwappedSymbol = meltingStates[buff.TurnsRemaining];
					StickySwaps.Add(stickySwap);
					back.Symbol = meltingStates[buff.TurnsRemaining];
					back.SwappedSymbol = meltingStates[buff.TurnsRemaining];						
					// The overlay shows piece Y+1 of a VisibleSymbols-tall image, so the states of
					// one stack line up across rows.
					back.SwappedSubPart =buff.Y+1;
					back.SwappedTotalParts = VisibleSymbols;
					back.CalculateClipping();
				} else if(reachedNewState) {
					// The flash applies the state for the current turn count on an overlay that is
					// already present.
					didFlash = true;
					existing.FlashAction(new System.Action(() =>
					{
					         existing.SwappedSymbol = meltingStates[buff.TurnsRemaining];
					         existing.SwappedSubPart =buff.Y+1;
					         existing.SwappedTotalParts = VisibleSymbols;
					         existing.CalculateClipping();
					}));

				}
			} else {
				// New or mismatched overlays are built only at the end of a spin; unlike
				// StickySymbols they appear in place with no fly-in and flash straight into their
				// current melt state.
				if (endOfSpin) {
					if (existing != null) {
						stickySymbolViews.Remove(existing);
						SymbolViewPool.Instance.ReleaseSymbolView(existing);
					}
					SymbolView overlappingView = GetSymbolAtRelative(buff.Y);


					SymbolView view = SymbolViewPool.Instance.GetSymbolView(SymbolPrefab.GetComponent<SymbolView>());
					view.ArtSet = ArtSet;
					view.CurrentStickyPos = buff.Y;
					view.Symbol = buff.StuckSymbol;
					view.SwappedSymbol = buff.StuckSymbol;
					InitSymbol(view);
					stickySymbolViews.Add(view);

					float pos = buff.Y;
					float realPos = -Size.y/VisibleSymbols * pos;
					view.transform.localPosition = new Vector3(0, realPos, -0.22f);
					view.CalculateClipping();

					overlappingView.SymbolImage.SetActive(false);
					overlappingView.ShouldShowText = false;
					spawnedMelting = true;
					view.FlashAction(new System.Action(()=>
					                                   {
						view.SwappedSymbol = meltingStates[buff.TurnsRemaining];
						view.SwappedSubPart = buff.Y+1;
						view.SwappedTotalParts = VisibleSymbols;
						view.CalculateClipping();
					}));
				}
			}
		}
		if (spawnedMelting) {
			SlotsAudioManager.Instance.PlaySound("MeltingWildSpawn", MachineName);
		} else if (didFlash) {
			SlotsAudioManager.Instance.PlaySound("MeltingWild", MachineName);
		}
	}


	/// <summary>
	/// Each buff must be a SyncHiddenSymbolBuff, because foreach casts every element. The row's
	/// view gets the stuck symbol in place, with an effect spawned just in front of it, and the
	/// change is recorded so a re-created view keeps it.
	/// </summary>
	public void ShowSyncHiddenSymbols(List<StickySymbolBuff> buffSymbols, float delay) {
		foreach (SyncHiddenSymbolBuff buff in buffSymbols) {
			SymbolView overlappingView = GetSymbolAtRelative(buff.Y);			

			Vector3 pos = overlappingView.transform.localPosition;
			pos.z -= 0.2f;
			GameObject syncHiddenEffect = UnityEngine.Object.Instantiate(SyncHiddenPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			syncHiddenEffect.transform.parent = transform;
			syncHiddenEffect.transform.localPosition = pos;
			
			overlappingView.Symbol = buff.StuckSymbol;
			overlappingView.SwappedSymbol = buff.StuckSymbol;
			overlappingView.SetSwappedParts(0, 0);
			
			StickySwappedIndex stickySwap = new StickySwappedIndex();
			stickySwap.Source = overlappingView.CurrentReelIndex;
			stickySwap.SwappedSymbol = buff.StuckSymbol;
			StickySwaps.Add(stickySwap);
			
		}
	}


	/// <summary>
	/// Number of rows in the window; used for the row height and for all window ranges.
	/// </summary>
	public int VisibleSymbols { get; set; }

	/// <summary>
	/// Captures the row's view now. After the delay it spawns a doober aimed at the row's centre,
	/// when a prefab is set, and 1.5 s later changes the shown symbol and flashes it.
	/// </summary>
	public void PlaySwapAnimation(int y, Symbol target, string animation, float delay) {
		SymbolView symbol = GetSymbolAtRelative(y);
		Sequence s = new Sequence();
		s.AppendInterval(delay);
		s.AppendCallback(delegate {
			if (SwapAnimationDoober != null) {
				SwapAnimationDoober doober = UnityEngine.Object.Instantiate(SwapAnimationDoober) as SwapAnimationDoober;
				doober.SetTarget(symbol.transform.position + new Vector3(symbol.Size.x/2f, -symbol.Size.y/2f, 0));
			}

		});
		s.AppendInterval(1.5f);
		s.AppendCallback(delegate() {
			symbol.SwappedSymbol = target;
			symbol.Flash();
		});
		s.Play();

	}


	void OnDestroy() {
	}

	/// <summary>
	/// Steps the reel one row at a time, by |steps| rows in the sign's direction, with pauses
	/// between them. CompletePosition is updated only after the last step.
	/// </summary>
	public void Shift(int steps, bool audio) {
		int direction = 1;
		if (steps < 0) {
			direction = -1;
		}
		int count = System.Math.Abs(steps);

		Sequence seq = new Sequence();
		// Each step is a 0.2 s pause, an optional sound, a 0.6 s move of one row and another 0.2 s
		// pause; Shift(-2, …) therefore takes 2 s in all before CompletePosition drops by 2.
		for (int p = 0; p < (count); p++) {
				seq.AppendInterval(0.2f);
				if (audio) {
					seq.AppendCallback(delegate {
						SlotsAudioManager.Instance.PlaySound("ShiftingWilds", MachineName);
					});
				}
			seq.Append(HOTween.To(this, 0.6f,
				new TweenParms()
				.Prop("ReelPosition", 1 * direction, true)));
			seq.AppendInterval(0.2f);

		}
		seq.AppendCallback(delegate {
			CompletePosition += steps;
			
		});
		seq.Play();
	}
}
