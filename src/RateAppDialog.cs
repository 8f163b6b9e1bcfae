/*
 * Star-rating prompt: each star button reports its 1-based position through OnStar, and the close
 * button logs a cancel event before raising OnClose. The body text is filled from GameStrings once
 * at Start.
 */
using UnityEngine;
using System;

public class RateAppDialog : MonoBehaviour {
    public tk2dUIItem[] StarButton;
    public tk2dUIItem CloseButton;
    public tk2dTextMesh TextContent;

    public event Action OnClose;
    public event Action<int> OnStar;

    void Start() {
        CloseButton.OnClick += CloseButton_OnClick;
        for(int i = 0; i < StarButton.Length; i++) {
            tk2dUIItem button = StarButton[i];
            // Copied per iteration so each closure keeps its own rating; the first button in the
            // array reports 1.
            int index = i + 1;
            button.OnClick += delegate() {
                if(OnStar != null) {
                    OnStar.Invoke(index);
                }
            };
        }

        TextContent.text = GameStrings.RateAppDialogText;
        TextContent.Commit();
    }

    void CloseButton_OnClick() {
        StatsManager.Instance.LogEvent("rateDialogCancel", StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

        if(OnClose != null) {
            OnClose.Invoke();
        }
    }
}
