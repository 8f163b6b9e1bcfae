using UnityEngine;

/// <summary>
/// Cross-promotion button, hidden until the ad manager reports that the placement exists.
/// </summary>
public class MoreGamesButton : MonoBehaviour {
    public string PlacementName;
    public bool ShouldShow;
    public NotifJewel Notif;

    void Start ( ) {
        gameObject.SetActive(false);
        ShouldShow = false;
        AdManager.Instance.DoesMoreGamesExist(PlacementName, delegate() {
            // The callback may arrive after this object is destroyed. Unity's overloaded null
            // check on this component catches that.
            if(this != null) {
                ShouldShow = true;
                gameObject.SetActive(true);
            }
        });

        this.GetComponent<tk2dUIItem>().OnClick += MoreGamesButton_OnClick;
    }

    void MoreGamesButton_OnClick() {
        AdManager.Instance.TriggerMoreGamesHook(PlacementName);
        if(Notif != null) {
            Notif.Trigger();
        }
    }
}
