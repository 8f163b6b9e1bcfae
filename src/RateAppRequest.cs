/*
 * Store review request shown after a 5-star rating. Its OK and close buttons are relayed as
 * OnOKButton and OnClose, close logging a cancel event first; both text meshes are filled from
 * GameStrings at Start.
 */
using UnityEngine;
using System;

public class RateAppRequest : MonoBehaviour {
    public tk2dUIItem CloseButton;
    public tk2dUIItem OKButton;
    public tk2dTextMesh TextContent1;
    public tk2dTextMesh TextContent2;

    public event Action OnClose;
    public event Action OnOKButton;

    void Start() {
        CloseButton.OnClick += CloseButton_OnClick;
        OKButton.OnClick += OKButton_OnClick;

        TextContent1.text = GameStrings.RateAppRequestText1;
        TextContent1.Commit();

        TextContent2.text = GameStrings.RateAppRequestText2;
        TextContent2.Commit();
    }

    void OKButton_OnClick() {
        if(OnOKButton != null) {
            OnOKButton.Invoke();
        }
    }

    void CloseButton_OnClick() {
        StatsManager.Instance.LogEvent("reviewRequestDialogCancel", StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);
        if(OnClose != null) {
            OnClose.Invoke();
        }
    }
}
