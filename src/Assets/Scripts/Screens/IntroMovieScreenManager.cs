/*
 * Plays a five-part intro on a screen and then reports the screen as finished. Start finds the
 * part objects and skip canvas among the direct children by name. OnStartScreen localizes the
 * texts, records the start time and shows part 1. The Animator moves from part 1 to part 2 through
 * OnAnimation1Finished. OnAnimation2Finished starts a chain of coroutines that shows parts 3 to 5
 * on fixed timers and ends with timing analytics and SendScreenFinishedEvent. OnSkipMovie ends the
 * screen early with the same timing report and an extra skip flow event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IntroMovieScreenManager : ScreenBaseScript 
{
	private GameObject mFirstPart;
	private GameObject mSecondPart;
    private GameObject mThirdPart;
    private GameObject mForthPart;
    private GameObject mFifthPart;
    private GameObject mSkipCanvas;
    private Animator animator;

	void Start()
	{
		mScreenIndex = 1;
        DoNotShowHints = true;
        // Only direct children with exactly these names are matched, "ForthPart" included. A part
        // that is not found stays null, and OnStartScreen would throw when it calls SetActive on
        // it.
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            if (gameObject.transform.GetChild(i).name == "FirstPart")
            {
                mFirstPart = gameObject.transform.GetChild(i).gameObject;
            }
            else if (gameObject.transform.GetChild(i).name == "SecondPart")
            {
                mSecondPart = gameObject.transform.GetChild(i).gameObject;
            }
            else if (gameObject.transform.GetChild(i).name == "ThirdPart")
            {
                mThirdPart = gameObject.transform.GetChild(i).gameObject;
            }
            else if (gameObject.transform.GetChild(i).name == "ForthPart")
            {
                mForthPart = gameObject.transform.GetChild(i).gameObject;
            }
            else if (gameObject.transform.GetChild(i).name == "FifthPart")
            {
                mFifthPart = gameObject.transform.GetChild(i).gameObject;
            }
            else if (gameObject.transform.GetChild(i).name == "Canvas")
            {
                mSkipCanvas = gameObject.transform.GetChild(i).gameObject;
                // The skip canvas stays hidden until OnStartScreen turns it on.
                mSkipCanvas.SetActive(false);
            }
        }
        animator = GetComponent<Animator>();
		StartCommon();
	}

    public override void OnStartScreen()
    {
        mSkipCanvas.SetActive(true);
        //Text for buttons:
        GeneralUtilsScript.ReplaceLocalizedText("SkipButtonText", LangScript.getString("INTRO_MOVIE__SKIP"));

        //Localized text
        GeneralUtilsScript.ReplaceLocalizedText("IMText1", LangScript.getString("INTRO_MOVIE__TEXT1"));
        GeneralUtilsScript.ReplaceLocalizedText("IMText2", LangScript.getString("INTRO_MOVIE__TEXT2"));
        GeneralUtilsScript.ReplaceLocalizedText("IMText3", LangScript.getString("INTRO_MOVIE__TEXT3"));
        GeneralUtilsScript.ReplaceLocalizedText("IMText4", LangScript.getString("INTRO_MOVIE__TEXT4"));
        GeneralUtilsScript.ReplaceLocalizedText("IMText5", LangScript.getString("INTRO_MOVIE__TEXT5"));

        Singleton<AnalyticsUtils>.Instance.SendScreenEvent(this.gameObject.name);
        // The start time is kept on GameManager. OnSkipMovie and MoviePart5 both subtract it to
        // get the time spent on the screen.
        Singleton<GameManager>.Instance.screenTimeCounter = Time.time;

        mFirstPart.SetActive(true);
        mSecondPart.SetActive(false);
        mThirdPart.SetActive(false);
        mForthPart.SetActive(false);
        mFifthPart.SetActive(false);
        Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(-1, 1f, true);
    }

	public void OnAnimation1Finished()
	{
        Debug.Log("Starting intro movie part 2");
		mFirstPart.SetActive(false);
		mSecondPart.SetActive(true);
		// Parts 1 and 2 are timed by Animator clips. Parts 3 to 5 use the coroutine waits below.
		animator.Play("IntroMovieAnimation2");
	}

	public void OnAnimation2Finished()
	{
        Debug.Log("Starting intro movie part 3");
		mSecondPart.SetActive (false);
		mThirdPart.SetActive (true);
		StartCoroutine(MoviePart3());
	}

    public void OnSkipMovie()
    {
        mSkipCanvas.SetActive(false);
        // The elapsed time is truncated to whole seconds for both the timing report and the skip
        // flow event.
        float screenTimePlayed = Time.time - Singleton<GameManager>.Instance.screenTimeCounter;
        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(this.gameObject.name, (long)screenTimePlayed);

        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__INTRO_MOVIE__SKIP, (long)screenTimePlayed);
        SendScreenFinishedEvent(false);
    }

    /// <summary>
    /// Each coroutine waits, swaps the visible part and starts the next one. Parts 3 and 4 last 3
    /// seconds each and part 5 lasts 4, so the screen finishes about 10 seconds after
    /// OnAnimation2Finished.
    /// </summary>
    IEnumerator MoviePart3()
	{
		yield return new WaitForSeconds(3);
        Debug.Log("Starting intro movie part 4");
        mThirdPart.SetActive(false);
		mForthPart.SetActive(true);
		StartCoroutine(MoviePart4());
	}
	
	IEnumerator MoviePart4()
	{
		yield return new WaitForSeconds(3);
        Debug.Log("Starting intro movie part 5");
        mForthPart.SetActive(false);
		mFifthPart.SetActive(true);
		StartCoroutine(MoviePart5());
	}

    IEnumerator MoviePart5()
    {
        yield return new WaitForSeconds(4);
        // The reported time covers the whole intro, from OnStartScreen through all five parts.
        float screenTime = Time.time - Singleton<GameManager>.Instance.screenTimeCounter;
        Singleton<AnalyticsUtils>.Instance.SendScreenTiming(this.gameObject.name, (long)screenTime);

        SendScreenFinishedEvent(false);
    }
}
