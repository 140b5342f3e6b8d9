/*
 * Wraps the Supersonic rewarded-video agent as a singleton. Initialize registers with the app key
 * and the device's unique identifier. ShowVideo checks IsVideoReady, then shows a video and passes
 * OnRewardedVideoCompleted as the reward callback. That callback raises the player's watch
 * counter, sends an FBUtils milestone event on the 3rd, 6th, 10th and 15th watch, saves game data
 * and triggers the reward-finished event.
 */
using Supersonic;
using UnityEngine;

public class SupersonicUtils : Singleton<SupersonicUtils>
{
    const string APP_KEY = "YOUR_SUPERSONIC_APP_KEY";
    const string PLACEMENT_DEFAULT = "DefaultRewardedVideo";
    const string PLACEMENT_AFTER_DLC = "AfterDLCRewardedVideo";

    protected SupersonicUtils()
    {
    }

    public void Initialize()
    {
        Agent.initRewardedVideo(APP_KEY, SystemInfo.deviceUniqueIdentifier);
    }

    public bool IsVideoReady()
    {
        return Agent.isRewardedVideoAvailable();
    }

    public void ShowVideo(bool isCurrentScreenAfterDLC)
    {
        // When no video is ready, only a log line is written and the completion callback is never
        // passed to the agent.
        if (!IsVideoReady())
        {
            Debug.Log("Rewarded video not ready");
            return;
        }
        // The flag picks the placement: true gives the after-DLC placement, false the default one.
        Agent.showRewardedVideo(isCurrentScreenAfterDLC ? PLACEMENT_AFTER_DLC : PLACEMENT_DEFAULT, OnRewardedVideoCompleted);
    }

    void OnRewardedVideoCompleted()
    {
        PlayerDataVO.General general = Singleton<GameManager>.Instance.playerData.general;
        general.numOfRewardedVideoWatched++;
        Debug.Log("Rewarded video completed, watched: " + general.numOfRewardedVideoWatched);

        // Only exact counts send an event; the watch that brings the count to 7 sends nothing.
        switch (general.numOfRewardedVideoWatched)
        {
            case 3: Singleton<FBUtils>.Instance.SendUserWatch3AdsEvent(); break;
            case 6: Singleton<FBUtils>.Instance.SendUserWatch6AdsEvent(); break;
            case 10: Singleton<FBUtils>.Instance.SendUserWatch10AdsEvent(); break;
            case 15: Singleton<FBUtils>.Instance.SendUserWatch15AdsEvent(); break;
        }

        Singleton<GameManager>.Instance.SaveData();
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__REWARD_VIDEO_FINISHED, null);
    }
}
