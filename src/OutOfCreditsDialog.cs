/*
 * Forwards the out-of-credits dialog's two buttons as the OnBuy and OnClose events. Closing first
 * fires this dialog's AdManager hook, so the hook runs even when there is no OnClose listener.
 */
using UnityEngine;

public class OutOfCreditsDialog : MonoBehaviour
{
    public event System.Action OnBuy;
    public event System.Action OnClose;

    public tk2dUIItem BuyButton;
    public tk2dUIItem CloseButton;

	// Use this for initialization
	void Start () 
    {
        BuyButton.OnClick += this.BuyButton_OnClick;
        CloseButton.OnClick += CloseButton_OnClick;
	}

    void CloseButton_OnClick()
    {
        AdManager.Instance.TriggerAdHook("close_out_of_credits");

        if (OnClose != null)
        {
            OnClose();
        }
    }

    private void BuyButton_OnClick()
    {
        if (OnBuy != null)
        {
            OnBuy();
        }
    }
}
