/*
 * Signs the player in to Google Play Games through Unity's Social API, reports scores and shows
 * the leaderboard. Score reports are skipped while nobody is signed in. If the player is signed
 * out, ShowLeaderBoard only starts sign-in and does not show the UI, so a second call is needed.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class LeaderBoard : MonoBehaviour
{

    public static string leaderBoardIdIos = "best_score_runaway";
    static System.Action<bool> vu;
    void Start()
    {
        PlayGamesPlatform.DebugLogEnabled = true;
    }

    public void AuthenticateUser()
    {
        // Configures and activates Play Games as Social.Active, so the sign-in below and later
        // calls go through it.
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();

        // Authentication is asynchronous; the result only reaches this callback, which logs it.
        Social.localUser.Authenticate((bool success) => {
            //includes callback from PlayGamesPlatform Activate method
            if (success)
            {
                Debug.Log("Log in success ");
            }
            else
            {
                Debug.Log("Log in unsuccessful");
                return;
            }
        });
    }

    public static bool isAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    public static void AddScoreToLearderBoard(long score)
    {
        string leaderBoardId ="YOUR_LEADERBOARD_ID";
        // When not signed in, the score is dropped without a report.
        if (isAuthenticated())
        {
            Debug.Log("Reporting score " + score + " on leaderboard " + leaderBoardId);
            Social.ReportScore(score, leaderBoardId, (bool success) =>
            {
                if (success) { Debug.Log("Reported score successfully"); }
                else
                {
                    Debug.Log("Failed to report score");
                }

                // Logs the outcome a second time after the branch above.
                Debug.Log(success ? "Reported score successfully" : "Failed to report score");
                Debug.Log("New Score:" + score);
            });
        }
    }

    public void ShowLeaderBoard()
    {
        if (!Social.localUser.authenticated)
        {
            print("login false");
            // Starts sign-in instead of showing the UI.
            AuthenticateUser();
        }
        else
        {

            print("Logged in");
            Social.ShowLeaderboardUI();
         
        }
    }
}
