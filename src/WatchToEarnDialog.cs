/*
 * Offers credits for watching an ad. Open shows the gift amount from the user's last bundle
 * config, remembers the source and logs the view; OK hides the dialog and asks AdManager to show
 * the ad for that source, while close only hides it. Both buttons raise OnClose.
 */
using UnityEngine;
using System;

public class WatchToEarnDialog : MonoBehaviour {
    public tk2dUIItem CloseButton;
    public tk2dUIItem OKButton;
    public tk2dTextMesh EarnAmount;

    public event Action OnClose;

    /// <summary>
    /// Set by Open and passed to AdManager when OK is pressed.
    /// </summary>
    string openSource;

    void Start() {
        OKButton.OnClick += OKButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
    }

    void CloseButton_OnClick() {
        gameObject.SetActive(false);

        if(OnClose != null) {
            OnClose.Invoke();
        }
    }

    void OKButton_OnClick() {
        gameObject.SetActive(false);

        AdManager.Instance.ShowWatchToEarn(openSource);

        if(OnClose != null) {
            OnClose.Invoke();
        }
    }

    public void Open(string source, bool clicked) {
        EarnAmount.text = Util.CreditFormat(UserManager.Instance.User.LastBundleConfig.GetGift("WatchToEarn").Count, false, false, Util.DecimalFormat.NoDecimals) + " Credits!";
        EarnAmount.Commit();

        openSource = source;

        // The click event is logged only when a button press opened the dialog; the view event is
        // logged on every open.
        if(clicked) {
            AdManager.Instance.LogEvent("watchToEarnButtonClick", source);
        }

        AdManager.Instance.LogEvent("watchToEarnDialogView", source);

        gameObject.SetActive(true);
    }
}
