/*
 * Runs the rate-the-app sequence across three child panels. TryFire opens the star dialog only
 * when the experiment is on, the win multiplier is at least 10, no rating date exists or it is
 * more than 11 days old, and at least 3 rating session days have accrued. A star pick hides the
 * dialog and shows the store request for 5 stars or the feedback panel otherwise. OK on either
 * panel opens the store link or a support email, and every path ends in Close, which hides all
 * three panels.
 */
using UnityEngine;
using System;

public class RateAppFlow : MonoBehaviour {
    public RateAppDialog RateAppDialog;
    public RateAppFeedback RateAppFeedback;
    public RateAppRequest RateAppRequest;
    public FlyupText FlyupTextPrefab;
    public bool ShouldFireOnLobbyLoad;

    public bool IsOpen;

    public event Action OnCreditUpdate;
    public event Action OnClose;

    void Start() {
        ShouldFireOnLobbyLoad = false;
        RateAppDialog.OnClose += Close;
        RateAppDialog.OnStar += RateAppDialog_OnStar;
        RateAppFeedback.OnClose += Close;
        RateAppRequest.OnClose += Close;
        RateAppRequest.OnOKButton += RateAppRequest_OnOKButton;
        RateAppFeedback.OnOKButton += RateAppFeedback_OnOKButton;

        IsOpen = false;
    }

    void RateAppRequest_OnOKButton() {
        // Recording the date here starts the 11-day wait that TryFire checks.
        UserManager.Instance.User.SetDate("LastRatingDate", DateTime.UtcNow);

        StatsManager.Instance.LogEvent("reviewRequestDialogAccept", StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

        // Without a config the store link is skipped, but the flow still closes.
        RateAppConfig config = PlatformConstants.GetConfig<RateAppConfig>();
        if(config != null) {
            Application.OpenURL(config.Url);
        }

        Close();
    }

    void RateAppFeedback_OnOKButton() {
        StatsManager.Instance.LogEvent("emailFeedbackRequestDialogAccept", StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

        UserManager.Instance.InvokeSupportEmail("RateApp", null);

        Close();
    }

    void RateAppDialog_OnStar(int rating) {
        var stats = StatsManager.Instance.BuildPlayerStateStats();
        stats["starRating"] = rating.ToString();
        StatsManager.Instance.LogEvent("rateDialogStarClicked", stats, false, 0L, false);

        RateAppDialog.gameObject.SetActive(false);
        // Only a 5-star rating leads to the store review request; ratings 1 to 4 go to the
        // feedback panel.
        if(rating == 5) {
            StatsManager.Instance.LogEvent("reviewRequestDialogView", StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

            RateAppRequest.gameObject.SetActive(true);
        } else {
            StatsManager.Instance.LogEvent("emailFeedbackRequestDialogView", StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

            RateAppFeedback.gameObject.SetActive(true);
        }

        UserManager.Instance.Save(true);

        if(OnCreditUpdate != null) {
            OnCreditUpdate.Invoke();
        }
    }
    
    /// <summary>
    /// Clears IsOpen and notifies listeners before hiding all three panels, so it serves the close
    /// and OK paths alike.
    /// </summary>
    void Close() {
        IsOpen = false;

        if(OnClose != null) {
            OnClose.Invoke();
        }

        RateAppDialog.gameObject.SetActive(false);
        RateAppRequest.gameObject.SetActive(false);
        RateAppFeedback.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true when the dialog opens now or the star dialog is already active, else false.
    /// Example: multiplier 12, last rating 12 days ago, 3 session days: the dialog opens and the
    /// counter drops to 0.
    /// </summary>
    public bool TryFire(double winMultiplier) {
        if(UserManager.Instance.GetExperiment("RateMyApp") == 1) {
            if(winMultiplier >= 10) {
                if(UserManager.Instance.User.GetDate("LastRatingDate") == null ||
                                    (DateTime.UtcNow - UserManager.Instance.User.GetDate("LastRatingDate").Value).TotalDays > 11) {
                    if(UserManager.Instance.User.GetResource("RatingSessionDays").Count >= 3) {
                        IsOpen = true;

                        // Resetting the counter means three more session days must accrue before
                        // the next prompt.
                        UserManager.Instance.User.GetResource("RatingSessionDays").Count = 0;
                        RateAppRequest.gameObject.SetActive(false);
                        RateAppFeedback.gameObject.SetActive(false);
                        RateAppDialog.gameObject.SetActive(true);

                        StatsManager.Instance.LogEvent("rateDialogView", StatsManager.Instance.BuildPlayerStateStats(), false, 0L, false);

                        return true;
                    }
                }
            }
        }

        if(RateAppDialog.gameObject.activeInHierarchy) {
            return true;
        }

        return false;
    }
}
