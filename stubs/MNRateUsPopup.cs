// Stand-in for the native rating popup: Show prints the dialog and the host answers it, which
// calls the matching listeners; rating also opens the store page.
using System;
using UnityEngine;

public class MNRateUsPopup
{
    /// <summary>
    /// The popup on screen, waiting for an answer.
    /// </summary>
    public static MNRateUsPopup Current;

    readonly string title, message, rate, decline, remind;
    string appleId, androidAppUrl;
    Action onDecline, onRemind, onRate, onDismiss;

    public MNRateUsPopup(string title, string message, string rate, string decline, string remind)
    {
        this.title = title;
        this.message = message;
        this.rate = rate;
        this.decline = decline;
        this.remind = remind;
    }

    public void SetAppleId(string id)
    {
        appleId = id;
    }

    public void SetAndroidAppUrl(string url)
    {
        androidAppUrl = url;
    }

    public void AddDeclineListener(Action listener)
    {
        onDecline += listener;
    }

    public void AddRemindListener(Action listener)
    {
        onRemind += listener;
    }

    public void AddRateUsListener(Action listener)
    {
        onRate += listener;
    }

    public void AddDismissListener(Action listener)
    {
        onDismiss += listener;
    }

    public void Show()
    {
        Current = this;
        Engine.Write("popup \"" + title + "\" " + message + " [" + rate + "] [" + decline + "] [" + remind + "]");
    }

    /// <summary>
    /// The player's answer: rate, no, later or dismiss.
    /// </summary>
    public void Answer(string answer)
    {
        Current = null;
        switch (answer)
        {
            case "rate":
                Application.OpenURL(androidAppUrl);
                onRate?.Invoke();
                break;
            case "no":
                onDecline?.Invoke();
                break;
            case "later":
                onRemind?.Invoke();
                break;
            default:
                onDismiss?.Invoke();
                break;
        }
    }
}
