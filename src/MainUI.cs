/*
 * Drives the menu, gameplay and game-over canvases, the audio and vibration toggles stored in
 * PlayerPrefs, and the continue-after-death flow. On death AskContinueGame freezes time and starts
 * a five-second ring. The run ends if the ring fills without a continue press, on "no thanks", or
 * when a reward is dismissed. A completed reward counts down two seconds and revives the boat with
 * health. Every path out resets Time.timeScale to 1. pressedContinueButton is shared with Main,
 * which skips the interstitial on retry when it is set. All waits in the flow use real time,
 * because game time is stopped while the dialog is up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class MainUI : MonoBehaviour
{

    public GameObject UIGamePlay;
    public GameObject UIMainMenu;
    public GameObject UIGameContinue;
    public GameObject DialogNetwork;

    public GameObject DialogCountDown;

    public GameObject boatPlayer;

    public Image imgHealth;
    public Image imgContinueRound;
    public Text txtScore;
    public Text txtNotify;
    public Text txtCountDown;
    public Button btnTryAgain;

    public Image imagePowerBar;
    public Image imagePowerBorder;
    public Animator animBlinkPowerBorder;

    private Main mainScript;
    private BoatPlayer boatPlayerScript;

    [SerializeField] GameObject introDoubleTap;
    [SerializeField] Text bestScoreUp;
    [SerializeField] Text bestScoreDown;
    [SerializeField] Text yourScore;
    [SerializeField] Animator MainAnim;
    [SerializeField] Animator GameOverAnim;
    [SerializeField] GameObject PlayButton;
    [SerializeField] GameObject warningArea;

    [Header("Audio")]
    [SerializeField] Image imgAudio;
    [SerializeField] Sprite spriteAudioOn;
    [SerializeField] Sprite spriteAudioOff;
    [SerializeField] GameObject musicBackground;

    [Header("Vibrate")]
    [SerializeField] Image imgVibrate;
    [SerializeField] Sprite spriteVibrateOn;
    [SerializeField] Sprite spriteVibrateOff;
    [SerializeField] public bool pressedContinueButton = false;

    private float timeWaitContinue = 5f;

    /// <summary>
    /// Counts continue attempts over this component's lifetime; after three, PressContinueButton
    /// only reports that no ads are available.
    /// </summary>
    private int countRetry = 0;
    private AdsManager adsManager;
    private string android_id = "YOUR_ANDROID_APP_ID"; // Use this to open rating when button released in android version
    private string ios_id = "YOUR_IOS_APP_ID";
    void Awake()
    {
        mainScript = GetComponent<Main>();
        boatPlayerScript = boatPlayer.GetComponent<BoatPlayer>();
        LoadSettingUI();
    }
    /// <summary>
    /// A missing key reads as 1, so both settings start on for a new install.
    /// </summary>
    private void LoadSettingUI()
    {
        //thiết lập âm thanh.
        if (PlayerPrefs.GetInt("Audio", 1) == 1)
        {
            imgAudio.sprite = spriteAudioOn;
        }
        else
        {
            imgAudio.sprite = spriteAudioOff;
        }
        //thiết lập rung.
        if (PlayerPrefs.GetInt("Vibrate", 1) == 1)
        {
            imgVibrate.sprite = spriteVibrateOn;
        }
        else
        {
            imgVibrate.sprite = spriteVibrateOff;
        }
    }
    public void DisplayScore(int score)
    {
        this.txtScore.text = string.Empty + score;
    }

    /// <summary>
    /// Values 0 to 5 map to a fill of 0.2 per point, e.g. 3 gives 0.6 and 5 a full bar; anything
    /// else leaves the bar unchanged.
    /// </summary>
    public void DisplayHealth(int health)
    {
        if (health < 6 && health >= 0)
        {
            imgHealth.fillAmount = health * 0.2f;
        }
    }

    /// <summary>
    /// Switches canvases and zeroes the score label before Main starts the spawners.
    /// </summary>
    public void PressButtonPlay()
    {
        UIGamePlay.SetActive(true);
        UIMainMenu.SetActive(false);

        txtScore.enabled = true;
        DisplayScore(0);
        mainScript.EnableGamePlay();
    }

    public void DisplayEnergy(float percentEnergy)
    {
        if (percentEnergy >= 0 || percentEnergy <= 1)
        {
            this.imagePowerBar.fillAmount = percentEnergy;
        }
    }
    /// <summary>
    /// Passes the energy value to the animator's "Energy" float, whose transitions decide the
    /// blinking.
    /// </summary>
    public void BlinkPowerBorder(float energy)
    {
        animBlinkPowerBorder.SetFloat("Energy", energy);
    }
    #region Function

    public void PressButtonReplay()
    {
        mainScript.TryAgain();
    }

    /// <summary>
    /// Hides gameplay UI and the warning area and raises both menu and game-over panels through
    /// their "show" flags.
    /// </summary>
    public void OnGameOverUI()
    {
        UIGamePlay.SetActive(false);
        warningArea.SetActive(false);
        PlayButton.SetActive(false);
        MainAnim.gameObject.SetActive(true);
        MainAnim.SetBool("show", true);
        GameOverAnim.gameObject.SetActive(true);
        GameOverAnim.SetBool("show", true);
    }

    public void DisplayBestScoreDown()
    {
        bestScoreDown.text = "BEST SCORE: " + PlayerPrefs.GetInt("BestScore");
    }
    public void DisplayBestScoreUp()
    {
        bestScoreDown.gameObject.SetActive(false);
        bestScoreUp.text = "BEST SCORE: " + PlayerPrefs.GetInt("BestScore");
    }

    public void DisplayYourScore(int score)
    {
        yourScore.text = string.Empty + score;
    }

    /// <summary>
    /// Flips the stored setting and keeps the music object and icon in step with it.
    /// </summary>
    public void PressButtonVolume()
    {
        if (PlayerPrefs.GetInt("Audio", 1) == 1)
        {
            PlayerPrefs.SetInt("Audio", 0);
            musicBackground.SetActive(false);
            imgAudio.sprite = spriteAudioOff;
        }
        else
        {
            PlayerPrefs.SetInt("Audio", 1);
            musicBackground.SetActive(true);
            imgAudio.sprite = spriteAudioOn;
        }
    }

    public void PressButtonVibrate()
    {
        if (PlayerPrefs.GetInt("Vibrate", 1) == 1)
        {
            PlayerPrefs.SetInt("Vibrate", 0);
            imgVibrate.sprite = spriteVibrateOff;
        }
        else
        {
            // Turning vibration on vibrates once as feedback.
            PlayerPrefs.SetInt("Vibrate", 1);
            imgVibrate.sprite = spriteVibrateOn;
            Handheld.Vibrate();
        }
    }

    public void PressButtonRate()
    {
        // Builds the store page address from android_id.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + android_id);
    }

    /// <summary>
    /// The intro is shown at most three times over all sessions. firstTimeDoubleTap marks it as
    /// already counted, so repeated true calls add no count until a false call clears the mark.
    /// Traced: counts 0, 1 and 2 show it, and from 3 on it stays hidden.
    /// </summary>
    public void DisplayIntroDoubleTap(bool b)
    {
        if (b == true)
        {
            if (PlayerPrefs.GetInt("timeDoubleTap", 0) < 3 && PlayerPrefs.GetInt("firstTimeDoubleTap", 0) == 0)
            {
                introDoubleTap.SetActive(true);
                PlayerPrefs.SetInt("timeDoubleTap", PlayerPrefs.GetInt("timeDoubleTap", 0) + 1);
                PlayerPrefs.SetInt("firstTimeDoubleTap", 1);
            }
        }
        else
        {
            introDoubleTap.SetActive(false);
            PlayerPrefs.SetInt("firstTimeDoubleTap", 0);
        }
    }
    #endregion

    private void Start()
    {
        adsManager = GameObject.Find("AdsManager").GetComponent<AdsManager>();
    }


    /// <summary>
    /// The flag is set first, so the countdown ring no longer ends the run when it fills.
    /// </summary>
    public void PressContinueButton()
    {
        pressedContinueButton = true;
        DialogNetwork.SetActive(true);
        adsManager.LoadConfig();
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            txtNotify.text = "NO CONNECTIONS ARE AVAILABLE \nCHECK YOUR NETWORK CONNECTION AND TRY AGAIN!";
        }
        else if (countRetry < 3)
        {
            StartCoroutine(RetryADS());
            countRetry++;
        }
        else
        {
            this.txtNotify.text = "OOPS! \nNO VIDEO ADS ARE AVAILABLE!";
            this.btnTryAgain.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each pass takes about one real second, four 0.25 s steps of the dot animation, and
    /// re-requests the reward while it is still missing. elapseTime is checked before it grows by
    /// 1, so passes run at 0 through 5 and the loop gives up after about six seconds.
    /// </summary>
    IEnumerator RetryADS()
    {
        btnTryAgain.gameObject.SetActive(false);
        var timeRetry = 5f;
        var elapseTime = 0f;
        while (adsManager.admobAds.admobRewardLoaded == false)
        {
            if (elapseTime > timeRetry)
                break;

            elapseTime++;
            if (this.adsManager.admobAds.admobRewardLoaded == false)
                this.adsManager.RewairdRequest();

            this.txtNotify.text = "LOADING VIDEO ADS";
            yield return new WaitForSecondsRealtime(0.25f);

            this.txtNotify.text = "LOADING VIDEO ADS.";
            yield return new WaitForSecondsRealtime(0.25f);

            this.txtNotify.text = "LOADING VIDEO ADS..";
            yield return new WaitForSecondsRealtime(0.25f);

            this.txtNotify.text = "LOADING VIDEO ADS...";
            yield return new WaitForSecondsRealtime(0.25f);
        }

        // A loaded reward is shown; otherwise the retry button returns after half a second.
        if (adsManager.admobAds.admobRewardLoaded == true)
        {
            this.adsManager.ShowReward();
        }
        else
        {
            yield return new WaitForSecondsRealtime(0.5f);
            this.txtNotify.text = "VIDEO ADS NOT AVAILABLE NOW, \nPLEASE RETRY LATER!";
            this.btnTryAgain.gameObject.SetActive(true);
        }

    }

    public void PressCloseDialog()
    {
        ReturnDiedPlayer();
    }

    public void PressTryAgainDialog()
    {
        PressContinueButton();
    }

    public void PressNoThankButton()
    {
        // Stops the countdown, so it does not end the run a second time.
        StopAllCoroutines();
        ReturnDiedPlayer();
    }
    public void AskContinueGame()
    {
        boatPlayerScript.SetActiveWarningObj(false);
        Time.timeScale = 0f;
        UIGameContinue.SetActive(true);
        StartCoroutine(DisplayTimeEndAskContinue());
    }
    /// <summary>
    /// 5 s split into 100 steps of 0.05 s real time, each adding 0.01 fill, so the ring is full
    /// after five seconds.
    /// </summary>
    private IEnumerator DisplayTimeEndAskContinue()
    {
        float offsetTime = timeWaitContinue / 100f;
        for (int i = 1; i < 101; i++)
        {
            yield return new WaitForSecondsRealtime(offsetTime);
            this.imgContinueRound.fillAmount = 0.01f * i;
        }

        if (pressedContinueButton == false)
        {
            ReturnDiedPlayer();
        }
    }

    /// <summary>
    /// Closes whichever dialogs are open and restores normal time before the boat dies, so the
    /// game-over slow-down starts from full speed.
    /// </summary>
    public void ReturnDiedPlayer()
    {
        if (DialogNetwork.activeInHierarchy == true)
        {
            DialogNetwork.SetActive(false);
        }
        if (UIGameContinue.activeInHierarchy == true)
        {
            UIGameContinue.SetActive(false);
        }
        Time.timeScale = 1;
        boatPlayerScript.DeathPlayer();
    }

    /// <summary>
    /// Must be run as a coroutine by its caller. It shows 2 then 1, one real second each, before
    /// reviving.
    /// </summary>
    public IEnumerator CompleteReward()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        int timeShow = 2;
        DialogCountDown.SetActive(true);
        for (int i = 0; i < timeShow; i++)
        {
            txtCountDown.text = "" + (timeShow - i);

            yield return new WaitForSecondsRealtime(1);
        }

        ReturnWithOneHealth();
    }

    public IEnumerator DismissReward()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        ReturnDiedPlayer();
    }
    /// <summary>
    /// Restores the warning object hidden in AskContinueGame, adds health, and only then resumes
    /// normal time.
    /// </summary>
    public void ReturnWithOneHealth()
    {

        if (DialogCountDown.activeInHierarchy == true)
        {
            DialogCountDown.SetActive(false);
        }
        if (DialogNetwork.activeInHierarchy == true)
        {
            DialogNetwork.SetActive(false);
        }
        if (UIGameContinue.activeInHierarchy == true)
        {
            UIGameContinue.SetActive(false);
        }
        boatPlayerScript.SetActiveWarningObj(true);
        boatPlayerScript.IncreaseHealthAfterPressContinue();
        Time.timeScale = 1;
    }
}
