/*
 * Connects the game to Play Games services and to rewarded video ads. Achievement calls pass
 * straight through. submitRating turns the stage's damage counters into a percent, submits it to
 * the single leaderboard and reads back the rank. Each ad method runs AdService.ShowVideo as a
 * coroutine on the scene's GameUI and grants its reward only inside the callback, saving the
 * record right after.
 */
using UnityEngine;
using Prime31;
using Ads;

public partial class GameUI
{
    public const string S_LEADERBOARD_ID = "LEADERBOARD_ID_1";

    public static void unlockAchievement(string id)
    {
        PlayGameServices.unlockAchievement(id);
    }

    public static void incrementAchievement(string id, int steps)
    {
        PlayGameServices.incrementAchievement(id, steps);
    }

    // The rating is the share of the stage's damage done up to the last checkpoint, in percent.
    public void submitRating()
    {
        myRating = 0;
        if (accuDamageTotal > 0)
        {
            // The float division comes first and the cast then truncates, so 45 of 60 gives 75.
            // The guard above keeps a zero total from being a divisor.
            myRating = (int)(accuDamage * 100 / accuDamageTotal);
        }
        PlayGameServices.submitScore(S_LEADERBOARD_ID, myRating);
        myRank = PlayGameServices.getPlayerRank(S_LEADERBOARD_ID);
        CustomLog("submitRating " + myRating + " rank " + myRank);
    }

    public static void showContinueAd()
    {
        GetInstance().StartCoroutine(AdService.ShowVideo(delegate
        {
            myContinue++;
            saveRecord();
            // The continue popup goes on as if btnContinue were pressed.
            objUI.GetComponent<UICanvases>().btnContinue();
        }));
    }

    public static void showRewardAd()
    {
        GetInstance().StartCoroutine(AdService.ShowVideo(delegate
        {
            myCoin += 100;
            saveRecord();
        }));
    }

    public static void showEarnContinueAd()
    {
        GetInstance().StartCoroutine(AdService.ShowVideo(delegate
        {
            myContinue++;
            saveRecord();
        }));
    }
}
