/*
 * Drives the visuals of one reel cell: the symbol sprite, or the swapped symbol that overrides it,
 * plus the background, the grant icon and the value text. Dimming and flashing go through the
 * ShaderAmount and BGShaderAmount properties, which HOTween tweens by name. Their setters pick a
 * shader and write "_Amount" into the tracked material instance. CalculateClipping trims every
 * sprite against the reel bounds from the cell's local y, and also decides text visibility.
 * Sequences started here are kept in RunningSequences so ClearAnimation can kill them before the
 * sprite is reapplied. The pool's ExpValueChanged event keeps the text current from Start until
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Engine;

public class SymbolView : MonoBehaviour, ISymbolView
{
    #region Inspector variables

    public GameObject SymbolImage;
    public GameObject SymbolBG;
    public tk2dClippedSprite GrantIcon;
    public GameObject SymbolFlair;
    public Vector2 ReelSize;
    public int CurrentReelIndex;
    public int CurrentStickyPos = -1;
    public string DebugSymbolName = string.Empty;
    public string DebugSwappedSymbolName = string.Empty;
    /// <summary>
    /// Sequences added by ShowMatch, ShowFlair and DisplaySymbolEffect. ClearAnimation kills those
    /// that are still unfinished and empties the list.
    /// </summary>
    public List<IHOTweenComponent> RunningSequences = new List<IHOTweenComponent>();
    public tk2dTextMesh PrimaryText;
    public tk2dTextMesh SecondaryText;
    public float PrimaryTextY;
    public float SecondaryTextY;
    public AnimationCurve PopCurve = new AnimationCurve();
    
    public bool DebugSwapOnLoad = false;
    public int TotalParts;
    public int SubPart;
    public int SwappedTotalParts;
    public int SwappedSubPart;

    #endregion Inspector variables

    #region Private Members

    Holoville.HOTween.Sequence seq;
    Symbol symbol;
    Vector3 size;
    Symbol swappedSymbol;
    Resource resourceGrantIcon;
    /// <summary>
    /// True only while the displayed symbol (the swapped one if set) is named "Exp".
    /// CalculateClipping reads it to decide whether the value text may show.
    /// </summary>
    public bool ShouldShowText = false;
    bool clearSwappedSymbol = false;
    string symbolBGName = null;
    /// <summary>
    /// The instance material that "_Amount" is written to. When the renderer hands back a different
    /// material, the previous one is destroyed so instances don't pile up.
    /// </summary>
    Material currentSymbolMat = null;
    Material currentBGMat = null;
    SymbolShader CurrentSymbolShader;
    SymbolShader CurrentBGSymbolShader;
    /// <summary>
    /// 1 means the default shader, below 1 the dim shader, above 1 the flash shader. The same holds
    /// for bgShaderAmount.
    /// </summary>
    private float shaderAmount = 1f;
    private float bgShaderAmount = 1f;
    public tk2dSpriteCollectionData NullSet;
    double expValue;

    #endregion Private Members

    public static bool DEBUG_MODE = false;

    #region Unity MonoBehaviour Methods

    void Start()
    {
        // Pulling the value right after subscribing sets the text before the first change event
        // arrives.
        SymbolViewPool.Instance.ExpValueChanged += new Action(Instance_ExpValueChanged);
        Instance_ExpValueChanged();
    }

    void Awake()
    {

    }

    void OnDestroy()
    {
        // A new delegate on the same method and target compares equal, so this removes the handler
        // added in Start.
        SymbolViewPool.Instance.ExpValueChanged -= new Action(Instance_ExpValueChanged);
    }

    void Instance_ExpValueChanged()
    {
        ExpValue = SymbolViewPool.Instance.ExpValue;
    }

    #endregion Unity MonoBehaviour Methods

    #region public methods

    public void StopSymbolEffect( string effect )
    {
        ClearAnimation();
        Reset();
    }

    /// <summary>
    /// Returns the cell to a still state. It kills tweens aimed at this view (the shader amounts),
    /// removes any animator, kills unfinished sequences, resets z and rotation, and reassigns the
    /// symbol so its art replaces any animation or flip frame.
    /// </summary>
    void ClearAnimation()
    {
        HOTween.GetTweenersByTarget(this, true).ForEach((t) =>
        {
            t.Kill();
        });

        if (SymbolImage.gameObject.GetComponent<tk2dSpriteAnimator>() != null)
        {
            Radical.RemoveComponent(SymbolImage.gameObject, typeof(tk2dSpriteAnimator));
        }

        foreach (var item in RunningSequences)
        {
            if (!item.isComplete)
            {
                item.Kill();
            }
        }
        RunningSequences.Clear();
        Vector3 pos = SymbolImage.transform.localPosition;
        pos.z = -.1f;
        SymbolImage.transform.localPosition = pos;
        SymbolImage.transform.localRotation = Quaternion.identity;

        if (SwappedSymbol != null)
        {
            // The setter reapplies the swapped art, which replaces a "symbol_back" frame left by a
            // spin.
            SwappedSymbol = SwappedSymbol; //to get it to reset.
        }
        else
        {
            Symbol = Symbol;
        }
    }

    public void ShowNotMatch( bool payline = true )
    {
        // The setter runs again, so a non-1 amount rewrites "_Amount" into the current material.
        ShaderAmount = ShaderAmount; //get it to check for force reset
        BGShaderAmount = BGShaderAmount; //get it to check for force reset
        ClearAnimation();
        Vector3 pos = SymbolImage.transform.localPosition;
        pos.z = 0;
        SymbolImage.transform.localPosition = pos;

        // Dims the background to 0.3 over 0.5s. The false argument makes 0.3 an absolute target,
        // not an offset.
        HOTween.To(this, .5f, new TweenParms().Prop("BGShaderAmount", .3f, false));

        // On a payline, an "Exp" symbol (swapped or base) fades back to full brightness while
        // other symbols dim.
        if (payline && ((SwappedSymbol != null && SwappedSymbol.Name == "Exp")
            || (SwappedSymbol == null && Symbol.Name == "Exp")))
        {
            //Let exp show normally
            HOTween.To(this, .5f, new TweenParms().Prop("ShaderAmount", 1f, false));
        }
        else
        {
            HOTween.To(this, .5f, new TweenParms().Prop("ShaderAmount", .3f, false));
        }
    }

    /// <summary>
    /// Brings the symbol forward and dims the background. For flash levels it pulses ShaderAmount
    /// twice after a stagger of offset × 0.1s. With offset 2 the steps are 0.05s to 1, a 0.2s wait,
    /// 0.05s to 1.5 (flash shader, "_Amount" 0.5), 0.15s back to 1, a 0.05s wait, then the same
    /// pulse again: 0.7s in all.
    /// </summary>
    public void ShowMatch( tk2dSpriteAnimation animationLibrary, FocusLevel focusLevel, int offset = 0 )
    {
        ClearAnimation();
        ShaderAmount = ShaderAmount; //get it to check for force reset
        BGShaderAmount = BGShaderAmount; //get it to check for force reset

        Vector3 pos = SymbolImage.transform.localPosition;
        pos.z = -5;
        SymbolImage.transform.localPosition = pos;

        HOTween.To(this, .5f, new TweenParms().Prop("BGShaderAmount", .3f, false));


        seq = new Sequence();

        if (focusLevel == FocusLevel.None || focusLevel == FocusLevel.Animation)
        {
            seq.Append(HOTween.To(this, .05f, new TweenParms().Prop("ShaderAmount", 1, false)));
        }
        else if (focusLevel == FocusLevel.Flash || focusLevel == FocusLevel.FlashAnimation)
        {
            seq.Append(HOTween.To(this, .05f, new TweenParms().Prop("ShaderAmount", 1, false)));
            seq.AppendInterval(offset * .1f);
            seq.Append(HOTween.To(this, .05f, new TweenParms().Prop("ShaderAmount", 1.5, false)));
            seq.Append(HOTween.To(this, .15f, new TweenParms().Prop("ShaderAmount", 1, false)));
            seq.AppendInterval(.05f);
            seq.Append(HOTween.To(this, .05f, new TweenParms().Prop("ShaderAmount", 1.5, false)));
            seq.Append(HOTween.To(this, .15f, new TweenParms().Prop("ShaderAmount", 1, false)));
        }

        seq.Play();

        RunningSequences.Add(seq);
        // A clip is played only for an animation focus level with a non-empty match name. If the
        // library has no clip of that name, the name goes to DisplaySymbolEffect with a 1s
        // duration, where "pop" pops and any other name spins.
        if (animationLibrary != null && !string.IsNullOrEmpty(SwappedSymbol.MatchAnimation))
        {
            if (focusLevel == FocusLevel.Animation || focusLevel == FocusLevel.FlashAnimation)
            {
                bool hasAnimation = false;

                foreach (var item in animationLibrary.clips)
                {
                    if (item.name == swappedSymbol.MatchAnimation)
                    {
                        hasAnimation = true;
                        break;
                    }
                }

                if (hasAnimation)
                {
                    Animate(animationLibrary, SwappedSymbol.MatchAnimation);
                }
                else
                {
                    DisplaySymbolEffect(SwappedSymbol.MatchAnimation, 1f);
                }
            }
        }
    }

    public void ShowFlair()
    {
        // Places the flair at a random point between a quarter and three quarters of the width,
        // and between a quarter and half the height down.
        SymbolFlair.transform.localPosition = new Vector3(UnityEngine.Random.Range(size.x * 1.0f / 4.0f, size.x * 3.0f / 4.0f),
            UnityEngine.Random.Range(-size.y / 4.0f, -size.y / 2.0f),
            -.1f);

        Holoville.HOTween.Sequence flairSeq = new Sequence();

        flairSeq.AppendCallback(delegate
        {
            SymbolFlair.SetActive(true);
        });
        // Each step turns 90° relative to the current rotation. The flair grows to 2× in 0.2s,
        // shrinks back to 1× in 0.3s, then hides, having turned 180° in all.
        flairSeq.Append(HOTween.To(SymbolFlair.transform, .2f, new TweenParms().Prop("rotation", Quaternion.Euler(0, 0, 90), true).Prop("localScale", new Vector3(2, 2, 2)).Ease(EaseType.Linear)));
        flairSeq.Append(HOTween.To(SymbolFlair.transform, .3f, new TweenParms().Prop("rotation", Quaternion.Euler(0, 0, 90), true).Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.Linear)));
        flairSeq.AppendCallback(delegate
        {
            SymbolFlair.SetActive(false);
        });

        RunningSequences.Add(flairSeq);
        flairSeq.Play();
    }

    public Vector3 Pos
    {
        get
        {
            return SymbolImage.transform.localPosition;
        }
        set
        {
            SymbolImage.transform.localPosition = value;
        }
    }

    /// <summary>
    /// Shaders go back to default first. Setting both amounts to 1 then also selects the default
    /// shader through the setters.
    /// </summary>
    public void Reset()
    {
        SetBGShader(SymbolShader.Default);
        SetShader(SymbolShader.Default);
        ShaderAmount = 1;
        BGShaderAmount = 1;
        Vector3 pos = SymbolImage.transform.localPosition;
        pos.z = -.1f;
        SymbolImage.transform.localPosition = pos;
        SymbolFlair.SetActive(false);
    }

    public void Flash()
    {
        // Both amounts rise to 2 in 0.2s (flash shader at full "_Amount" 1), then return to 1 over
        // 0.5s.
        HOTween.To(this, .2f, new TweenParms().Prop("BGShaderAmount", 2).Prop("ShaderAmount", 2)
            .OnComplete(delegate { HOTween.To(this, .5f, new TweenParms().Prop("BGShaderAmount", 1).Prop("ShaderAmount", 1)); }));
    }

    public void FlashAction( System.Action action )
    {
        HOTween.To(this, .2f, new TweenParms().Prop("BGShaderAmount", 2).Prop("ShaderAmount", 2f)
            .OnComplete(delegate
                        {
                            // The action runs at the white peak, so a sprite change lands while
                            // the symbol is flashed. The forced SetShader then puts the flash
                            // shader on whatever material the renderer now holds, and setting 2
                            // rewrites "_Amount" before the fade back.
                            action();
                            SetShader(SymbolShader.Flash, true);
                            ShaderAmount = 2;
                            HOTween.To(this, .5f, new TweenParms().Prop("BGShaderAmount", 1).Prop("ShaderAmount", 1));
                        }));
    }

    public void Animate( tk2dSpriteAnimation AnimationLibrary, string animationName )
    {
        //Sprite based animation.
        tk2dSpriteAnimator animator = SymbolImage.gameObject.GetComponent<tk2dSpriteAnimator>();
        // An existing animator is reused and stopped first, so only one animator drives the
        // sprite.
        if (animator == null)
        {
            animator = SymbolImage.gameObject.AddComponent<tk2dSpriteAnimator>();
        }
        else
        {
            animator.Stop();
        }

        animator.Library = AnimationLibrary;
        animator.Play(animationName);

        // The animator may leave the renderer on another material, so tracking moves to it and the
        // old instance is destroyed.
        Material mat = SymbolImage.renderer.material;
        if (currentSymbolMat != null)
        {
            if (currentSymbolMat != mat)
            {
                GameObject.Destroy(currentSymbolMat);
                currentSymbolMat = null;
            }
        }
        currentSymbolMat = mat;


        HOTween.To(this, .5f, new TweenParms().Prop("BGShaderAmount", .3f, false));
    }

    public void AnticipationAnimate()
    {
        Flash();
    }

    public float ShaderAmount
    {
        get
        {
            return shaderAmount;
        }

        set
        {
            // For example, 0.3 gives the dim shader with "_Amount" 0.3, 1.5 gives flash with
            // "_Amount" 0.5, and exactly 1 restores the default. A tween that ends on 1 therefore
            // always returns to the default shader.
            shaderAmount = value;

            if (shaderAmount == 1f)
            {
                SetShader(SymbolShader.Default);
            }
            else if (shaderAmount < 1f)
            {
                SetShader(SymbolShader.Dim);
                currentSymbolMat.SetFloat("_Amount", value);
            }
            else
            {
                SetShader(SymbolShader.Flash);
                currentSymbolMat.SetFloat("_Amount", value - 1);
            }
        }
    }

    public float BGShaderAmount
    {
        get
        {
            return bgShaderAmount;
        }

        set
        {
            bgShaderAmount = value;

            if (bgShaderAmount == 1f)
            {
                SetBGShader(SymbolShader.Default);
            }
            else if (bgShaderAmount < 1f)
            {
                SetBGShader(SymbolShader.Dim);
                currentBGMat.SetFloat("_Amount", value);
            }
            else
            {
                SetBGShader(SymbolShader.Flash);
                currentBGMat.SetFloat("_Amount", value - 1);
            }
        }
    }

    public void DisplaySymbolEffect( string effect, float duration )
    {
        // The "pop" case tweens the image's z by −100, relative to where it is, and shapes the
        // motion with PopCurve. The match is case-insensitive.
        if (effect.ToLower() == "pop")
        {
            Sequence seq = new Sequence();
            seq.Append(
                HOTween.To(SymbolImage.transform, duration, new TweenParms()
                .Prop("localPosition", new Vector3(0, 0, -100), true)
                .Ease(PopCurve)));
            seq.Play();
            RunningSequences.Add(seq);

            HOTween.To(this, .5f, new TweenParms().Prop("BGShaderAmount", .3f, false));
        }
        else
        {
            Vector3 pos = SymbolImage.transform.localPosition;
            pos.z = -5;
            SymbolImage.transform.localPosition = pos;
            // Any other effect spins the image endlessly (−1 loops). Each loop turns theta°, then
            // 180°, then (180 − theta)°: 360° in all, at 360°/duration, followed by a 1s pause.
            // With theta 60 and duration 1, the turns take 0.167s, 0.5s and 0.333s.
            Sequence seq = new Sequence(new SequenceParms().Loops( -1));

            // Theta is the unsigned angle (0–180°) in the horizontal plane between the direction
            // from the image to the world origin and +x.
            Vector3 toOrigin = -SymbolImage.transform.position;
            toOrigin.y = 0;
            float theta = Vector3.Angle(toOrigin, new Vector3(1, 0, 0));

            seq.Append(
                HOTween.To(SymbolImage.transform, theta / 360f * duration, new TweenParms()
                .Prop("localRotation", new Vector3(0, theta, 0), true).Ease(EaseType.Linear))
            );
            seq.AppendCallback(delegate
                {
                    // The back face is shown only if the art set's collection has a "symbol_back"
                    // sprite.
                    if (SymbolImage.GetComponent<tk2dClippedSprite>().Collection.GetSpriteIdByName("symbol_back", -1) != -1)
                    {
                        SymbolImage.GetComponent<tk2dClippedSprite>().SetSprite(ArtSet, "symbol_back");
                    }
                });
            seq.Append(
                HOTween.To(SymbolImage.transform, .5f * duration, new TweenParms()
                .Prop("localRotation", new Vector3(0, 180, 0), true).Ease(EaseType.Linear))
            );
            seq.AppendCallback(delegate
                {
                    // Halfway through the spin the setter restores the front art. If no swap is
                    // set, the base symbol is restored instead.
                    SwappedSymbol = swappedSymbol;
                });
            seq.Append(
                HOTween.To(SymbolImage.transform, (180f - theta) / 360f * duration, new TweenParms()
                .Prop("localRotation", new Vector3(0, 180f - theta, 0), true).Ease(EaseType.Linear))
            );
            seq.AppendInterval(1);

            seq.Play();
            RunningSequences.Add(seq);

            HOTween.To(this, .5f, new TweenParms().Prop("BGShaderAmount", .3f, false));
        }
    }

    public Symbol Symbol
    {
        get
        {
            return symbol;
        }
        set
        {
            // While a swapped symbol is set, only the field and debug name change. The swap keeps
            // its art until it is cleared.
            if (DebugSwapOnLoad)
            {
                Debug.Log("Setting symbol to: " + swappedSymbol);
            }

            symbol = value;
            if (swappedSymbol == null)
            {
                tk2dClippedSprite sprite = SymbolImage.GetComponent<tk2dClippedSprite>();
                if (symbol == null)
                {
                    // A null symbol shows the "Black" sprite from NullSet and hides the text.
                    sprite.SetSprite(NullSet, "Black");
                    ShouldShowText = false;
                }
                else
                {
                    sprite.SetSprite(ArtSet, symbol.ArtAsset);

                    Material mat = SymbolImage.renderer.material;

                    if (currentSymbolMat != null)
                    {
                        if (currentSymbolMat != mat)
                        {
                            GameObject.Destroy(currentSymbolMat);
                            currentSymbolMat = null;
                        }
                    }

                    currentSymbolMat = mat;

                    if (symbol.Name == "Exp")
                    {
                        ShouldShowText = true;
                    }
                    else
                    {
                        ShouldShowText = false;
                    }
                }
            }

            if (symbol != null)
            {
                DebugSymbolName = symbol.Name;
            }
            else
            {
                DebugSymbolName = string.Empty;
            }
        }
    }
    
    /// <summary>
    /// The swapped pair describes which slice of a multi-part symbol this cell shows.
    /// CalculateClipping uses it while a swapped symbol is set, and SubPart/TotalParts otherwise.
    /// </summary>
    public void SetSwappedParts(int subPart, int totalParts)
    {
        SwappedSubPart = subPart;
        SwappedTotalParts = totalParts;

        CalculateClipping();
    }

    public void SetParts(int subPart, int totalParts)
    {
        SubPart = subPart;
        TotalParts = totalParts;

        CalculateClipping();
    }

    public Vector3 Size
    {
        get
        {
            return size;
        }
        set
        {
            size = value;

            // Children are placed around the cell centre (x/2, −y/2), taking the view's origin as
            // the cell's top-left corner. The z values order them: background behind at 0.1, image
            // at −0.02, text and grant icon in front at −0.2.
            SymbolImage.transform.localPosition = new Vector3(size.x / 2f, -size.y / 2f, -.02f);
            SymbolBG.transform.localPosition = new Vector3(size.x / 2f, -size.y / 2f, .1f);
            SymbolFlair.transform.localPosition = new Vector3(size.x * 3f / 4f, -size.y / 4f, -0.1f);
            PrimaryText.transform.localPosition = new Vector3(size.x / 2f, -size.y / 2f - PrimaryTextY, -0.2f);
            SecondaryText.transform.localPosition = new Vector3(size.x / 2f, -size.y / 2f - SecondaryTextY, -0.2f);
            GrantIcon.transform.localPosition = new Vector3(size.x / 2f, -size.y / 2f, -0.2f);
        }
    }

    public Symbol SwappedSymbol
    {
        get
        {
            return swappedSymbol;
        }
        set
        {
            if (DebugSwapOnLoad)
            {
                Debug.Log("Setting swapped to: " + swappedSymbol);
            }

            swappedSymbol = value;

            // Clearing the swap runs the Symbol setter, which brings back the base symbol's art,
            // or "Black" if there is none.
            if (value == null)
            {
                Symbol = symbol;
                DebugSwappedSymbolName = string.Empty;
            }
            else
            {
                DebugSwappedSymbolName = swappedSymbol.Name;
                tk2dClippedSprite sprite = SymbolImage.GetComponent<tk2dClippedSprite>();
                sprite.SetSprite(ArtSet, swappedSymbol.ArtAsset);

                Material mat = SymbolImage.renderer.material;

                if (currentSymbolMat != null)
                {
                    if (currentSymbolMat != mat)
                    {
                        GameObject.Destroy(currentSymbolMat);
                        currentSymbolMat = null;
                    }
                }

                currentSymbolMat = mat;

                this.clearSwappedSymbol = false;

                if (swappedSymbol.Name == "Exp")
                {
                    ShouldShowText = true;
                }
                else
                {
                    ShouldShowText = false;
                }
            }
        }
    }

    public Resource ResourceGrantIcon
    {
        get
        {
            return resourceGrantIcon;
        }
        set
        {
            resourceGrantIcon = value;
            if (resourceGrantIcon == null)
            {
                GrantIcon.gameObject.SetActive(false);
            }
            else
            {
                GrantIcon.gameObject.SetActive(true);
                // The icon sprite is looked up as the resource's name followed by "GrantIcon".
                GrantIcon.SetSprite(ArtSet, resourceGrantIcon.Name + "GrantIcon");
            }
        }
    }

    void ToggleText( bool visible )
    {
        PrimaryText.gameObject.SetActive(visible);
        SecondaryText.gameObject.SetActive(visible);
    }

    public void MarkSwappedSymbolForClear()
    {
        clearSwappedSymbol = true;
    }

    public string SymbolBGName
    {
        set
        {
            // It acts only on a change of name. An empty or null name hides the background and
            // puts "Black" on it, while any material swap is still tracked.
            if (symbolBGName != value)
            {
                if (string.IsNullOrEmpty(value))
                {
                    SymbolBG.SetActive(false);
                    tk2dClippedSprite sprite = SymbolBG.GetComponent<tk2dClippedSprite>();

                    sprite.SetSprite(NullSet, "Black");
                    
                    Material mat = SymbolBG.renderer.material;
                    if (currentBGMat != null)
                    {
                        if (currentBGMat != mat)
                        {
                            GameObject.Destroy(currentBGMat);
                            currentBGMat = null;
                        }
                    }

                    currentBGMat = mat;
                }
                else
                {
                    SymbolBG.SetActive(true);
                    tk2dClippedSprite sprite = SymbolBG.GetComponent<tk2dClippedSprite>();
                    sprite.SetSprite(ArtSet, value);
                    
                    Material mat = SymbolBG.renderer.material;
                    if (currentBGMat != null)
                    {
                        if (currentBGMat != mat)
                        {
                            GameObject.Destroy(currentBGMat);
                            currentBGMat = null;
                        }
                    }

                    currentBGMat = mat;
                }

                symbolBGName = value;
            }
        }
    }

    #endregion public methods

    #region Private methods

    /// <summary>
    /// transform.localPosition.y is the cell's top edge relative to the reel's top: 0 is the top
    /// and −ReelSize.y the bottom. The cell is hidden when it is more than one cell above the top
    /// or at or below the bottom. A cell at the top or partly below the reel's bottom edge gets a
    /// ClipRect covering only its visible fraction.
    /// </summary>
    public void CalculateClipping()
    {
        if (transform.localPosition.y > Size.y || transform.localPosition.y <= -ReelSize.y)
        {
            SymbolImage.SetActive(false);
            SymbolBG.SetActive(false);
            GrantIcon.gameObject.SetActive(false);
        }
        else
        {
            SymbolImage.SetActive(true);
            SymbolBG.SetActive(true);

            if (resourceGrantIcon != null)
            {
                GrantIcon.gameObject.SetActive(true);
            }

            Rect rect;
            Rect rectBG;
            float multiplier = 1.0f;
            float subOffset = 0f;
            int localTotalParts = 0;
            int localSubPart = 0;

            if (swappedSymbol != null)
            {
                localTotalParts = SwappedTotalParts;
                localSubPart = SwappedSubPart;
            }
            else
            {
                localTotalParts = TotalParts;
                localSubPart = SubPart;
            }

            // With 3 parts and part 1, multiplier is 1/3 and subOffset 2/3, so this cell shows the
            // texture band from 2/3 to 1. With part 3, subOffset is 0. The image y is then size.y
            // × (1.5 − 2) = −0.5 × size.y for part 1 and 1.5 × size.y for part 3. A zero in either
            // value falls back to the whole-symbol case.
            if (localTotalParts != 0 && localSubPart != 0)
            {
                multiplier = 1.0f / localTotalParts;
                subOffset = (1f - multiplier * localSubPart);

                //I know this is awful but somehow thats how what works
                SymbolImage.transform.localPosition = new Vector3(size.x / 2f, size.y * (localTotalParts / 2f - 1) - size.y * (localTotalParts - localSubPart), 0f);
            }
            else
            {
                SymbolImage.transform.localPosition = new Vector3(size.x / 2f, -size.y / 2f, 0f);
            }

            bool isClipped = false;

            if (transform.localPosition.y >= 0)
            {
                /*
                 *  It needs to clip on the top, so we need to move it down
                 *  one pixel size to start the texture at the correct position
                 */
                rect = new Rect(0, subOffset, 1, (1f - (transform.localPosition.y / Size.y)) * multiplier);
                // For Size.y 100 and y 25, a quarter is above the reel, so the visible height is
                // 0.75 (times multiplier for the image).
                rectBG = new Rect(0, 0, 1, (1f - (transform.localPosition.y / Size.y)));
                isClipped = true;
            }
            else if (transform.localPosition.y < -ReelSize.y + Size.y)
            {
                /*
                 *  It needs to clip on the bottom, so we push
                 *  it up the amount we've clipped in the top
                 */
                float bottomClip = -((transform.localPosition.y - (-ReelSize.y + Size.y)) / (Size.y));
                // For ReelSize.y 300, Size.y 100 and y −250, the cell ends 50 below the bottom.
                // bottomClip is then 0.5, so the image rect starts half a part higher and keeps
                // half its height.
                rect = new Rect(0, subOffset + (bottomClip * multiplier), 1, (1 - bottomClip) * multiplier);
                rectBG = new Rect(0, -((transform.localPosition.y - (-ReelSize.y + Size.y)) / (Size.y)), 1, 1f);
                isClipped = true;
            }
            else
            {
                rect = new Rect(0, subOffset, 1, (1 * multiplier));
                rectBG = new Rect(0, 0, 1, 1);
            }

            SymbolImage.GetComponent<tk2dClippedSprite>().ClipRect = rect;
            SymbolBG.GetComponent<tk2dClippedSprite>().ClipRect = rectBG;
            GrantIcon.ClipRect = rectBG;

            // A flashing symbol whose clip changed gets its flash shader forced back on and
            // "_Amount" rewritten.
            if (CurrentSymbolShader == SymbolShader.Flash)
            {
                if (isClipped)
                {
                    SetShader(SymbolShader.Flash, true);
                    ShaderAmount = ShaderAmount;
                }
            }
        }

        if (ShouldShowText)
        {
            // The text shows only when at most a third of the cell lies outside the reel. For
            // ReelSize.y 300 and Size.y 100, y must be between −233.3 and 33.3.
            if (transform.localPosition.y < -ReelSize.y + ((2f / 3f) * Size.y) ||
                transform.localPosition.y > ((1f / 3f) * Size.y))
            {
                ToggleText(false);
            }
            else
            {
                ToggleText(true);
            }
        }
        else
        {
            ToggleText(false);
        }
    }

    public tk2dSpriteCollectionData ArtSet { get; set; }

    public double ExpValue
    {
        get
        {
            return expValue;
        }
        set
        {
            expValue = value;
            // The value is formatted as credits. Commit is needed for the new text to appear in
            // the mesh.
            PrimaryText.text = Util.CreditFormat(value, false, false, Util.DecimalFormat.OptionalDecimals);
            PrimaryText.Commit();
        }
    }

    /// <summary>
    /// The material is changed only on a change of shader type, unless force is set. Force lets the
    /// same shader be put onto a new material after the sprite changed.
    /// </summary>
    public void SetShader(SymbolShader symbolShaderType, bool force = false)
    {
        if (CurrentSymbolShader != symbolShaderType || force)
        {
            Material mat = SymbolImage.renderer.material;

            switch (symbolShaderType)
            {
                case SymbolShader.Default:
                    mat.shader = Shader.Find("tk2d/BlendVertexColor");
                    break;

                case SymbolShader.Dim:
                    mat.shader = Shader.Find("Custom/tk2d/DimBlendVertexColor");
                    break;

                case SymbolShader.Flash:
                    mat.shader = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");
                    break;
            }

            CurrentSymbolShader = symbolShaderType;
            if (currentSymbolMat != null)
            {
                if (currentSymbolMat != mat)
                {
                    GameObject.Destroy(currentSymbolMat);
                    currentSymbolMat = null;
                }
            }

            currentSymbolMat = mat;
        }
    }

    public void SetBGShader(SymbolShader bgShaderType)
    {
        // Unlike SetShader there is no force option, so an unchanged type leaves the current
        // background material alone.
        if (CurrentBGSymbolShader != bgShaderType)
        {
            Material mat = SymbolBG.renderer.material;

            switch (bgShaderType)
            {
                case SymbolShader.Default:
                    mat.shader = Shader.Find("tk2d/BlendVertexColor");
                    break;

                case SymbolShader.Dim:
                    mat.shader = Shader.Find("Custom/tk2d/DimBlendVertexColor");
                    break;

                case SymbolShader.Flash:
                    mat.shader = Shader.Find("Custom/tk2d/WhiteFlashBlendVertexColor");
                    break;
            }

            CurrentBGSymbolShader = bgShaderType;
            if (currentBGMat != null)
            {
                if (currentBGMat != mat)
                {
                    GameObject.Destroy(currentBGMat);
                    currentBGMat = null;
                }
            }

            currentBGMat = mat;
        }
    }

    #endregion Private methods
}
