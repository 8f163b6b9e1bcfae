/*
 * Shows a background animation that fades in, holds and fades out over a given length, then
 * deactivates itself. A new call kills any running fade, and CancelAnimation cuts it short with a
 * quick fade-out.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class SymbolBGEffect : MonoBehaviour
{
    public tk2dSpriteAnimator Animation;
    Holoville.HOTween.Sequence Seq;


    /// <summary>
    /// Fade in 0.2s, hold length minus 0.4s, fade out 0.2s. For length 1 that gives 0.2, 0.6 and
    /// 0.2. A false direction mirrors the sprite vertically.
    /// </summary>
    public void Display(float length, bool direction, string animation)
    {
        if (string.IsNullOrEmpty(animation))
        {
            return;
        }

        float timeToFadeInOut = .2f;
        gameObject.SetActive(true);
        Animation.Play(animation);

        tk2dSprite sprite = GetComponentInChildren<tk2dSprite>();

        if (direction)
        {
            sprite.scale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            sprite.scale = new Vector3(1f, -1f, 1f);
        }

        sprite.color = new Color(1, 1, 1, 0);

        if (Seq != null)
        {
            Seq.Kill();
        }
        Seq = new Sequence();
        Seq.Append(HOTween.To(sprite, timeToFadeInOut, new TweenParms().Prop("color", new Color(1, 1, 1, 1))));
        Seq.AppendInterval(length - timeToFadeInOut * 2);
        Seq.Append(HOTween.To(sprite, timeToFadeInOut, new TweenParms().Prop("color", new Color(1, 1, 1, 0))
            .OnComplete(delegate { gameObject.SetActive(false); })));
        
        Seq.Play();
    }
    
    /// <summary>
    /// Fades out over 0.1s from the current alpha before deactivating.
    /// </summary>
    public void CancelAnimation()
    {
        if (Seq != null)
        {
            Seq.Kill();
        }

        HOTween.To(Animation.GetComponent<tk2dSprite>(), 0.1f, new TweenParms().Prop("color", new Color(1, 1, 1, 0))
                    .OnComplete(delegate { gameObject.SetActive(false); }));
    }
}
