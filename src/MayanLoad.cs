/*
 * Loads a level additively behind a loading screen and copies its progress to a bar. Once loading
 * finishes, it swaps the bar for a continue button. The first click turns the game's modal off,
 * destroys this loader and calls LoadingBetReminder. Every click hides Content.
 */
using UnityEngine;
using System.Collections;

public class MayanLoad : MonoBehaviour {

    public Camera LoadingCamera;
    public GameObject Content;
    public int LevelToLoad;
    public tk2dUIProgressBar Progress;
    public tk2dUIItem ContinueButton;

    public Material BGOverride;

    public GameObject BG;

    private AsyncOperation Async;

    private bool dismissed;
    
    IEnumerator Start()
    {
        ContinueButton.gameObject.SetActive(false);
        Async = Application.LoadLevelAdditiveAsync(LevelToLoad);
        yield return Async;
        Debug.Log("Loaded");

        ContinueButton.gameObject.SetActive(true);

        ContinueButton.OnClick += ContinueButton_OnClick;

        Progress.gameObject.SetActive(false);
    }

    void ContinueButton_OnClick ()
    {
        Debug.Log("Destroying!");

        GameLogic gameLogic = (GameLogic)FindObjectOfType(typeof(GameLogic));
        gameLogic.UI.Modal = ModalMode.Off;


        // The flag keeps Destroy and the reminder to the first click.
        if (!dismissed)
        {
            Destroy(gameObject);
            dismissed = true;
            gameLogic.LoadingBetReminder();
        }

        Content.SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {
        // Only values below 1 are copied; Start hides the bar once loading finishes.
        if (Async != null && Async.progress < 1)
            Progress.Value = Async.progress;
    }
}
