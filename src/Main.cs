/*
 * Runs one round of the game: it starts play, counts score and kills, schedules bigger rockets
 * from the kill count, and on death saves the best score, shows the game-over screen and slows
 * time. All display goes through MainUI on the same object, and its continue flag decides how a
 * retry reloads. Every spawner coroutine runs on GameManager, and the ads object is found by name
 * in Start. The static flags keep their values across scene reloads, so a reload with isPlay
 * already true skips the menu and starts play at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using GoogleMobileAds.Api;
public class Main : MonoBehaviour
{
    /// <summary>
    /// Static, so these survive reloading the gameplay scene while instance fields start fresh.
    /// </summary>
    public static bool isAlive = false;
    public static bool isPlay = false;
    public static bool isFirstTimePlay = true;
    [HideInInspector]
    public int score = 0;
    /// <summary>
    /// Counts each scored kill this round; AddScore picks its milestones from it.
    /// </summary>
    private int amountKillEnemy = 0;
    public GameObject player;

    private MainUI mainUIScript;
    public GameManager gameManager;
    private BoatPlayer playerScript;

    [Header("Backgrounds")]
    [SerializeField] Camera cameraBg;
    /// <summary>
    /// Needs at least four entries, since the first round always uses index 3.
    /// </summary>
    [SerializeField] Color[] BackgroundsColors;
    private AdsManager adsManager;
    void Awake()
    {
        mainUIScript = GetComponent<MainUI>();
        Time.timeScale = 1f;
        Resources.UnloadUnusedAssets();
        mainUIScript.DisplayBestScoreDown();
    }
    bool pressed = false;

    /// <summary>
    /// Toggles between frozen and normal time; pressed records which state the next press undoes.
    /// </summary>
    public void PressPause()
    {
        if (pressed == true)
        {
            Time.timeScale = 1;
        }
        else
        {
            Time.timeScale = 0;
        }
        pressed = !pressed;
    }
    void Start()
    {
        playerScript = player.GetComponent<BoatPlayer>();
        ChangeBackground();
        if (isPlay == true)
        {
            mainUIScript.PressButtonPlay();
        }
        adsManager = GameObject.Find("AdsManager").GetComponent<AdsManager>();
        DetectErrorScene();
    }

    /// <summary>
    /// Ignored once the player is dead. Each call counts one kill, so milestones fire on exact
    /// counts: medium rockets at 30 and 50, big rockets at 100 and 150, then a difficulty step at
    /// 120, 140, 160 and every further multiple of 20.
    /// </summary>
    public void AddScore(int point)
    {
        if (isAlive == true)
        {
            score += point;
            amountKillEnemy++;
            mainUIScript.DisplayScore(score);
            if (amountKillEnemy == 30)
            {
                gameManager.StartCoroutine(gameManager.RandomMediumRocket(1f));
            }
            else if (amountKillEnemy == 50)
            {
                gameManager.StartCoroutine(gameManager.RandomMediumRocket(1f));
            }
            else if (amountKillEnemy == 100)
            {
                gameManager.StartCoroutine(gameManager.RandomBigRocket(1f));
            }
            else if (amountKillEnemy == 150)
            {
                gameManager.StartCoroutine(gameManager.RandomBigRocket(1f));

            }
            else if (amountKillEnemy > 110 && amountKillEnemy % 20 == 0)
            {
                playerScript.IncreaseDifficult();
            }
        }
    }

    /// <summary>
    /// Both flags are set before the spawners start so the first kill already scores. Meteor and
    /// item spawners get their base times scaled by 1 to 1.7 and 1.2 to 1.5.
    /// </summary>
    public void EnableGamePlay()
    {
        isPlay = true;
        isAlive = true;
        EnablePlayer();
        gameManager.StartCoroutine(gameManager.FirstTimeRandomEnemy());
        gameManager.StartCoroutine(gameManager.SpawnMeteor(gameManager.timeSpawnMeteor * UnityEngine.Random.Range(1f, 1.7f)));
        gameManager.StartCoroutine(gameManager.SpawnItem(gameManager.timeSpawnItem * UnityEngine.Random.Range(1.2f, 1.5f)));
    }

    private void ChangeBackground()
    {
        // Only the first round of the app session gets index 3; the integer Random.Range excludes
        // its upper bound, so any entry can follow.
        if (isFirstTimePlay == true)
        {
            cameraBg.backgroundColor = BackgroundsColors[3];
            isFirstTimePlay = false;
        }
        else
            cameraBg.backgroundColor = BackgroundsColors[UnityEngine.Random.Range(0, BackgroundsColors.Length)];
    }


    private void EnablePlayer()
    {
        player.SetActive(true);
        playerScript.enabled = true;
        playerScript.health = 1;
    }

    /// <summary>
    /// The best score must be saved before the two best-score labels read it back from PlayerPrefs.
    /// </summary>
    public void OnGameOver()
    {
        ActiveAds();
        SetBestScore();
        mainUIScript.OnGameOverUI();
        mainUIScript.DisplayBestScoreUp();
        mainUIScript.DisplayYourScore(score);
        LeaderBoard.AddScoreToLearderBoard(score);
        StartCoroutine(WaitForSlow());
    }
    /// <summary>
    /// WaitForSeconds counts scaled time, so half speed starts 0.1 s of game time after death.
    /// </summary>
    IEnumerator WaitForSlow()
    {
        yield return new WaitForSeconds(0.1f);
        Time.timeScale = 0.5f;
    }
    private void SetBestScore()
    {
        // GetInt gives 0 when no best exists, so any positive first score is stored.
        if (score > PlayerPrefs.GetInt("BestScore"))
        {
            PlayerPrefs.SetInt("BestScore", score);
            if (score > 100 && PlayerPrefs.GetInt("SecondOpen", 0) == 2)
            {
                GameObject.Find("RateMeNow").GetComponent<RateMeNow>().ActiveRate();
            }
        }
    }

    public void TryAgain()
    {
        ShowInter();

    }

    /// <summary>
    /// With more than two scenes loaded, scene 0 is loaded in single mode, which unloads all of
    /// them.
    /// </summary>
    private void DetectErrorScene()
    {
        if (SceneManager.sceneCount > 2)
        {
            SceneManager.LoadScene(0);
        }

    }
    #region Methods

    /// <summary>
    /// Offline, nothing happens; online, a disabled ads manager is only enabled, and a reward
    /// request goes out only when it is already active.
    /// </summary>
    private void ActiveAds()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (this.adsManager.isActiveAndEnabled == false)
            {
                this.adsManager.enabled = true;
            }
            else
            {
                this.adsManager.RewairdRequest();
            }
        }
    }

    /// <summary>
    /// A round where the continue button was pressed reloads directly; otherwise the ads manager
    /// shows an interstitial.
    /// </summary>
    private void ShowInter()
    {
        if (mainUIScript.pressedContinueButton == true)
        {
            LoadScene();
        }
        else
        {
            this.adsManager.ShowInter();
        }
    }
    /// <summary>
    /// Reloads build index 1 in place: the old copy unloads asynchronously while a new one is
    /// loaded additively.
    /// </summary>
    public void LoadScene()
    {
        SceneManager.UnloadSceneAsync(1);
        SceneManager.LoadScene(1, LoadSceneMode.Additive);
    }
    #endregion
}
