using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Cycles through three sprites in turn; Sprites must hold at least 3 entries.
/// </summary>
public class MoreGamesButtonArtCycle : MonoBehaviour {
    public tk2dSprite[] Sprites;
    int curIndex;

    Sequence cycle;

    void Start ( ) {
        foreach(tk2dSprite sprite in Sprites) {
            sprite.gameObject.SetActive(false);
        }
        Sprites[0].gameObject.SetActive(true);

        cycle = new Sequence(new SequenceParms().Loops(-1));
        // Sprite 0 shows for 3s, sprite 1 for 1s, then sprite 2 for 1s, after which sprite 0
        // returns at 5s. AppendInterval extends the sequence to 10s, and it loops forever.
        cycle.InsertCallback(3, delegate() {
            Sprites[1].gameObject.SetActive(true);
            Sprites[0].gameObject.SetActive(false);
        });
        cycle.InsertCallback(4, delegate() {
            Sprites[2].gameObject.SetActive(true);
            Sprites[1].gameObject.SetActive(false);
        });
        cycle.InsertCallback(5, delegate() {
            Sprites[0].gameObject.SetActive(true);
            Sprites[2].gameObject.SetActive(false);
        });
        cycle.AppendInterval(5);
        cycle.Play();
	}

    void Update() {
    }

    /// <summary>
    /// Killed here so the callbacks don't touch destroyed sprites.
    /// </summary>
    void OnDestroy() {
        if(cycle != null) {
            cycle.Kill();
        }
    }
}
