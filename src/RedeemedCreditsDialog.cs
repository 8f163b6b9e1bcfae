/*
 * Shows how many credits were redeemed; closing hides the dialog before raising OnClose. Open
 * formats the amount with optional decimals and logs a view event on every open.
 */
using UnityEngine;
using System;

public class RedeemedCreditsDialog : MonoBehaviour {
    public tk2dUIItem CloseButton;
    public tk2dTextMesh CreditText;

    public event Action OnClose;

    void Start() {
        CloseButton.OnClick += CloseButton_OnClick;
    }

    void CloseButton_OnClick() {
        gameObject.SetActive(false);

        if(OnClose != null) {
            OnClose.Invoke();
        }
    }

    public void Open(double amount) {
        CreditText.text = "You earned " + Util.CreditFormat(amount, false, false, Util.DecimalFormat.OptionalDecimals) + " Credits!";
        CreditText.Commit();
        gameObject.SetActive(true);
        StatsManager.Instance.QuickEvent("redeemCreditRewardView", false); 
    }
}
