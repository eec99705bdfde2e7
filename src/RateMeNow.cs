/*
 * Builds store links from the configured ids at startup and shows a rate-us popup on the second
 * ActiveRate call, unless a saved flag says the player already rated or declined. The popup
 * callbacks log analytics events and set that flag on decline, or on rate while the device has
 * network access.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;


public class RateMeNow : MonoBehaviour
{
    public string id_android;
    public string id_ios;

    private int nTime = 0;
    private string appleId;
    private string androidAppUrl;

    string key_rate = "rated";
    void Start()
    {

        // The links are built here, so the id fields must be set before Start runs.
        appleId = "itms-apps://itunes.apple.com/app/id" + id_ios;
        androidAppUrl = "https://play.google.com/store/apps/details?id=" + id_android;
    }

    public void ActiveRate()
    {
        nTime++;
        // nTime lives only in memory, so just the second call of each session can show the popup.
        if (PlayerPrefsX.GetBool(key_rate) || nTime != 2)
        {
            return;
        }
        ShowPopup("Like our game?", "Take a moment to rate us", "Rate Now", "No,Thanks", "Later");
    }

    public void ShowPopup(string title, string des, string btn_rate, string btn_no, string later)
    {
        MNRateUsPopup rate = new MNRateUsPopup(title, des, btn_rate, btn_no, later);

        rate.SetAppleId(appleId);
        rate.SetAndroidAppUrl(androidAppUrl);

        rate.AddDeclineListener(() => {
            PlayerPrefsX.SetBool(key_rate, true);
            FirebaseAnalytics.LogEvent("never_click", "rate",1);
            Debug.Log("rate us declined");
        });
        // Later sets no flag, so the popup can return next session.
        rate.AddRemindListener(() => {
            FirebaseAnalytics.LogEvent("later_click", "rate", 1);
            Debug.Log("remind me later");
        });

        rate.AddRateUsListener(() => {
            // An offline tap on rate leaves the flag unset, so the prompt can reappear in a later
            // session.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                PlayerPrefsX.SetBool(key_rate, true);
                FirebaseAnalytics.LogEvent("Rate_box_clicked", "rate",1);
            }
 
            Debug.Log("rate us!!!");
        });

        rate.AddDismissListener(() => {
            Debug.Log("rate us dialog dismissed :(");
        });
        rate.Show();
    }

}
