/*
 * Follow-up panel that RateAppFlow shows after a rating below 5. Its OK and close buttons are
 * relayed as OnOKButton and OnClose, with close logging a cancel event first; the text comes from
 * GameStrings at Start.
 */
using UnityEngine;
using System;

public class RateAppFeedback : MonoBehaviour {
    public tk2dUIItem CloseButton;
    public tk2dUIItem OKButton;
    public tk2dTextMesh TextContent;

    public event Action OnClose;
    public event Action OnOKButton;

    void Start() {
        CloseButton.OnClick += CloseButton_OnClick;
        OKButton.OnClick += OKButton_OnClick;

        TextContent.text = GameStrings.RateAppFeedbackText;
        TextContent.Commit();
    }

    void OKButton_OnClick() {
        if(OnOKButton != null) {
            OnOKButton.Invoke();
        }
    }

    void CloseButton_OnClick() {
        StatsManager.Instance.LogEvent("emailFeedbackRequestDialogCancel", StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);
        if(OnClose != null) {
            OnClose.Invoke();
        }
    }
}
