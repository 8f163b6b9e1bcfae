/*
 * Lists one bar per achievement inside a scrollable area. Init builds the bars once, stacking them
 * under the content container from y 2 downward in steps of 2.5; later calls do nothing. Open
 * re-sorts the achievements and rebinds the existing bars in order, so Init must run first and the
 * achievement count must not grow afterwards. Close hides the scroll area and raises OnClose.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Engine;

public class QuestDialog : MonoBehaviour {
    public QuestBar QuestBarPrefab;
    public GameObject ContentContainer;
    public tk2dUIScrollableArea ScrollContainer;
    public tk2dUIItem CloseButton;

    List<QuestBar> Bars;

    public event Action OnClose;

    public void Init() {
        if(Bars == null) {
            Bars = new List<QuestBar>();
            float y = 2f;

            foreach(Achievement a in UserManager.Instance.Achievements) {
                QuestBar bar = Instantiate(QuestBarPrefab, Vector3.zero, Quaternion.identity) as QuestBar;
                bar.Init(a);
                bar.transform.parent = ContentContainer.transform;
                // Each bar sits 2.5 units below the last: the third bar lands at 2 - 2 × 2.5 = -3.
                bar.transform.localPosition = new Vector3(0, y, 0);
                y -= 2.5f;
                Bars.Add(bar);
            }
        }
    }

    public void Refresh() {
        foreach(QuestBar bar in Bars) {
            bar.Refresh();
        }
    }

    public void Open() {
        UserManager.Instance.SortAchievements();

        // Bars are reused, so after sorting each bar is rebound to whichever achievement now holds
        // its slot.
        int i = 0;
        foreach(Achievement a in UserManager.Instance.Achievements) {
            Bars[i].Init(a);
            i++;
        }

        // Returns the list to the top without raising scroll events.
        ScrollContainer.SetScrollPercentWithoutEvent(0f);
        ScrollContainer.gameObject.SetActive(true);

        StatsManager.Instance.LogEvent("achievementView", new Dictionary<string, object> {
            { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() },
            { "payerStatus", UserManager.Instance.User.Stats.PayerStatus.ToString() },
        });
    }

    public void Close() {
        ScrollContainer.gameObject.SetActive(false);

        if(OnClose != null) {
            OnClose.Invoke();
        }
    }

    void Start() {
        CloseButton.OnClick += CloseButton_OnClick;
    }

    void CloseButton_OnClick() {
        Close();
    }
}
