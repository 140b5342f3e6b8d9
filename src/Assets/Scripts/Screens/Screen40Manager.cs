/*
 * Runs a five-level timed bird mini-game screen, with each level's own behaviour delegated to a
 * BirdGameLevelBase child picked by the shared GameManager screen40State.currentLevel. The bird
 * movie clip drives the flow: its win, electricity and spike sequences stop the countdown, and
 * when they finish LevelFinished records the result. LevelFinished then either moves to the next
 * level or retries the same one through the shared opening movie's "close" and "open" sequences.
 * Between them, OnOpeningMovieStop prepares the level while the screen is covered and starts play
 * afterwards. OnStartScreen subscribes that handler, and each exit path unsubscribes it.
 */
using UnityEngine;
using UnityEngine.UI;

using GAF.Core;

using System;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using GAFInternal.Core;


public class Screen40Manager : ScreenBaseScript
{
    /// <summary>
    /// Sizes every per-level array, and currentLevel reaching this value means all levels have been
    /// won.
    /// </summary>
    private const int NUM_OF_LEVELS = 5;
    /// <summary>
    /// Remaining second at which the countdown overlay and the looping warning sound start; each
    /// later second also pulses the overlay.
    /// </summary>
    private const int TIMER_ALARM_TIME = 7;
    public static Sprite mElectricityBaseOffSprite;
    public static Sprite mElectricityBaseOnSprite;

    /// <summary>
    /// Seconds allowed per level, indexed by currentLevel; for example level 0 gets 61 seconds,
    /// shown as "1:01".
    /// </summary>
    int[] mLevelTime = new int[NUM_OF_LEVELS] { 61, 62, 63, 64, 65 };
    Text mTimerText;
    Text mTimeAlmostFinishedText;
    /// <summary>
    /// Set by PrepareLevel, decremented by GameTimerCounter, and read by LevelFinished to compute
    /// the time spent.
    /// </summary>
    int mGameTimerSec;
    Coroutine mGameTimerCoroutine;

    SpriteRenderer[] mLevelButtonsSpriteRenderers;

    BirdGameLevelBase[] mBirdGameLevels;
    GameObject[] mLevelsGO;
    /// <summary>
    /// Level whose object is hidden when the "close" transition ends; it must differ from
    /// currentLevel after a win.
    /// </summary>
    int mPreviousLevel;

    public GAFBakedMovieClip mBirdGAFMovieClip;

	void Start ()
    {
        mScreenIndex = 41;

        InitBaseScript();

        mTimerText = GameObject.Find("GameTime").GetComponent<Text>();
        mTimeAlmostFinishedText = GameObject.Find("TimeAlmostOverText").GetComponent<Text>();
        mTimeAlmostFinishedText.enabled = false;

        mBirdGAFMovieClip = GameObject.Find("BirdGame_birda_baked").GetComponent<GAFBakedMovieClip>();
        // Ending sequences stop the countdown and the looping warning sound as soon as they begin,
        // so time cannot run out while the bird's win or death animation plays.
        mBirdGAFMovieClip.on_sequence_change += (IGAFMovieClip movieClip) => 
        {
            string sequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            if (sequence == "win" || sequence == "win_black" || sequence == "electricity" || sequence == "spike_hit")
            {
                StopCoroutine(mGameTimerCoroutine);
                Singleton<AudioManager>.Instance.StopSound3();
            }
        };

        // Fires when a sequence finishes playing: death and win sequences end the level, and push
        // animations hand back to the matching looping idle.
        mBirdGAFMovieClip.on_stop_play += (IGAFMovieClip movieClip) =>
        {
            string sequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequence == "electricity")
			{
                LevelFinished(false);
			}
            else if (sequence == "spike_hit")
            {
                LevelFinished(false);
            }
            else if (sequence == "win" || sequence == "win_black")
			{
                LevelFinished(true);
			}
            else if (sequence == "push") // Push button animation finished
            {
                // Wrap mode is switched to Loop before setting idle so the idle animation repeats
                // instead of stopping after one pass.
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("idle", true);
            }
            else if (sequence == "push_black")
            {
                mBirdGAFMovieClip.settings.wrapMode = GAFWrapMode.Loop;
                mBirdGAFMovieClip.setSequence("idle_black", true);
            }
        };

        mElectricityBaseOffSprite = Resources.Load<Sprite>("BirdGameElectricityBaseOff");
        mElectricityBaseOnSprite = Resources.Load<Sprite>("BirdGameElectricityBaseOn");


        mLevelButtonsSpriteRenderers = new SpriteRenderer[NUM_OF_LEVELS];
        var sprites = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name.Contains("light"))
            {
                // The level digit is taken from the sixth character of the name, so "light3" gives
                // '3' - '0' = 3; lights for levels not yet completed stay hidden.
                int level = sprites[i].name[5] - '0'; // -'0' to convert from ASCII numerals to int

                mLevelButtonsSpriteRenderers[level] = sprites[i];

                if (level >= Singleton<GameManager>.Instance.screen40State.currentLevel)
                {
                    mLevelButtonsSpriteRenderers[level].gameObject.SetActive(false);
                } 
            }
        }

        // Levels are stored by their own levelId rather than child order, and all start hidden
        // until PrepareLevel shows the current one.
        mBirdGameLevels = new BirdGameLevelBase[NUM_OF_LEVELS];
        var levels = GetComponentsInChildren<BirdGameLevelBase>();
        for (int i = 0; i < levels.Length; i++)
        {
            int level = levels[i].levelId;
            mBirdGameLevels[level] = levels[i];

            if (mBirdGameLevels[level] != null)
            {
                mBirdGameLevels[level].gameObject.SetActive(false);
            }
        }

        // Starts equal to currentLevel so that the first "close" transition hides the level that
        // is on screen.
        mPreviousLevel = Singleton<GameManager>.Instance.screen40State.currentLevel;

        StartCommon();
	}

    /// <summary>
    /// The transition order is close, hide old level, PrepareLevel, open, StartGame, so the level
    /// switch happens while the opening movie covers the screen.
    /// </summary>
    void OnOpeningMovieStop(IGAFMovieClip movieClip)
    {
        string sequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
        if (sequence == "close")
        {
            mBirdGAFMovieClip.transform.localPosition = new Vector2(-20, -20); // Send it out of the screen so we won't see it moving
            mBirdGameLevels[mPreviousLevel].gameObject.SetActive(false);

            PrepareLevel();
            Singleton<ScreensManager>.Instance.mOpeningMovie.setSequence("open", true);
        }
        else if (sequence == "open")
        {
            StartGame();
        }
    }

    /// <summary>
    /// Clears the overlay left from the previous attempt, starts the level, then counts down from
    /// the mGameTimerSec value that PrepareLevel set.
    /// </summary>
    void StartGame()
    {
        mTimeAlmostFinishedText.transform.localScale = Vector2.one;
        mTimeAlmostFinishedText.enabled = false;

        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].StartLevel();

        // Start the timer
        mTimerText.transform.localScale = Vector2.one;
        mGameTimerCoroutine = StartCoroutine(GameTimerCounter());
    }

    /// <summary>
    /// Shows the time as m:ss (65 gives "1:05"), then waits one second per loop and decrements. At
    /// TIMER_ALARM_TIME the overlay appears with a scale-in and a fade pulse and the warning sound
    /// loops. Below that each second only updates and pulses the number, and at 0 the localized
    /// time-over text and a buzz appear. The loop ends only at 0.
    /// </summary>
    IEnumerator GameTimerCounter()
    {
        int mimutes = mGameTimerSec / 60;
        int seconds = mGameTimerSec % 60;
        mTimerText.text = mimutes.ToString() + ":" + seconds.ToString("D2");

        while (mGameTimerSec > 0)
        {
            yield return new WaitForSeconds(1);
            mGameTimerSec--;
            mimutes = mGameTimerSec / 60;
            seconds = mGameTimerSec % 60;
            mTimerText.text = mimutes.ToString() + ":" + seconds.ToString("D2");

            // Almost finished effect
            if (mGameTimerSec == TIMER_ALARM_TIME)
            {
                mTimeAlmostFinishedText.enabled = true;
                mTimeAlmostFinishedText.text = mGameTimerSec.ToString();
                mTimeAlmostFinishedText.transform.localScale = new Vector2(0.3f, 0.3f);
                mTimeAlmostFinishedText.transform.DOScale(1, 1);
                mTimeAlmostFinishedText.color = new Color(mTimeAlmostFinishedText.color.r, mTimeAlmostFinishedText.color.g, mTimeAlmostFinishedText.color.b, 0.3f);
                // Pulse: fade the overlay in, then fade it back to partial alpha after a delay.
                Sequence mySequence = DOTween.Sequence();
                mySequence.Append(mTimeAlmostFinishedText.DOFade(1.0f, 0.3f));
                mySequence.Append(mTimeAlmostFinishedText.DOFade(0.3f, 0.3f).SetDelay(0.6f));

                Singleton<AudioManager>.Instance.PlaySound3(AudioManager.Sound_birdgame_time_warning, true);
            }
            // Time over
            else if (mGameTimerSec == 0)
            {
                mTimeAlmostFinishedText.enabled = true;
                mTimeAlmostFinishedText.text = LangScript.getString("SCREEN40_TIME_OVER");
                mTimeAlmostFinishedText.transform.localScale = new Vector2(0.3f, 0.3f);
                mTimeAlmostFinishedText.transform.DOScale(1, 1);
                mTimeAlmostFinishedText.color = new Color(mTimeAlmostFinishedText.color.r, mTimeAlmostFinishedText.color.g, mTimeAlmostFinishedText.color.b, 0.3f);
                mTimeAlmostFinishedText.DOFade(1.0f, 1.0f);

                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_birdgame_wrong_buzz);
            }
            // Every other second, only change the text
            else if (mGameTimerSec < TIMER_ALARM_TIME)
            {
                mTimeAlmostFinishedText.text = mGameTimerSec.ToString();
                mTimeAlmostFinishedText.transform.localScale = new Vector2(0.3f, 0.3f);
                mTimeAlmostFinishedText.transform.DOScale(1, 1);
                Sequence mySequence = DOTween.Sequence();
                mySequence.Append(mTimeAlmostFinishedText.DOFade(1.0f, 0.3f));
                mySequence.Append(mTimeAlmostFinishedText.DOFade(0.3f, 0.3f).SetDelay(0.6f));
            }
        }
        // Reached only when the clock runs out; the level object decides what happens next through
        // GameTimeFinished.
        Debug.Log("Game time over");
        Singleton<AudioManager>.Instance.StopSound3();
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_birdgame_die_spike);
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].GameTimeFinished();
    }

    /// <summary>
    /// Activates and prepares the current level and resets the clock display before the countdown
    /// starts; it is called both on screen start and inside the "close" transition.
    /// </summary>
    void PrepareLevel()
    {
        mTimeAlmostFinishedText.enabled = false;

        Singleton<AudioManager>.Instance.StopSound3();

        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].gameObject.SetActive(true);
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].PrepareLevel();

        // For example, currentLevel 2 gives 63 seconds, displayed as "1:03".
        mGameTimerSec = mLevelTime[Singleton<GameManager>.Instance.screen40State.currentLevel];
        int mimutes = mGameTimerSec / 60;
        int seconds = mGameTimerSec % 60;
        mTimerText.text = mimutes.ToString() + ":" + seconds.ToString("D2");
    }

    public override void OnStartScreen()
    {
        Singleton<ItemsManager>.Instance.HideBar();
        // This subscription is removed in OnPrepareToCloseScreen, ShowWinEffect and
        // OnUICloseButtonPressed.
        Singleton<ScreensManager>.Instance.mOpeningMovie.on_stop_play += OnOpeningMovieStop;

        Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
        
        // The first level is prepared here, but play starts only when the opening movie next
        // finishes its "open" sequence.
        PrepareLevel();

        Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(-1, 1.0f, true);
    }

    public override void OnPrepareToCloseScreen()
    {
        Singleton<ScreensManager>.Instance.mOpeningMovie.on_stop_play -= OnOpeningMovieStop;

        base.OnPrepareToCloseScreen();
    }

    /// <summary>
    /// Called from the bird's stop-play handler for each win or death sequence.
    /// </summary>
    void LevelFinished(bool didWin)
    {
        Debug.Log("Level finished: " + Singleton<GameManager>.Instance.screen40State.currentLevel);

        StopCoroutine(mGameTimerCoroutine);

        // Time spent is the level's allowance minus what remains, so 61 - 40 = 21 seconds;
        // analytics receives a 1-based level number.
        int totalTimeSpent = mLevelTime[Singleton<GameManager>.Instance.screen40State.currentLevel] - mGameTimerSec;
        Singleton<AnalyticsUtils>.Instance.SendBirdGameLevelResult(Singleton<GameManager>.Instance.screen40State.currentLevel + 1, didWin, totalTimeSpent);

        if (didWin)
        {
            // mPreviousLevel is recorded before the increment so the "close" handler hides the
            // finished level, not the new one.
            mPreviousLevel = Singleton<GameManager>.Instance.screen40State.currentLevel;
            Singleton<GameManager>.Instance.screen40State.currentLevel++;
            UpdateLevelCompletedImages();
            // After the fifth win currentLevel equals NUM_OF_LEVELS, so no further level is
            // prepared and the screen ends with the win effect.
            if (Singleton<GameManager>.Instance.screen40State.currentLevel == NUM_OF_LEVELS)
            {
                StartCoroutine(ShowWinEffect());
            }
            else
            {
                RestartLevel();
            }
        }
        else
        {
            RestartLevel();
        }
    }

    /// <summary>
    /// The lights flicker for four seconds before the screen marks the game as won, records the
    /// entry source for the next screen, and leaves to screen 45.
    /// </summary>
    IEnumerator ShowWinEffect()
    {
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_birdgame_win_music);
        for (int i = 0; i < mLevelButtonsSpriteRenderers.Length; i++)
        {
            WinEffectHelper(mLevelButtonsSpriteRenderers[i]);
        }

        yield return new WaitForSeconds(4.0f);

        Singleton<GameManager>.Instance.screen40State.birdGameWon = true;
        Singleton<GameManager>.Instance.screen44State.enterFrom = GameManager.Screen44State.EnterFromEnum.BirdGame;
        Singleton<ScreensManager>.Instance.mOpeningMovie.on_stop_play -= OnOpeningMovieStop;
        SendScreenFinishedEvent(false, 45, false);
    }

    /// <summary>
    /// Each cycle fades the light to a random low alpha in the range 0 to 0.3, then back to full,
    /// with random timings. OnComplete calls this method again, so the flicker repeats for as long
    /// as the object lives.
    /// </summary>
    void WinEffectHelper(SpriteRenderer lightImage)
    {
        float startWaitTime = UnityEngine.Random.Range(0.0f, 0.3f);
        float fadeTime = UnityEngine.Random.Range(0.3f, 0.6f);
        float waitTime = UnityEngine.Random.Range(0.2f, 0.4f);

        Sequence mySequence = DOTween.Sequence();
		mySequence.Append(lightImage.DOFade(startWaitTime, fadeTime)).SetDelay(waitTime);
        mySequence.Append(lightImage.DOFade(1f, fadeTime)).OnComplete(() => WinEffectHelper(lightImage));
    }

    /// <summary>
    /// Used for both retrying and advancing: the "close" sequence's end runs PrepareLevel for
    /// whatever currentLevel is at that moment.
    /// </summary>
    void RestartLevel()
    {
        StopCoroutine(mGameTimerCoroutine);
        Singleton<ScreensManager>.Instance.mOpeningMovie.setSequence("close", true);
    }

    /// <summary>
    /// Only turns lights on for levels below currentLevel and never hides any.
    /// </summary>
    void UpdateLevelCompletedImages()
    {
        for (int i = 0; i < NUM_OF_LEVELS; i++)
        {
            if (i < Singleton<GameManager>.Instance.screen40State.currentLevel)
            {
                mLevelButtonsSpriteRenderers[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Leaves without setting birdGameWon, unlike ShowWinEffect.
    /// </summary>
    public void OnUICloseButtonPressed()
    {
        // We won't save any progress because of users's feedback
        Singleton<GameManager>.Instance.screen44State.enterFrom = GameManager.Screen44State.EnterFromEnum.BirdGame;
        Singleton<ScreensManager>.Instance.mOpeningMovie.on_stop_play -= OnOpeningMovieStop;
        SendScreenFinishedEvent(false, 45);
    }

    public void OnUIRestartButtonPressed()
    {
        RestartLevel();
    }

    /// <summary>
    /// Each input handler forwards to the level object at currentLevel, so it relies on that index
    /// pointing at a stored level.
    /// </summary>
    public void OnUILeftButtonDown()
    {
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].OnUILeftButtonDown();
    }
    public void OnUILeftButtonUp()
    {
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].OnUILeftButtonUp();
    }
    public void OnUILeftButtonEnter()
    {
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].OnUILeftButtonEnter();
    }
    public void OnUILeftButtonExit()
    {
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].OnUILeftButtonExit();
    }

    public void OnUIRightButtonDown()
    {
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].OnUIRightButtonDown();
    }
    public void OnUIRightButtonUp()
    {
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].OnUIRightButtonUp();
    }
    public void OnUIRightButtonEnter()
    {
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].OnUIRightButtonEnter();
    }
    public void OnUIRightButtonExit()
    {
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].OnUIRightButtonExit();
    }

    public void OnUIUpButtonDown()
    {
        mBirdGameLevels[Singleton<GameManager>.Instance.screen40State.currentLevel].OnUIUpButtonDown();
    }

    public void OnPCInstructionsClick()
    {

    }
}
