/*
 * Runs a screen where the hero enters from one side, can leave left or right, and can catch a man
 * to get a remote. A coroutine repeatedly shows the man at one of six random spots, each with its
 * own tap target. A tap within NUM_OF_FRAMES_TO_CATCH_MAN frames of the appearance starting plays
 * a press sequence that drops the remote, which the hero can then pick up as an item. Progress
 * lives in GameManager.screen30State (tookRemote, remoteOnFloor, EnterFrom), so a later visit
 * skips the catching game. Hero sequence ends drive the states; leaving sets the neighbouring
 * screen's EnterFrom before the screen-finished event is sent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GAF.Core;
using GAF.UI;
using GAFInternal.Core;


public class Screen30Manager : ScreenBaseScript
{
    /// <summary>
    /// The catch window is measured from the man sequence's start frame. With a start frame of 100,
    /// a tap at frame 115 (15) is caught, and one at frame 120 (20) is missed.
    /// </summary>
    static int NUM_OF_FRAMES_TO_CATCH_MAN = 18;
    enum SCREEN_STATE { None, Enter, EnterFromLeft, WaitRight, TakeRemote,
                        GoOutLeft, GoOutRight};
    SCREEN_STATE mState;
    
    // GAF
    GAFBakedMovieClip       mHeroGAFMovieClip;
    GAFBakedMovieClip       mManGAFMovieClip;

    // UI
    GameObject          mUIGoLeftImage;
    GameObject          mUIGoRightImage;
    GameObject          mUITakeRemote;
    /// <summary>
    /// Six tap targets: index i matches sequences "man(i+1)" and "man(i+1)_press".
    /// </summary>
    GameObject[]        mUIManPresss;
    /// <summary>
    /// Kept so a successful catch can stop the spawning loop.
    /// </summary>
    Coroutine           mManGameCoroutine;
    GameObject          mRemoteImage;

    void Start ()
    {
        mScreenIndex = 31;

        InitBaseScript();

        // GAFs
        mHeroGAFMovieClip = GameObject.Find("hero30_baked").GetComponent<GAFBakedMovieClip>();
        mManGAFMovieClip = GameObject.Find("man30a_baked").GetComponent<GAFBakedMovieClip>();

        // UI
        mUIGoLeftImage = GameObject.Find("UI_AL30GoLeftImage");
        mUIGoRightImage = GameObject.Find("UI_AR30GoRightImage");
        mUITakeRemote = GameObject.Find("UI30RemoteImage");

        mUIManPresss = new GameObject[6];
        mRemoteImage = GameObject.Find("RemoteImage");
        // Names run from 1 to 6 and are stored at index i-1, matching the 1-based man sequence
        // numbers.
        for (int i = 1; i <= mUIManPresss.Length; i++)
        {
            mUIManPresss[i - 1] = GameObject.Find("NUI30UIManPresss" + i);
        }

        // "enter" and "out_idle" both end in WaitRight. The remote is given, and its flags are
        // set, only when "take_remote" finishes. "idle_back" (from GoOutRight) and "idle_out"
        // (from GoOutLeft) set the entry side of the screen they lead to and then report this
        // screen finished.
        mHeroGAFMovieClip.on_stop_play += (movieClip) =>
        {
            string lCurrentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (lCurrentSequence == "enter")
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else if (lCurrentSequence == "out_idle")
            {
                SetState(SCREEN_STATE.WaitRight);
            }
            else if (lCurrentSequence == "take_remote")
            {
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S30_Remote);
                Singleton<GameManager>.Instance.screen30State.tookRemote = true;
                Singleton<GameManager>.Instance.screen30State.remoteOnFloor = false;
                SetState(SCREEN_STATE.WaitRight);
            }
            else if (lCurrentSequence == "idle_back")
            {
                Singleton<GameManager>.Instance.screen29State.EnterFrom = GameManager.Screen29State.EnterFromEnum.Left;
                SendScreenFinishedEvent(false, 30, true);
            }
            else if (lCurrentSequence == "idle_out")
            {
                Singleton<GameManager>.Instance.screen31State.EnterFrom = GameManager.Screen31State.EnterFromEnum.Right;
                SendScreenFinishedEvent(false, 32, true);
            }
        };

        // When an appearance ends without a catch, all tap targets are hidden. When a press
        // sequence ends, the remote is marked as on the floor, the man goes idle, and the remote
        // image and its tap target appear.
        mManGAFMovieClip.on_stop_play += (movieClip) =>
        {
            string lCurrentSequence = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            if (lCurrentSequence == "man1" ||
                lCurrentSequence == "man2" ||
                lCurrentSequence == "man3" ||
                lCurrentSequence == "man4" ||
                lCurrentSequence == "man5" ||
                lCurrentSequence == "man6")
            {
                TurnOffManGameUI();
            }
            if (lCurrentSequence == "man1_press" ||
                lCurrentSequence == "man2_press" ||
                lCurrentSequence == "man3_press" ||
                lCurrentSequence == "man4_press" ||
                lCurrentSequence == "man5_press" ||
                lCurrentSequence == "man6_press")
            {
                Singleton<GameManager>.Instance.screen30State.remoteOnFloor = true;
                mManGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                mManGAFMovieClip.setSequence("idle", false);
                mRemoteImage.SetActive(true);
                mUITakeRemote.SetActive(true);
            }
        };

        StartCommon();
    }
   
    public override void OnStartScreen()
    {
        HandleMarksOnUI();

        TurnOffAllMarks();
        mBackgroundImage.SetActive(true);
     
        Singleton<GameManager>.Instance.screen30State.FirstTimeOnScreen = false;

        // Only an entry from the right plays "enter" and sends the enter analytics event; any
        // other EnterFrom value uses the left-side entrance.
        if (Singleton<GameManager>.Instance.screen30State.EnterFrom == GameManager.Screen30State.EnterFromEnum.Right)
        {
            SetState(SCREEN_STATE.Enter);
            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN30__ENTER);
        }
        else
        {
            SetState(SCREEN_STATE.EnterFromLeft);
        }

        mRemoteImage.SetActive(Singleton<GameManager>.Instance.screen30State.remoteOnFloor);

        // The catching game starts only while the remote is neither taken nor lying on the floor.
        // Otherwise only the man's GAFBakedMovieClip component is destroyed, not its GameObject.
        if (!Singleton<GameManager>.Instance.screen30State.tookRemote &&
            !Singleton<GameManager>.Instance.screen30State.remoteOnFloor)
        {
            mManGameCoroutine = StartCoroutine(ManGameCoroutine());
        }
        else
        {
            Destroy(mManGAFMovieClip);
        }
        
    }
    
    public override void OnPrepareToCloseScreen()
    {
        // Stops the looping walk sound that PlaySound2 starts in the entering and leaving states.
        Singleton<AudioManager>.Instance.StopSound2();

        base.OnPrepareToCloseScreen();
    }

    /// <summary>
    /// Loops until StopCoroutine is called on a catch. Random.Range with ints excludes the maximum,
    /// so positions are 1 to 6, with a float delay of 1.5 to 7 seconds. Position 1 plays the bush
    /// sound and all others the tree sound. The previous target is not hidden here; the man's
    /// sequence-end handler does that.
    /// </summary>
    IEnumerator ManGameCoroutine() 
    {
        while(true)
        {
            yield return new WaitForSeconds(Random.Range(1.5f, 7.0f));

            int randomManPosition = Random.Range(1, 7);

            mManGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
            mManGAFMovieClip.setSequence("man" + randomManPosition);
            if (randomManPosition == 1)
            {
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s30_out_bush);
            }
            else
            {
                Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s30_out_tree);
            }
            mUIManPresss[randomManPosition - 1].SetActive(true);
        }
    }

    /// <summary>
    /// Same guard-and-chain pattern as the other screens, but no case sets lNextState, so nothing
    /// chains here.
    /// </summary>
    void SetState(SCREEN_STATE newState)
    {
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            SCREEN_STATE lNextState = SCREEN_STATE.None;

            switch (newState)
            {
                case SCREEN_STATE.Enter:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("enter");
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s30_hero_walk, true, 0.0f, 1.0f);
                    ShowONGoingAnimation();
                    break;
                case SCREEN_STATE.EnterFromLeft:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("out_idle");
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s30_hero_walk, true, 0.0f, 1.0f);
                    ShowONGoingAnimation();
                    break;
                // Ends any walking loop and offers both exits. The remote target is shown only if
                // the remote is on the floor.
                case SCREEN_STATE.WaitRight:
                    Singleton<AudioManager>.Instance.StopSound2();
                    mUIGoLeftImage.SetActive(true);
                    mUIGoRightImage.SetActive(true);
                    mUITakeRemote.SetActive(Singleton<GameManager>.Instance.screen30State.remoteOnFloor);
                    HideOnGoingAnimation();
                    break;
                case SCREEN_STATE.TakeRemote:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("take_remote");
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s30_take_remote);
                    // Hides the floor remote 0.96 seconds into the pick-up, while the item itself
                    // is added only when "take_remote" ends.
                    StartCoroutine(MakeRemoteVanish());
                    ShowONGoingAnimation();
                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN30__TOOK_REMOTE);
                    break;
                case SCREEN_STATE.GoOutLeft:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle_out");
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s30_hero_walk, true, 0.0f, 1.0f);
                    ShowONGoingAnimation();
                    break;
                case SCREEN_STATE.GoOutRight:
                    mHeroGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                    mHeroGAFMovieClip.setSequence("idle_back");
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s30_hero_walk, true, 0.0f, 1.0f);
                    ShowONGoingAnimation();
                    break;
            }

            mState = newState;

            CheckPicHintActivation();
            CheckBHintActivation();
            if (lNextState != SCREEN_STATE.None)
            {
                SetState(lNextState);
            }
        }
    }

    IEnumerator MakeRemoteVanish() 
    {
        yield return new WaitForSeconds(0.96f);
        mRemoteImage.SetActive(false);
    }

    /// <summary>
    /// For a man target, elapsed frames are counted from the current sequence's start frame. The
    /// loop breaks at the first matching target whether or not the tap was in time.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(mUIGoLeftImage))
        { 
            SetState(SCREEN_STATE.GoOutLeft);
        }
        else if (UIObject.Equals(mUIGoRightImage))
        {
            SetState(SCREEN_STATE.GoOutRight);
        }
        else if (UIObject.Equals(mUITakeRemote))
        {
            SetState(SCREEN_STATE.TakeRemote);
        }
        else
        {            
            for (int i = 0; i < mUIManPresss.Length; i++)
            {
                if (UIObject.Equals(mUIManPresss[i]))
                {
                    int lFromSequenceFrame = (int)mManGAFMovieClip.currentSequence.startFrame;
                    int lFrameNum = (int)mManGAFMovieClip.currentFrameNumber;
                    if (lFrameNum - lFromSequenceFrame <= NUM_OF_FRAMES_TO_CATCH_MAN)
                    {
                        mManGAFMovieClip.settings.wrapMode = GAFWrapMode.Once;
                        mManGAFMovieClip.setSequence("man" + (i+ 1) + "_press");
                        if (i == 0)
                        {
                            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s30_out_bush_press);
                        }
                        else
                        {
                            Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s30_out_tree_press);
                        }
                        TurnOffManGameUI();
                        StopCoroutine(mManGameCoroutine);
                        Debug.Log("Caught man!");

                        // Hints are rechecked here because a catch does not go through SetState.
                        CheckPicHintActivation();
                        CheckBHintActivation();
                    }
                    else
                    {
                        Debug.Log("Did not caught man on time...");
                    }
                    break;
                }
            }
        }
    }

    void TurnOffManGameUI()
    {
        for (int i = 0; i < mUIManPresss.Length; i++)
        {
            mUIManPresss[i].SetActive(false);
        }
    }

    /// <summary>
    /// Checks progress across several screens in a fixed priority order, and the first matching
    /// branch wins; 0 means no hint. For example, with the string in place, the owl not held,
    /// owlOnSwing false and owlState Regular, the first four branches fail, so if the remote is
    /// neither held nor on the floor, the result is SCREEN_30_CATCH_MAN.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int lRes = 0;

        if (!Singleton<GameManager>.Instance.screen28State.stringInPlace)
        {
            lRes = HintsManager.SCREEN_28_ATTACH_STRING;
        }
        else if ((Singleton<GameManager>.Instance.screen28State.stringInPlace) &&
                 (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S29_Owl)) &&
                 (!Singleton<GameManager>.Instance.screen28State.owlOnSwing))
        {
            lRes = HintsManager.SCREEN_28_OWL_ON_SWING;
        }
        else if ((Singleton<GameManager>.Instance.screen28State.owlOnSwing) &&
                 (Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Regular))
        {
            lRes = HintsManager.SCREEN_28_OWL_ON_GROUND1;
        }
        else if (Singleton<GameManager>.Instance.screen27State.owlState == GameManager.Screen27State.OwlStateEnum.Turned)
        {
            lRes = HintsManager.SCREEN_28_OWL_ON_GROUND2;
        } 
        else if (!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) &&
                 !Singleton<GameManager>.Instance.screen30State.remoteOnFloor)
        {
            lRes = HintsManager.SCREEN_30_CATCH_MAN;
        }
        else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) &&
                 (!Singleton<GameManager>.Instance.screen28State.tvWasOn))
        {
            lRes = HintsManager.SCREEN_28_WATCH_TV;
        }
        else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S30_Remote) &&
                (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S28_Spoon)) &&
                 (!Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Coin2)))
        {
            lRes = HintsManager.SCREEN_31_REMEMBER_TV;
        }
        return lRes;
    }
}
