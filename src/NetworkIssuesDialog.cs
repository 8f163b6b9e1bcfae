/*
 * Passes the OK button of a network-problem notice on as a parameterless OnClose event, which is
 * dropped when nobody has subscribed.
 */
using UnityEngine;

public class NetworkIssuesDialog : MonoBehaviour
{
    public event System.Action OnClose;
    public tk2dUIItem OKButton;

    // Use this for initialization
    void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
    }

    private void OKButton_OnClick()
    {
        if (OnClose != null)
        {
            OnClose();
        }
    }
}
