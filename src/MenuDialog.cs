/*
 * Turns taps on the menu's tk2d buttons into typed events. Start wires each button: the navigation
 * buttons raise OnClick with a ClickAction, and the two mute buttons flip the user's stored flags,
 * raise OnSoundSettingsChanged and repaint their icons. The MuteMusic and MuteSound flags on
 * UserManager's user are the shared state that UpdateButtonStates reads. A listener must subscribe
 * before a click to receive it, because a click with no subscribers is simply dropped.
 */
using UnityEngine;

/// <summary>
/// Kind of menu action carried by MenuEventArgs, which a listener switches on.
/// </summary>
public enum ClickAction
{
    Map, Review, Share, Help, Purchase, SendCrewGift, Support, Close
}

/// <summary>
/// Payload of MenuDialog.OnClick that tells the listener which button was pressed.
/// </summary>
public class MenuEventArgs : System.EventArgs
{
    public ClickAction ClickAction
    {
        get;
        set;
    }
}

public class MenuDialog: MonoBehaviour
{
    public event System.EventHandler<MenuEventArgs> OnClick;
    public event System.Action OnSoundSettingsChanged;

    public tk2dUIItem MapButton;
    public tk2dUIItem PurchaseButton;
    public tk2dUIItem HelpButton;
    public tk2dUIItem CloseButton;
    public tk2dUIItem SupportButton;
    public tk2dUIItem MoreGamesButton;

    public tk2dUIItem MuteSound;
    public tk2dUIItem MuteMusic;


	// Use this for initialization
	void Start () 
    {
        // Handlers are attached once here, so every referenced button must be assigned before
        // Start runs or the subscription throws.
        MapButton.OnClick += this.MapButton_OnClick;
        PurchaseButton.OnClick += this.PurchaseButton_OnClick;
        HelpButton.OnClick += this.HelpButton_OnClick;
        CloseButton.OnClick += this.CloseButton_OnClick;
        SupportButton.OnClick += this.SupportButton_OnClick;
        MuteSound.OnClick += this.MuteSound_OnClick;
        MuteMusic.OnClick += this.MuteMusic_OnClick;
        
        // Sets the icons from the stored flags so the mute buttons match the saved settings when
        // the menu first appears.
        UpdateButtonStates();
	}

    /// <summary>
    /// Use the appropriate images for the mute buttons.
    /// </summary>
    private void UpdateButtonStates()
    {
        // Each mute button's first child tk2dSprite holds its icon, and the off or on sprite is
        // picked from the user's flag.
        if(UserManager.Instance.User.MuteMusic)
            this.MuteMusic.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_music_off");
        else
            this.MuteMusic.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_music_on");

        if (UserManager.Instance.User.MuteSound)
            this.MuteSound.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_effects_off");
        else
            this.MuteSound.GetComponentInChildren<tk2dSprite>().SetSprite("sound_control_effects_on");

    }

    private void MuteMusic_OnClick()
    {
        // Toggles the stored flag. Listeners are notified before the icons repaint here, whereas
        // MuteSound_OnClick repaints first.
        UserManager.Instance.User.MuteMusic = !UserManager.Instance.User.MuteMusic;

        if (OnSoundSettingsChanged != null)
        {
            OnSoundSettingsChanged();
        }

        this.UpdateButtonStates();
    }

    private void MuteSound_OnClick()
    {
        UserManager.Instance.User.MuteSound = !UserManager.Instance.User.MuteSound;
        UpdateButtonStates();
        if (OnSoundSettingsChanged != null)
        {
            OnSoundSettingsChanged();
        }
    }

    private void SupportButton_OnClick()
    {
        RaiseClick(ClickAction.Support);
    }

    private void MapButton_OnClick()
    {
        RaiseClick(ClickAction.Map);
    }

    private void PurchaseButton_OnClick()
    {
        RaiseClick(ClickAction.Purchase);
    }

    private void HelpButton_OnClick()
    {
        RaiseClick(ClickAction.Help);
    }

    private void CloseButton_OnClick()
    {
        RaiseClick(ClickAction.Close);
    }

    /// <summary>
    /// Shared by the navigation handlers: it wraps the action in a new MenuEventArgs and passes
    /// this dialog as sender.
    /// </summary>
    private void RaiseClick(ClickAction action)
    {
        if (OnClick != null)
        {
            OnClick(this, new MenuEventArgs()
                              {
                                  ClickAction = action
                              });
        }
    }
}
