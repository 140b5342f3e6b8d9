/*
 * Runs the screen as a short chain of SCREEN_STATE steps: tap the flower, then the red ball, then
 * either the exit image or the woman. A tap moves to a new state, and SetState starts the man's
 * (and sometimes the woman's) GAF sequence for that state, shows the next tappable image and sends
 * a flow event. The on_stop_play handlers registered in Start move the state on again when a
 * one-shot sequence ends. Tapping the exit plays heroWork and then returns to RedLightIsGone.
 * Tapping the woman plays heroOut, and the end of heroOut reports the time spent and finishes the
 * screen.
 */
using UnityEngine;
using System.Collections;
using GAF;
using GAF.Core;

public class Screen1Manager : ScreenBaseScript
{
    /// <summary>
    /// Steps of the screen, in the order they are normally reached; each member's name, turned into
    /// a string, is what links it to hintsData entries and to HintManagerCheckState.
    /// </summary>
    private enum SCREEN_STATE
    {
        None = 0,	
        WaitingForPressOnFlower,
        RedLightApears,
        WaitingToPressOnRedLight,
        RedLightIsGoingOut,
        RedLightIsGone,
		TryingToEscape,
		SmilingAtWoman,
    }

    /// <summary>
    /// Starts at None (value 0), so the first SetState call from OnStartScreen passes the
    /// inequality check and takes effect.
    /// </summary>
    private SCREEN_STATE mState;

    private GAFBakedMovieClip mManGAFMovieClip;
	private GAFBakedMovieClip mWomanGAFMovieClip;
	private GAFBakedMovieClip mBananaGAFMovieClip;

    private GameObject mUIRedBallImage;
    private GameObject mUIFlowerImage;
    private GameObject mUIOutImage;
	private GameObject mUIWomanImage;

    private void Start()
    {
        mScreenIndex = 2;
		DoNotShowHints = true;
        InitBaseScript();

        // GameObject.Find returns null when no object has the given name; the GetComponent calls
        // below would then throw a NullReferenceException.
        mUIRedBallImage = GameObject.Find("UIRedBallImage");
        mUIFlowerImage = GameObject.Find("UIFlowerImage");
        mUIOutImage = GameObject.Find("UIOutImage");
		mUIWomanImage = GameObject.Find("UIWomanImage");

        mManGAFMovieClip = GameObject.Find("man_desk").GetComponent<GAFBakedMovieClip>();
		mWomanGAFMovieClip = GameObject.Find("woman_desk").GetComponent<GAFBakedMovieClip>();
		mBananaGAFMovieClip = GameObject.Find("banana_desk").GetComponent<GAFBakedMovieClip>();

		// Each entry's second argument is a state name as a string, the same form SetState later
		// passes to HintManagerCheckState, which is how an entry is tied to the current step.
		hintsData = new System.Collections.ArrayList ();
		hintsData.Add (new HintDataVO (mUIFlowerImage, SCREEN_STATE.WaitingForPressOnFlower.ToString (), 3, 20f, HintDataVO.TYPE.Rounded, 0, 0));
		hintsData.Add (new HintDataVO (mUIRedBallImage, SCREEN_STATE.WaitingToPressOnRedLight.ToString (), 3, 216f, HintDataVO.TYPE.Rounded, 0, 0));
		hintsData.Add (new HintDataVO (mUIOutImage, SCREEN_STATE.RedLightIsGone.ToString (), 3, 0f,  HintDataVO.TYPE.Regular, 0, -1));
		hintsData.Add (new HintDataVO (mUIWomanImage, SCREEN_STATE.RedLightIsGone.ToString (), 3, 0f,  HintDataVO.TYPE.Rounded, 0, 0.5f));
		hintsData.Add (new HintDataVO (mUIWomanImage, SCREEN_STATE.RedLightIsGone.ToString (), 3, 0f,  HintDataVO.TYPE.Rounded, 0, 0.5f));
		hintsData.Add (new HintDataVO (mUIWomanImage, SCREEN_STATE.RedLightIsGone.ToString (), 3, 0f,  HintDataVO.TYPE.Rounded, 0, 0.5f));
		hintsData.Add (new HintDataVO (mUIWomanImage, SCREEN_STATE.RedLightIsGone.ToString (), 3, 0f,  HintDataVO.TYPE.Rounded, 0, 0.5f));
		hintsData.Add (new HintDataVO (mUIWomanImage, SCREEN_STATE.RedLightIsGone.ToString (), 3, 0f,  HintDataVO.TYPE.Rounded, 0, 0.5f));
		hintsData.Add (new HintDataVO (mUIWomanImage, SCREEN_STATE.RedLightIsGone.ToString (), 3, 0f,  HintDataVO.TYPE.Rounded, 0, 0.5f));
		hintsData.Add (new HintDataVO (mUIWomanImage, SCREEN_STATE.RedLightIsGone.ToString (), 3, 0f,  HintDataVO.TYPE.Rounded, 0, 0.5f));

        // Drives the automatic transitions: when a one-shot sequence of the man stops, its name
        // picks the next state. heroWork ending goes back to RedLightIsGone, a real change because
        // mState is normally TryingToEscape by then, so the exit and woman images are set active
        // again.
        mManGAFMovieClip.on_stop_play += (movieClip) =>  {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (sequenceName == "heroRed")
            {
                this.SetState(SCREEN_STATE.WaitingToPressOnRedLight);
            }
            else if (sequenceName == "redOut")
            {
                this.SetState(SCREEN_STATE.RedLightIsGone);
            }
			else if (sequenceName == "heroWork")
			{
				this.SetState(SCREEN_STATE.RedLightIsGone);
			}
			else if (sequenceName == "heroOut")
			{
                // SEND ANALYTICS EVENT
                float spendSeconds = (Time.time - Singleton<GameManager>.Instance.screenTimeCounter);
                // Time.time minus the value saved in OnStartScreen gives the seconds spent on this
                // screen; the cast to long drops the fraction, so 47.8 s is sent as 47.
                Singleton<AnalyticsUtils>.Instance.SendScreenTiming(this.gameObject.name, (long)spendSeconds);
                    
				// Only the end of heroOut finishes the screen, and in this class only
				// SmilingAtWoman starts heroOut.
				this.SendScreenFinishedEvent(true);
				// GOTO NEXT SCREEN
			}
			else if (sequenceName == "heroIdle1")
			{
				// Plays the idle sound each time the heroIdle1 sequence reports a stop.
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s1_heroIdle1);
			}
        };
        	
		// Not part of the state machine: it only adds the banana sound when that clip stops.
		mBananaGAFMovieClip.on_stop_play += (movieClip) =>  {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "banana")
			{
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s1_banana);
			}
		};
		
		// When the one-shot womanWork started in TryingToEscape ends, the woman returns to her
		// looping idle on her own, with no state change.
		mWomanGAFMovieClip.on_stop_play += (movieClip) =>  {
			string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
			if (sequenceName == "womanWork")
			{
				mWomanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				mWomanGAFMovieClip.setSequence("womanIdle", true);
			}
		};
		
        this.StartCommon();
    }

    /// <summary>
    /// Saves the start time that the heroOut handler subtracts from, resets the marks, then enters
    /// the first step and starts the audio.
    /// </summary>
    public override void OnStartScreen()
    {
        // SEND ANALYTICS EVENT
		Singleton<AnalyticsUtils>.Instance.SendScreenEvent(this.gameObject.name);
		
		// SAVE SCREEN TIME
		Singleton<GameManager>.Instance.screenTimeCounter = Time.time;

		this.HandleMarksOnUI();
		this.TurnOffAllMarks();

        this.mBackgroundImage.SetActive(true);
        // WaitingForPressOnFlower starts both idle loops and shows the flower, the first image the
        // player can tap.
        this.SetState(SCREEN_STATE.WaitingForPressOnFlower);
		
		Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s1_banana);
		Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen();

    }

    /// <summary>
    /// Ignores a request for the state already held, so a repeated tap or handler call does not
    /// restart a sequence. The switch runs before mState is assigned, and the hint check runs after
    /// it, so the hints see the new state.
    /// </summary>
    private void SetState(SCREEN_STATE newState)
    {
        if (this.mState != newState)
        {
            Debug.Log("Screen state from: " + this.mState + " to: " + newState);

            switch (newState)
            {
			case SCREEN_STATE.WaitingForPressOnFlower:
                // Idles use Loop; the sequences whose end the handlers in Start wait for (heroRed,
                // redOut, heroWork, heroOut, womanWork) are set to Stop.
                this.mManGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                this.mManGAFMovieClip.setSequence("heroIdle1", true);
				
				this.mWomanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
				this.mWomanGAFMovieClip.setSequence("womanIdle", true);
				
				this.mUIFlowerImage.SetActive(true);
				break;
				
			// Flower tapped: heroRed plays once and its end moves to WaitingToPressOnRedLight.
			// Each one-shot sequence is bracketed by ShowONGoingAnimation here and
			// HideOnGoingAnimation in the state its end leads to.
			case SCREEN_STATE.RedLightApears:
                this.mManGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                this.mManGAFMovieClip.setSequence("heroRed", true);
                this.ShowONGoingAnimation();
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s1_heroRed);
				
				this.SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN1__CLICK_FLOWER);
				break;
				
			// In this class only the heroRed handler sets this state; it loops heroRedIdle and
			// shows the red ball until that is tapped.
			case SCREEN_STATE.WaitingToPressOnRedLight:
                this.mManGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                this.mManGAFMovieClip.setSequence("heroRedIdle", true);

                this.mUIRedBallImage.SetActive(true);
                this.HideOnGoingAnimation();
				break;
				
			// Red ball tapped: redOut plays once and its end leads to RedLightIsGone.
			case SCREEN_STATE.RedLightIsGoingOut:
                this.mManGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                this.mManGAFMovieClip.setSequence("redOut", true);
                this.ShowONGoingAnimation();
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s1_redOut);
				
				this.SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN1__CLICK_RED_LIGHT);
				break;
				
			// Entered from the end of redOut and again from the end of each heroWork, so the exit
			// and woman images are shown after every escape attempt.
			case SCREEN_STATE.RedLightIsGone:
                this.mManGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                this.mManGAFMovieClip.setSequence("heroIdle2", true);
                this.mUIOutImage.SetActive(true);
				this.mUIWomanImage.SetActive(true);
                this.HideOnGoingAnimation();
				break;
				
			// Both figures play one-shot sequences. The man's end returns the screen to
			// RedLightIsGone, and the woman's end returns her to womanIdle through her own
			// handler.
			case SCREEN_STATE.TryingToEscape:
				
                this.mManGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                this.mManGAFMovieClip.setSequence("heroWork", true);
				
				this.mWomanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
				this.mWomanGAFMovieClip.setSequence("womanWork", true);
				
                this.ShowONGoingAnimation();
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s1_heroWork);
				
				this.SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN1__TRY_TO_ESCAPE_RIGHT);
				break;
				
			// Final step: heroOut and WomanHeroOut play once and the Animation component on this
			// object plays its default clip; the end of heroOut finishes the screen.
			case SCREEN_STATE.SmilingAtWoman:
				this.mManGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
                this.mManGAFMovieClip.setSequence("heroOut", true);
				
				this.mWomanGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Stop;
				this.mWomanGAFMovieClip.setSequence("WomanHeroOut", true);
				                
                this.ShowONGoingAnimation();
				Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s1_heroOut);
				this.gameObject.GetComponent<Animation>().Play();
				
				this.SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN1__SMILING_AT_WOMAN);
				break;
            }

            this.mState = newState;

            // Passes the new state's name, matching the strings stored in hintsData.
            this.HintManagerCheckState(this.mState.ToString());
        }
    }
	
    /// <summary>
    /// Maps each tappable image to the state it starts. It does not look at the current state; the
    /// only filter is SetState skipping a request for the state already held.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(this.mUIFlowerImage))
        {
            this.SetState(SCREEN_STATE.RedLightApears);
        }
        else if (UIObject.Equals(this.mUIRedBallImage))
        {
            this.SetState(SCREEN_STATE.RedLightIsGoingOut);
        }
		else if (UIObject.Equals(this.mUIOutImage))
        {
            this.SetState(SCREEN_STATE.TryingToEscape);
        }
		else if (UIObject.Equals(this.mUIWomanImage))
        {
            this.SetState(SCREEN_STATE.SmilingAtWoman);
        }
    }
}
