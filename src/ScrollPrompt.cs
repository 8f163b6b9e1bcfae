/*
 * Bobbing arrow tied to one page of a scroll area: when active it is opaque and swings 5 units
 * down and back from its start position, when inactive it is transparent and still. Only the
 * prompt for page 0 starts active; a page landing activates the prompt whose pageNumber matches
 * and deactivates the rest.
 */
using UnityEngine;
using Holoville.HOTween;

public class ScrollPrompt : MonoBehaviour {
    public tk2dUIScrollableArea Area;
    public int pageNumber;
    public bool pointingRight;
    bool activated;
    Tweener animation = null;
    Vector3 startPos;

    void Start () {
        // Captured before any tween moves the object, so Activate can always restart from the
        // resting spot.
        startPos = transform.localPosition;
        if(pageNumber == 0) {
            Activate();
        } else {
            Deactivate();
        }
    }

    void Area_OnPageLanded(int page) {
        if(page == pageNumber) {
            Activate();
        } else {
            Deactivate();
        }
    }

    public void Activate() {
        // The flag stops repeated calls from restarting the tween and snapping the arrow back
        // mid-swing.
        if(!activated) {
            if(animation != null) {
                animation.Kill();
            }

            GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 1f);
            transform.localPosition = startPos;

            // The offset is relative to the current position, and Yoyo looping swings it down and
            // back forever.
            animation = HOTween.To(transform, 1f, new TweenParms().Prop("localPosition", new Vector3(0, -5, 0), true).Loops(-1).Ease(EaseType.EaseInOutSine));
            animation.loopType = LoopType.Yoyo;
            activated = true;
        }
    }

    public void Deactivate() {
        if(animation != null) {
            animation.Kill();
        }

        GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0);
        activated = false;
    }
}
