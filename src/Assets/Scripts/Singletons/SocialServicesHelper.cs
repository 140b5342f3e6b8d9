using GooglePlayGames;
using UnityEngine;

public class SocialServicesHelper : Singleton<SocialServicesHelper>
{
    protected SocialServicesHelper()
    {
    }

    public void SignIn(bool silent)
    {
        // signing in is the player's choice to be signed in automatically
        SetAutoSignin(true);
        // The auto-signin flag is already true here, so it stays set even when this sign-in fails.
        PlayGamesPlatform.Instance.Authenticate(success =>
        {
            Debug.Log("Google Play Games sign-in: " + success);
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__SOCIAL_SIGNIN_COMPLETE, success);
        }, silent);
    }

    public void SignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
        SetAutoSignin(false);
    }

    public bool IsAuthenticated()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    /// <summary>
    /// Progress is dropped, not queued, while the player is signed out.
    /// </summary>
    public void MarkAchievment(string achievementId, double percent)
    {
        if (IsAuthenticated())
        {
            PlayGamesPlatform.Instance.ReportProgress(achievementId, percent, success =>
            {
                Debug.Log("Achievement " + achievementId + " reported: " + success);
            });
        }
    }

    public void ShowAchievements()
    {
        if (IsAuthenticated())
        {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
        }
    }

    void SetAutoSignin(bool autoSignin)
    {
        // Saves only on a change, so repeated sign-ins don't rewrite player data.
        if (Singleton<GameManager>.Instance.playerData.general.autoSigninGoogle != autoSignin)
        {
            Singleton<GameManager>.Instance.playerData.general.autoSigninGoogle = autoSignin;
            Singleton<GameManager>.Instance.SaveData();
        }
    }
}
