/*
 * Runs one puzzle screen as a state machine. Player taps reach OnUIPress, which calls SetState,
 * and SetState starts the GAF animations, sounds and inventory changes for the new state. Most
 * transitions finish only when an animation ends: the on_stop_play handlers registered in Start
 * read the finished sequence name and call SetState again, so control passes back and forth
 * between taps, SetState and those callbacks. Progress is kept in GameManager's screen5State and
 * in ItemsManager. A pending intent such as "walk back from the coffee table, then take the light"
 * is held in the mStateWaiting flags until ReadyForScreen consumes it.
 */
using GAF.Core;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The public entry points are the OnStartScreen, OnUIPress and GetPicHintIndex overrides,
/// LockerButtonClick and the two picture animation callbacks. Everything else is reached from them
/// or from the animation stop handlers.
/// </summary>
public class Screen5Manager : ScreenBaseScript {
  
    /// <summary>
    /// Every step of the screen's flow. SetState ignores a request equal to the current value, so a
    /// state's setup never replays back to back. None is the value before the first transition, and
    /// inside SetState it also means "no follow-up state".
    /// </summary>
    enum SCREEN_STATE { None, WalkIn, Start, OutOfElevator, ReadyForScreen, TakeLight, TakeFly,
        StartPictureGame, PlayPictureGame, ClosePictureGame, WinPictureGame, TakePic, ShowPicCode, ClosePicCode,
        GoToCoffee, NearCoffeeTable, TakePepper, ShowLocker,
        SafeIsUp, CloseSafe, SafeCodeOK, WaitingToTakeFireFromSafe, SafeOut,
        PushCoffeeFire, PushCoffeeLove, BackFromCoffee, TakeCup,
        StartFlyGame, FlyGameStarted, TryCatchFly, EndFlyGame, ShowHeroTakeFly, 
        GoToLeftScreen, PutCupInMachine};

    /// <summary>
    /// Starts at None, so the first SetState call from OnStartScreen always passes the inequality
    /// guard.
    /// </summary>
    private SCREEN_STATE mState = SCREEN_STATE.None;
	/// <summary>
	/// The hero clip's stop handler drives most transitions. The clip stays hidden until
	/// OutOfElevator or ReadyForScreen activates it.
	/// </summary>
	private GAFBakedMovieClip mHeroGAFMovieClip;
    private GAFBakedMovieClip mLampGAFMovieClip;
    /// <summary>
    /// Played once on the first visit. Its stop handler destroys it and sets this field to null, so
    /// only the Start state may use it.
    /// </summary>
    private GAFBakedMovieClip mLightGAFMovieClip;
    /// <summary>
    /// Destroyed and set to null by the first ReadyForScreen. The null check there makes later
    /// passes skip it.
    /// </summary>
    private GAFBakedMovieClip mElevatorGAFMovieClip;

    /// <summary>
    /// Its targetFPS is raised to 500 by WalkIn and set back to 25 by its stop handler after "take"
    /// or "take2".
    /// </summary>
    private GAFBakedMovieClip mCoffeeGAFMovieClip;
    private GAFBakedMovieClip mLockerGAFMovieClip;
    /// <summary>
    /// The frame number of this clip decides whether a tap in TryCatchFly counts as a catch.
    /// </summary>
    private GAFBakedMovieClip mFlyGameFlyGAFMovieClip;
    /// <summary>
    /// The bird's stop handler moves the fly game through FlyGameStarted, EndFlyGame and
    /// ShowHeroTakeFly.
    /// </summary>
    private GAFBakedMovieClip mFlyGameBirdGAFMovieClip;
    private GAFBakedMovieClip mFlyGAFMovieClip;


    /// <summary>
    /// Tap targets. OnUIPress compares the tapped object against these references, so each field
    /// must point to the exact object the UI reports.
    /// </summary>
    private GameObject mUILightImage;
    private GameObject mUIFlyPositionImage;
    private GameObject mUIPictureGamePositionImage;
    private GameObject mUIPicCodePositionImage;
    private GameObject mUICoffeePositionImage;
    private GameObject mUIPepperPositionImage;
    private GameObject mUITakeFireFromSafeImage;
    private GameObject mUICoffeeFireImage;
    private GameObject mUICoffeeLoveImage;
    private GameObject mUICoffeeTakeCupImage;
    private GameObject mUIFlyGamePositionImage;
    private GameObject mUIGoLeftScreenImage;

    /// <summary>
    /// The six clickable tiles of the picture puzzle. A tap on one is matched by index and passed
    /// to PlayButton.
    /// </summary>
    private GameObject[] mUIGameButtonsImage;
    private GameObject mUIGameButtonCloseImage;
    private GameObject mFinalMonaSolutionImage;
    private SpriteRenderer mMonaPicture;
    /// <summary>
    /// The Image components that show each tile's symbol. They share indices with
    /// mUIGameButtonsImage, but these display and those receive taps.
    /// </summary>
    private UnityEngine.UI.Image[] mUIButtonsImage;
    private GameObject mGameButtonsCanvas;
    /// <summary>
    /// Symbol sprites GamePic0 to GamePic5. A tile shows mSymbolsSprite[mGameButtonStates[tile]].
    /// </summary>
    private Sprite[] mSymbolsSprite;
    /// <summary>
    /// Which symbol sits in each tile. PlayButton treats symbol 0 as the gap that a neighbouring
    /// tile can swap with.
    /// </summary>
    private int[] mGameButtonStates;
    /// <summary>
    /// The arrangement PlayButton compares against. The puzzle is won when every entry of
    /// mGameButtonStates equals the entry here.
    /// </summary>
    private int[] mGameButtonWinStates;

    private PicCodeCanvasScript mPicCodeScript;

    private GameObject mUIPictureCloseImage;

    /// <summary>
    /// Compared digit by digit with the four locker text slots. Each digit's ToString is also what
    /// the success blink shows.
    /// </summary>
    private int[] LOCKER_CODE = { 1, 5, 4, 6 };
    private SpriteRenderer mCoffeeFireButton;
    private SpriteRenderer mCoffeeLoveButton;

    private Sprite mCoffeeFireOnSprite;
    private Sprite mCoffeeFireOffSprite;
    private Sprite mCoffeeLoveOnSprite;
    private Sprite mCoffeeLoveOffSprite;


    private GameObject mFlyGame;
    private GameObject mLockerGameObject;
    /// <summary>
    /// The four digit slots of the lock. mLockerCurrentDigit picks the slot the next press writes
    /// into.
    /// </summary>
    private UnityEngine.UI.Text[] mLockerText;

    private GameObject mUISafeCloseImage;

    /// <summary>
    /// Gates LockerButtonClick. It is true only while the lock accepts input, and it is cleared
    /// during the result blink and when the safe closes.
    /// </summary>
    private bool mLockerButtonsActive;
    /// <summary>
    /// Index of the next slot to fill, from 0 to 3. It is reset to 0 after the fourth digit.
    /// </summary>
    private int mLockerCurrentDigit;


    /// <summary>
    /// These five flags are set by OnUIPress when a hotspot is tapped from NearCoffeeTable. The
    /// hero first walks back ("coffeeToIdle"), and ReadyForScreen then turns one flag into the
    /// requested state.
    /// </summary>
    private bool mStateWaitingToTakeLight;
    private bool mStateWaitingToTakeFly;
    private bool mStateWaitingToShowPicCode;
    private bool mStateWaitingToGoLeft;
    private bool mStateWaitingPicture;

    /// <summary>
    /// One row per puzzle tile, listing the up to three tiles a press on that tile may swap with;
    /// -1 pads short rows. The pairs are symmetric: if tile a lists b, b lists a, so any move can
    /// be undone.
    /// </summary>
    private int[,] PictureGameCheckOptions = new int[,] {
        { 1, 2, -1 },
        { 0, 3, -1 },
        { 0, 3, 4 },
        { 1, 2, 5 },
        { 2, 5, -1 },
        { 3, 4, -1 }};

    /// <summary>
    /// mScreenIndex is set before InitBaseScript, and StartCommon runs last, after every reference
    /// and handler is ready. All lookups run before the objects are deactivated, because
    /// GameObject.Find only returns active objects.
    /// </summary>
    void Start()
    {
        mScreenIndex = 6;

        InitBaseScript();

        mCoffeeFireButton = GameObject.Find("CoffeeFireButton").GetComponent<SpriteRenderer>();
        mCoffeeLoveButton = GameObject.Find("CoffeeLoveButton").GetComponent<SpriteRenderer>();

        mCoffeeFireOffSprite = Resources.Load<Sprite>("coffee_button_fire_off");
        mCoffeeFireOnSprite = Resources.Load<Sprite>("coffee_button_fire_on");

        mCoffeeLoveOffSprite = Resources.Load<Sprite>("coffee_button_love_off");
        mCoffeeLoveOnSprite = Resources.Load<Sprite>("coffee_button_love_on");

        mUILightImage = GameObject.Find("UILightImage");
        mUIFlyPositionImage = GameObject.Find("UIFlyPositionImage");
        mUIPictureGamePositionImage = GameObject.Find("UIPictureGamePositionImage");
        mUIPicCodePositionImage = GameObject.Find("UIPicCodePositionImage");
        mUICoffeePositionImage = GameObject.Find("UICoffeePositionImage");
        mUIPepperPositionImage = GameObject.Find("UIPepperPositionImage");
        mUITakeFireFromSafeImage = GameObject.Find("UITakeFireFromSafeImage");
        mUICoffeeFireImage = GameObject.Find("UICoffeeFireImage");
        mUICoffeeLoveImage = GameObject.Find("UICoffeeLoveImage");
        mUICoffeeTakeCupImage = GameObject.Find("UICoffeeTakeCupImage");
        mUIFlyGamePositionImage = GameObject.Find("UIFlyGamePositionImage");
        mUIGoLeftScreenImage = GameObject.Find("UI_ALGoLeftScreenImage");

        mFinalMonaSolutionImage = GameObject.Find("FinalMonaSolutionImage");
        // Hidden until WinPictureGame shows the solved picture.
        mFinalMonaSolutionImage.SetActive(false);

        mUIGameButtonsImage = new GameObject[6];
        for (int i = 0; i < mUIGameButtonsImage.Length; i++) {
            // Finds NM_GameButton0Image to NM_GameButton5Image, so tile index i matches row i of
            // PictureGameCheckOptions.
            mUIGameButtonsImage[i] = GameObject.Find("NM_GameButton" + i + "Image");
        }
        mUIGameButtonCloseImage = GameObject.Find("NM_GameButtonCloseImage");

        mUIButtonsImage = new UnityEngine.UI.Image[6];
        for (int i = 0; i < mUIButtonsImage.Length; i++) {
            mUIButtonsImage[i] = GameObject.Find("Game" + i + "Image").GetComponent<UnityEngine.UI.Image>();
        }
        mGameButtonsCanvas = GameObject.Find("PictureGameCanvas");
        // Deactivated only after its child images were found above; StartPictureGame shows it
        // again.
        mGameButtonsCanvas.SetActive(false);

        mSymbolsSprite = new Sprite[6];
        for (int i = 0; i < mSymbolsSprite.Length; i++) {
            mSymbolsSprite[i] = Resources.Load<Sprite>("GamePic" + i);
        }

        // Identity order, with the gap (symbol 0) in tile 0. StartPictureGame resets to this on
        // every opening.
        mGameButtonStates = new int[] { 0, 1, 2, 3, 4, 5 };
        // Target order. Symbol 0 stays in tile 0, symbol 5 stays in tile 5, and the middle four
        // are reversed.
        mGameButtonWinStates = new int[] { 0, 4, 3, 2, 1, 5 };

        mMonaPicture = GameObject.Find("MonaPicture").GetComponent<SpriteRenderer>();

        mUIPictureCloseImage = GameObject.Find("NM_PictureCloseImage");

        mLockerGameObject = GameObject.Find("LockerCanvas");
        mUISafeCloseImage = GameObject.Find("NM_SafeCloseImage");

        mLockerButtonsActive = false;
        // Wires LockerButton1 to LockerButton9 at runtime with a PointerClick trigger to
        // LockerButtonClick. With no button 0, only digits 1 to 9 can be entered, which covers
        // every digit in LOCKER_CODE.
        for (int i = 1; i < 10; i++) {
            GameObject Button = GameObject.Find("LockerButton" + i);
            EventTrigger eventTrigger = Button.AddComponent<EventTrigger>();
            EventTrigger.Entry entryClick = new EventTrigger.Entry();
            entryClick.eventID = EventTriggerType.PointerClick;
            entryClick.callback.AddListener(LockerButtonClick);
            eventTrigger.triggers.Add(entryClick);
        }
        mLockerText = new Text[4];
        for (int i = 0; i < mLockerText.Length; i++) {
            // MLockerText1 to MLockerText4 map to indices 0 to 3, and each slot starts blank.
            mLockerText[i] = GameObject.Find("MLockerText" + (i + 1)).GetComponent<Text>();
            mLockerText[i].text = string.Empty;
        }
        // Hidden after its buttons and texts were found; SafeIsUp shows it.
        mLockerGameObject.SetActive(false);

        mHeroGAFMovieClip = GameObject.Find("hero5c_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();

        mLampGAFMovieClip = GameObject.Find("lamp_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
        mLightGAFMovieClip = GameObject.Find("light5a_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
        mElevatorGAFMovieClip = GameObject.Find("elevato5c_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();

        mCoffeeGAFMovieClip = GameObject.Find("coffee5b_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
        mLockerGAFMovieClip = GameObject.Find("locker5c_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();

        mFlyGameFlyGAFMovieClip = GameObject.Find("fly5_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
        mFlyGameBirdGAFMovieClip = GameObject.Find("bird5a_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();
        mFlyGAFMovieClip = GameObject.Find("fly_baked").GetComponent<GAF.Core.GAFBakedMovieClip>();

        // The hero appears in OutOfElevator or ReadyForScreen, and the locker clip appears in
        // ShowLocker.
        mHeroGAFMovieClip.gameObject.SetActive(false);
        mLockerGAFMovieClip.gameObject.SetActive(false);
        mFlyGame = GameObject.Find("FlyGame");
        mFlyGame.SetActive(false);

        // Maps the hero sequence that just ended to the next state. A name not listed here leaves
        // the state unchanged, so each hero animation started in SetState needs a branch here or
        // the screen stays waiting.
        mHeroGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            if (sequenceName == "takeFly") {
                SetState(SCREEN_STATE.ReadyForScreen);
            } else if (sequenceName == "elevator_out"){
                SetState(SCREEN_STATE.ReadyForScreen);
            } else if (sequenceName == "takeLight") {
                // The light is granted only once "takeLight" has finished. ReadyForScreen then
                // reads TookLight and hides the light hotspot.
                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_LightBolb);

                Singleton<GameManager>.Instance.screen5State.TookLight = true;

                SetState(SCREEN_STATE.ReadyForScreen); 
            } else if (sequenceName == "takePic") {

                // TakePic hid the picture. It comes back with the "mona0004" sprite once the
                // hero's animation ends.
                mMonaPicture.sprite = Resources.Load<Sprite>("mona0004");
                mMonaPicture.gameObject.SetActive(true);

                SetState(SCREEN_STATE.ReadyForScreen);
            } else if (sequenceName == "goCoffee") {
                SetState(SCREEN_STATE.NearCoffeeTable);
            } else if (sequenceName == "takePepper") {

                Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_Pepper);

                // When both peppers are held, they are moved to the end in the order Pepper2 then
                // Pepper, so Pepper ends up last whichever was picked first. SafeOut applies the
                // same order.
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Pepper2)) {
                    Singleton<ItemsManager>.Instance.MoveItemToEnd(ItemsManager.GAME_ITEMS.S5_Pepper2);
                    Singleton<ItemsManager>.Instance.MoveItemToEnd(ItemsManager.GAME_ITEMS.S5_Pepper);
                }
                
                SetState(SCREEN_STATE.NearCoffeeTable);
            } else if (sequenceName == "noPepper") {
                SetState(SCREEN_STATE.NearCoffeeTable);
            } else if (sequenceName == "makeLove") {
                // The love ingredient is marked active only when this animation ends.
                // PushCoffeeFire, by contrast, sets FireIsActivatedInMachine as soon as the button
                // is pushed.
                Singleton<GameManager>.Instance.screen5State.LoveIsActivatedInMachine = true;
                Singleton<ScreensManager>.Instance.EnableSelfieImage(true, 2);
                UpdateCoffeeMachineButtons();

                SetState(SCREEN_STATE.NearCoffeeTable);
            } else if (sequenceName == "pushLove") {
                SetState(SCREEN_STATE.NearCoffeeTable);
            } else if (sequenceName == "makeFire") {
                SetState(SCREEN_STATE.NearCoffeeTable);
            } else if (sequenceName == "pushFire_1") {
                SetState(SCREEN_STATE.NearCoffeeTable);
            } else if (sequenceName == "no") {
                SetState(SCREEN_STATE.NearCoffeeTable);
            } else if (sequenceName == "coffeeToIdle") {
                SetState(SCREEN_STATE.ReadyForScreen);
            } else if (sequenceName == "take") {
                SetState(SCREEN_STATE.NearCoffeeTable);
            } else if (sequenceName == "fly") {
                // "fly" is played only when the bird head is held, and its end starts the fly
                // mini-game instead of returning to idle.
                SetState(SCREEN_STATE.StartFlyGame);
            } else if (sequenceName == "backIdleFly") {
                SetState(SCREEN_STATE.ReadyForScreen);
            } else if (sequenceName == "goIdle") {
                SetState(SCREEN_STATE.ReadyForScreen);
            } else if (sequenceName == "putCup") {
                // Removes one cup, checking in the order fire, love, empty. If no cup is held,
                // nothing is removed but the state still returns to the table.
                if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup)) {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_FireCup);
                } else if(Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup)) {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_LoveCup);
                } else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_EmptyCup)) {
                    Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_EmptyCup);
                }
                SetState(SCREEN_STATE.NearCoffeeTable);
            }
        };

        mElevatorGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());

            // After the hero has left, the door-closing sequence plays once.
            if (sequenceName == "hero_out") {
                mElevatorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                mElevatorGAFMovieClip.setSequence("door_close");
            } 
        };

        mCoffeeGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // Restores normal speed after WalkIn fast-forwarded "take" or "take2" at 500 fps.
            if (sequenceName == "take" || (sequenceName == "take2")) { 
                mCoffeeGAFMovieClip.settings.targetFPS = 25;
            }
        };

        mLightGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            // The light animation plays only on the first visit. Its end moves the hero out of the
            // elevator, and the clip is destroyed so it can't fire again.
            SetState(SCREEN_STATE.OutOfElevator);
            Destroy(mLightGAFMovieClip.gameObject);
            mLightGAFMovieClip = null;
        };

        mLockerGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // "safeUp" shows the keypad, "safe_open" waits for the player to take the pepper, and
            // "safe_Out" returns to the room. The looping "fire_loop" never stops, so it has no
            // branch.
            if (sequenceName == "safeUp") {
                SetState(SCREEN_STATE.SafeIsUp);
            } else if (sequenceName == "safe_open") {
                SetState(SCREEN_STATE.WaitingToTakeFireFromSafe);
            }  
            if (sequenceName == "safe_Out") { 
                SetState(SCREEN_STATE.ReadyForScreen);
            }
        };

        mFlyGameBirdGAFMovieClip.on_stop_play += delegate (GAFInternal.Core.IGAFMovieClip movieClip)
        {
            string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
            // "up" and "try" both return to the waiting state, and "catch" then "finish" lead to
            // the hero taking the fly.
            if (sequenceName == "up") {
                SetState(SCREEN_STATE.FlyGameStarted);
            } else if (sequenceName == "try") {
                SetState(SCREEN_STATE.FlyGameStarted);
            } else if (sequenceName == "catch") {
                SetState(SCREEN_STATE.EndFlyGame);
            } else if (sequenceName == "finish") {
                SetState(SCREEN_STATE.ShowHeroTakeFly);
            }
        };

        // Resets the saved progress for this screen and for screen6State, which GetPicHintIndex
        // also reads.
        Singleton<GameManager>.Instance.screen5State.Clear();
        Singleton<GameManager>.Instance.screen6State.Clear();

        // No pending action from a previous visit carries over.
        mStateWaitingToTakeLight = false;
        mStateWaitingToTakeFly = false;
        mStateWaitingToShowPicCode = false;
        mStateWaitingToGoLeft = false;
        mStateWaitingPicture = false;

        mLockerCurrentDigit = 0;

        StartCommon();
    }

    /// <summary>
    /// Leaves the solved picture on view for two seconds before ClosePictureGame starts the closing
    /// animation.
    /// </summary>
    private IEnumerator WinMonaGameDelay()
    {
        yield return new WaitForSeconds(2f);

        SetState(SCREEN_STATE.ClosePictureGame);
    }

    /// <summary>
    /// Handles a keypad press. The digit is read from the button's name, written into the next
    /// slot, and the fourth digit triggers a check of all four slots against LOCKER_CODE.
    /// </summary>
    public void LockerButtonClick(BaseEventData call)
    {
        if (mLockerButtonsActive) {
            PointerEventData pointerCallData = call as PointerEventData;
            Debug.Log("Locker UI click: " + pointerCallData.pointerPress.gameObject.name);
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_button);

            // "LockerButton" has 12 characters, so index 12 of "LockerButton7" is '7'. Buttons
            // must keep this name format with a single digit.
            mLockerText[mLockerCurrentDigit].text = pointerCallData.pointerPress.gameObject.name[12].ToString();

            // On the fourth digit, input is disabled before the check, so no press can land during
            // the result blink.
            if (mLockerCurrentDigit == (mLockerText.Length - 1)) {
                mLockerButtonsActive = false;
                mLockerCurrentDigit = 0;
                bool bSuccess = true;
                // Compares text with text. For LOCKER_CODE { 1, 5, 4, 6 }, the slots must read
                // "1", "5", "4", "6", and the first mismatch ends the loop.
                for (int i = 0; i < mLockerText.Length; i++) {
                    if (mLockerText[i].text != LOCKER_CODE[i].ToString()) {
                        bSuccess = false;
                        break;
                    }
                }

                if (bSuccess) {
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_safe_finish);
                    StartCoroutine(ShowSafeEffect(true));
                } else {
                    // Shows dashes at once. ShowSafeEffect then blinks them off and on before
                    // clearing.
                    mLockerText[3].text = mLockerText[2].text = mLockerText[1].text = mLockerText[0].text = "-";
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_safe_fail);
                    StartCoroutine(ShowSafeEffect(false));
                }
            } else {
                mLockerCurrentDigit++;
            }
        }
    }

    /// <summary>
    /// Blinks the result: it shows the code or dashes, blanks after 0.3 s, and shows them again
    /// after another 0.3 s. On success, SafeCodeOK follows at about 0.6 s. On failure, the slots
    /// clear and the keypad re-enables at about 0.9 s.
    /// </summary>
    private IEnumerator ShowSafeEffect(bool bFinish)
    {
        if (bFinish) {
            for (int i = 0; i < mLockerText.Length; i++) {
                mLockerText[i].text = LOCKER_CODE[i].ToString();
            }
        } else {
            mLockerText[3].text = mLockerText[2].text = mLockerText[1].text = mLockerText[0].text = "-";
        }
        yield return new WaitForSeconds(0.3f);

        mLockerText[3].text = mLockerText[2].text = mLockerText[1].text = mLockerText[0].text = string.Empty;
        yield return new WaitForSeconds(0.3f);

        if (bFinish) {
            for (int i = 0; i < mLockerText.Length; i++) {
                mLockerText[i].text = LOCKER_CODE[i].ToString();
            }
        } else {
            mLockerText[3].text = mLockerText[2].text = mLockerText[1].text = mLockerText[0].text = "-";
        }

        if (bFinish) {
            SetState(SCREEN_STATE.SafeCodeOK);
        } else {
            yield return new WaitForSeconds(0.3f);

            mLockerText[3].text = mLockerText[2].text = mLockerText[1].text = mLockerText[0].text = string.Empty;

            // Input comes back only after a failure. On success, SafeCodeOK hides the keypad
            // instead.
            mLockerButtonsActive = true;
        }
    }



    /// <summary>
    /// Runs each time the screen is entered. The first entry plays the elevator intro (Start).
    /// Later entries play the hero's walk-in (WalkIn).
    /// </summary>
    public override void OnStartScreen()
    {
        HandleMarksOnUI();
        TurnOffAllMarks();

        mBackgroundImage.SetActive(true);

        // The first-visit flag is cleared right after entering Start, so the intro, the analytics
        // events and the intro sound happen once.
        if (Singleton<GameManager>.Instance.screen5State.FirstTimeOnScreen) {
            Singleton<AnalyticsUtils>.Instance.SendScreenEvent(name);
            Singleton<GameManager>.Instance.screenTimeCounter = Time.time;

            SetState(SCREEN_STATE.Start);

            Singleton<GameManager>.Instance.screen5State.FirstTimeOnScreen = false;
            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_floor2_intro);

            SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__ENTER, 0);

        } else {
            SetState(SCREEN_STATE.WalkIn);
        }

        Singleton<AudioManager>.Instance.PlayBackgroundMusicScreen(-1,
            1.0f, true);
    }

    /// <summary>
    /// Sets up the requested state if it differs from mState. It records the state, refreshes both
    /// hint checks, and then applies any follow-up state chosen in the switch. Animation-driven
    /// states finish later, when a stop handler calls SetState again.
    /// </summary>
    private void SetState(SCREEN_STATE newState)
    {
        if (mState != newState) {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            // A case that should immediately continue to another state stores it here. The
            // recursion happens only after mState is updated.
            SCREEN_STATE stateToSetAfter = SCREEN_STATE.None;
            switch (newState) {
                // The hero plays "goIdle", and its end leads to ReadyForScreen. The coffee machine
                // is synchronised first.
                case SCREEN_STATE.WalkIn:
                    ShowONGoingAnimation();

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("goIdle");


                    // If a cup is held, the machine's "take" or "take2" sequence runs at 500 fps.
                    // The machine shows its emptied look almost at once, and its stop handler then
                    // drops back to 25 fps.
                    bool bHaveCup = CheckIfHeroHasCup();

                    mCoffeeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    if (bHaveCup) {
                        if (Singleton<GameManager>.Instance.screen5State.LoveIsActivatedInMachine) {
                            mCoffeeGAFMovieClip.settings.targetFPS = 500;
                            mCoffeeGAFMovieClip.setSequence("take2");
                        } else {
                            mCoffeeGAFMovieClip.settings.targetFPS = 500;
                            mCoffeeGAFMovieClip.setSequence("take");
                        }
                    }
                    UpdateCoffeeMachineButtons();

                    break;

                // The first-visit intro: the elevator door opens and the light clip plays. The
                // light's stop handler then moves on to OutOfElevator.
                case SCREEN_STATE.Start:
                    mElevatorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mElevatorGAFMovieClip.setSequence("door_open");

                    mLightGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mLightGAFMovieClip.play();

                    // Plays the Animator state "Screen5DownAnimation" on this object.
                    GetComponent<Animator>().Play("Screen5DownAnimation");

                    ShowONGoingAnimation();
                    break;

                // The elevator plays "hero_out", and its handler then closes the door. The hero
                // appears and plays "elevator_out", whose end leads to ReadyForScreen.
                case SCREEN_STATE.OutOfElevator:

                    ShowONGoingAnimation();

                    mElevatorGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mElevatorGAFMovieClip.setSequence("hero_out");

                    mHeroGAFMovieClip.gameObject.SetActive(true);

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("elevator_out");

                    break;

                // The hub state. It hides the locker, destroys the elevator on the first pass,
                // shows the hotspots that still apply, and runs at most one pending action.
                case SCREEN_STATE.ReadyForScreen:
                    mLockerGAFMovieClip.gameObject.SetActive(false);

                    if (mElevatorGAFMovieClip != null) {
                        Destroy(mElevatorGAFMovieClip.gameObject);
                        mElevatorGAFMovieClip = null;
                    }

                    mHeroGAFMovieClip.gameObject.SetActive(true);

                    mUICoffeePositionImage.SetActive(true);
                    // Each hotspot reflects saved progress. For example, the picture-code hotspot
                    // is shown only when PicIsDown is true and TookPepper2 is false, so it appears
                    // after the picture is taken down and disappears once the safe is emptied.
                    mUILightImage.SetActive(Singleton<GameManager>.Instance.screen5State.TookLight == false);

                    mUIFlyPositionImage.SetActive(Singleton<GameManager>.Instance.screen5State.WonFlyGame == false);

                    mUIPictureGamePositionImage.SetActive(Singleton<GameManager>.Instance.screen5State.TookPepper2 == false);

                    mUIPicCodePositionImage.SetActive((Singleton<GameManager>.Instance.screen5State.PicIsDown == true) &&
                        (Singleton<GameManager>.Instance.screen5State.TookPepper2 == false));

                    mUIGoLeftScreenImage.SetActive(true);

                    // Only the first pending flag, in this order, is consumed and cleared. Any
                    // others stay set.
                    if (mStateWaitingToGoLeft) {
                        mStateWaitingToGoLeft = false;
                        stateToSetAfter = SCREEN_STATE.GoToLeftScreen;
                    } else if (mStateWaitingToShowPicCode) {
                        mStateWaitingToShowPicCode = false;
                        stateToSetAfter = SCREEN_STATE.ShowPicCode;

                    } else if (mStateWaitingToTakeFly) {
                        mStateWaitingToTakeFly = false;
                        stateToSetAfter = SCREEN_STATE.TakeFly;

                    } else if (mStateWaitingToTakeLight) {
                        mStateWaitingToTakeLight = false;
                        stateToSetAfter = SCREEN_STATE.TakeLight;

                    } else if (mStateWaitingPicture) {
                        mStateWaitingPicture = false;
                        if (Singleton<GameManager>.Instance.screen5State.WonPictureGame) {
                            if (Singleton<GameManager>.Instance.screen5State.PicIsDown) {
                                stateToSetAfter = SCREEN_STATE.ShowLocker;
                            } else {
                                stateToSetAfter = SCREEN_STATE.TakePic;
                            }
                        } else {
                            stateToSetAfter = SCREEN_STATE.StartPictureGame;
                        }
                    }

                    HideOnGoingAnimation();

                    break;

                // The hero and the lamp both play "takeLight". The item and TookLight are granted
                // in the hero's stop handler.
                case SCREEN_STATE.TakeLight:

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("takeLight");

                    mLampGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mLampGAFMovieClip.setSequence("takeLight");

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_takeLight);

                    ShowONGoingAnimation();

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__TAKE_LIGHT_BOLB, 0);

                    break;

                // With the bird head, the hero plays "fly", which leads into the fly game. Without
                // it, "takeFly" just returns to ReadyForScreen.
                case SCREEN_STATE.TakeFly:
                    if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Birdhead) == true) {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("fly");

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_fly);
                    } else {

                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("takeFly");

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_takeFly);
                    }

                    ShowONGoingAnimation();

                    break;

                // Starts the in-animation. PictureInAnimationFinished later switches to
                // PlayPictureGame, and the tiles only become clickable there.
                case SCREEN_STATE.StartPictureGame:
                    GetComponent<Animator>().Play("Screen5PictureInAnimation", 0, 0);

                    mGameButtonsCanvas.SetActive(true);

                    // Resets every tile to its starting symbol, so an unfinished attempt is lost
                    // when the puzzle is closed.
                    for (int i = 0; i < mUIGameButtonsImage.Length; i++) {
                        mGameButtonStates[i] = i;
                        mUIButtonsImage[i].sprite = mSymbolsSprite[i];
                    }

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_up_down);

                    TurnOffAllMarks();
                    break;

                // Shows the six tiles and the close button. Tiles then reach PlayButton through
                // OnUIPress.
                case SCREEN_STATE.PlayPictureGame:

                    SetBinocularHintActive(false);
                    SetPicHintActive(false);

                    for (int i = 0; i < mUIGameButtonsImage.Length; i++) {
                        mUIGameButtonsImage[i].SetActive(true);
                    }
                    mUIGameButtonCloseImage.SetActive(true);

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__PIC_RIDDLE_OPEN, 0);
                    Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
                    break;

                // Hides the tiles so no further moves are possible, shows the finished image, and
                // swaps the wall picture to "mona0002". WinMonaGameDelay closes the puzzle two
                // seconds later.
                case SCREEN_STATE.WinPictureGame:

                    for (int i = 0; i < mUIGameButtonsImage.Length; i++) {
                        mUIGameButtonsImage[i].SetActive(false);
                    }
                    mFinalMonaSolutionImage.SetActive(true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_finish);
                    mMonaPicture.sprite = Resources.Load<Sprite>("mona0002");

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__WIN_PIC_GAME, 0);

                    StartCoroutine(WinMonaGameDelay());

                    ShowHintsBlinkIn(10f);

                    break;

                // PictureOutAnimationFinished later hides the canvas and returns to
                // ReadyForScreen.
                case SCREEN_STATE.ClosePictureGame:
                    GetComponent<Animator>().Play("Screen5PictureOutAnimation", 0, 0);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_up_down);

                    Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);

                    // The rate-us check runs only on a close after winning, not after an early
                    // close.
                    if (Singleton<GameManager>.Instance.screen5State.WonPictureGame) {
                        RateUsCanvasScript.ShowRateUsDialogIfNeeded();
                    }

                    break;

                // PicIsDown is set when the animation starts, not when it ends. The hero's
                // "takePic" handler shows the picture again with a new sprite.
                case SCREEN_STATE.TakePic:

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("takePic");

                    mMonaPicture.gameObject.SetActive(false);


                    Singleton<GameManager>.Instance.screen5State.PicIsDown = true;

                    ShowONGoingAnimation();

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__PIC_REMOVE, 0);

                    break;

                // Creates a new PicCodeCanvas instance from Resources on each entry and keeps its
                // script for ClosePicCode.
                case SCREEN_STATE.ShowPicCode:
                    GameObject picCodeCanvasGameObj = Instantiate(Resources.Load("PicCodeCanvas", typeof(GameObject))) as GameObject;
                    mPicCodeScript = picCodeCanvasGameObj.GetComponent<PicCodeCanvasScript>();

                    TurnOffAllMarks();

                    mUIPictureCloseImage.SetActive(true);

                    // Records that the back of the picture was viewed.
                    Singleton<GameManager>.Instance.screen5State.ClickedOnPictureBack = true;


                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__SHOW_PIC_RIDDLE, 0);

                    SetBinocularHintActive(false);
                    SetPicHintActive(false);
                    Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_pic_code_up);
                    break;

                // Requires the mPicCodeScript kept by ShowPicCode. Only the close image shown in
                // ShowPicCode leads here, and the reference is dropped after HidePicCode.
                case SCREEN_STATE.ClosePicCode:
                    ShowONGoingAnimation();

                    mUIPictureCloseImage.SetActive(false);

                    mPicCodeScript.HidePicCode();
                    mPicCodeScript = null;

                    Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_pic_code_down);

                    stateToSetAfter = SCREEN_STATE.ReadyForScreen;
                    break;

                // The hero walks to the machine, and the end of "goCoffee" leads to
                // NearCoffeeTable.
                case SCREEN_STATE.GoToCoffee:
                    ShowONGoingAnimation();

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("goCoffee");

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_goCoffee);
                    break;

                // Sets up the controls at the machine. While a cup is held, the coffee hotspot
                // stays available so the cup can be put in. Otherwise the pepper, fire, love and
                // take-cup controls are set from what is ready.
                case SCREEN_STATE.NearCoffeeTable:

                    if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_EmptyCup) ||
                        Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup) ||
                        Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup)) {
                        mUICoffeePositionImage.SetActive(true);
                    } else {
                        mUIPepperPositionImage.SetActive(true);
                        // The fire and love buttons need no ready cup of their kind and no fire or
                        // love cup held. For example, with FireCupIsReadyInMachine true, fire is
                        // hidden and take-cup is shown.
                        mUICoffeeFireImage.SetActive(!Singleton<GameManager>.Instance.screen5State.FireCupIsReadyInMachine &&
                            !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup) &&
                            !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup));
                        mUICoffeeLoveImage.SetActive(!Singleton<GameManager>.Instance.screen5State.LoveCupIsReadyInMachine &&
                            !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup) &&
                            !Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup));
                        mUICoffeeTakeCupImage.SetActive(Singleton<GameManager>.Instance.screen5State.FireCupIsReadyInMachine ||
                            Singleton<GameManager>.Instance.screen5State.LoveCupIsReadyInMachine);
                    }


                    // The room hotspots use the same rules as in ReadyForScreen, so tapping one
                    // from here first walks back through BackFromCoffee.
                    mUILightImage.SetActive(Singleton<GameManager>.Instance.screen5State.TookLight == false);
                    mUIFlyPositionImage.SetActive(Singleton<GameManager>.Instance.screen5State.WonFlyGame == false);
                    mUIPictureGamePositionImage.SetActive(Singleton<GameManager>.Instance.screen5State.TookPepper2 == false);
                    mUIPicCodePositionImage.SetActive((Singleton<GameManager>.Instance.screen5State.PicIsDown == true) &&
                        (Singleton<GameManager>.Instance.screen5State.TookPepper2 == false));
                    mUIGoLeftScreenImage.SetActive(true);

                    HideOnGoingAnimation();

                    break;

                // The machine gives pepper once. TookPepperFromMachine is set now, so later taps
                // play "noPepper".
                case SCREEN_STATE.TakePepper:

                    ShowONGoingAnimation();

                    if (Singleton<GameManager>.Instance.screen5State.TookPepperFromMachine == false) {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("takePepper");

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_takePepper);

                        Singleton<GameManager>.Instance.screen5State.TookPepperFromMachine = true;

                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__TOOK_PEPPER_FROM_TABLE, 0);
                    } else {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("noPepper");
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_noPepper);
                    }


                    break;

                // Raises the safe. The keypad is enabled now but becomes visible only when
                // "safeUp" ends and SafeIsUp runs.
                case SCREEN_STATE.ShowLocker:

                    mLockerGAFMovieClip.gameObject.SetActive(true);

                    mLockerGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mLockerGAFMovieClip.setSequence("safeUp");
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_safe_up);

                    // Input is accepted from here on, although the keypad is still hidden until
                    // SafeIsUp.
                    mLockerButtonsActive = true;

                    TurnOffAllMarks();

                    Singleton<GameManager>.Instance.screen5State.ClickedOnPicture = true;

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__SHOW_LOCKER, 0);

                    Singleton<ScreensManager>.Instance.SetBinocularHintActive(false);
                    Singleton<ScreensManager>.Instance.SetPicHintActive(false);
                    Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);

                    break;

                // The close image is shown together with the keypad.
                case SCREEN_STATE.SafeIsUp:

                    mUISafeCloseImage.SetActive(true);
                    mLockerGameObject.SetActive(true);

                    break;

                // Leaves the safe without opening it. It hides the clip and keypad, blocks input
                // and returns directly to ReadyForScreen without waiting for an animation.
                case SCREEN_STATE.CloseSafe:
                    ShowONGoingAnimation();

                    mLockerGAFMovieClip.gameObject.SetActive(false);

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_safe_Out);

                    mLockerGameObject.SetActive(false);
                    mUISafeCloseImage.SetActive(false);
                    mLockerButtonsActive = false;

                    stateToSetAfter = SCREEN_STATE.ReadyForScreen;

                    Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
                    break;

                // Reached from ShowSafeEffect after a correct code. The keypad is hidden and
                // "safe_open" plays, and its end leads to WaitingToTakeFireFromSafe.
                case SCREEN_STATE.SafeCodeOK:

                    mLockerGAFMovieClip.gameObject.SetActive(true);
                    mLockerGameObject.SetActive(false);

                    mLockerGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mLockerGAFMovieClip.setSequence("safe_open");
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_safe_open);

                    ShowONGoingAnimation();

                    Singleton<SocialServicesHelper>.Instance.MarkAchievment("YOUR_ACHIEVEMENT_ID_SAFE_CODE", 100.0);
                    break;

                // "fire_loop" repeats until the player taps take or close. Both of these lead to
                // SafeOut.
                case SCREEN_STATE.WaitingToTakeFireFromSafe:

                    mLockerGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mLockerGAFMovieClip.setSequence("fire_loop");

                    mUITakeFireFromSafeImage.SetActive(true);
                    mUISafeCloseImage.SetActive(true);

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__TAKE_PEPER_FROM_SAFE, 0);

                    HideOnGoingAnimation();

                    Singleton<ScreensManager>.Instance.SetBinocularHintActive(false);
                    Singleton<ScreensManager>.Instance.SetPicHintActive(false);

                    break;

                // Gives Pepper2 and sets TookPepper2. The locker's "safe_Out" end returns to
                // ReadyForScreen.
                case SCREEN_STATE.SafeOut:
                    ShowONGoingAnimation();

                    mLockerGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mLockerGAFMovieClip.setSequence("safe_Out");

                    mUITakeFireFromSafeImage.SetActive(false);
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_safe_Out);

                    Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_Pepper2);

                    if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Pepper)) {
                        Singleton<ItemsManager>.Instance.MoveItemToEnd(ItemsManager.GAME_ITEMS.S5_Pepper2);
                        Singleton<ItemsManager>.Instance.MoveItemToEnd(ItemsManager.GAME_ITEMS.S5_Pepper);
                    }

                    Singleton<GameManager>.Instance.screen5State.TookPepper2 = true;

                    Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
                    break;

                // Three outcomes. If fire is already active, a fire cup is brewed. If both peppers
                // are held, they are used up to activate fire. Otherwise the hero plays "no".
                case SCREEN_STATE.PushCoffeeFire:
                    ShowONGoingAnimation();

                    if (Singleton<GameManager>.Instance.screen5State.FireIsActivatedInMachine) {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("pushFire_1");

                        mCoffeeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mCoffeeGAFMovieClip.setSequence("pushFire_1");

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_pushFire);
                        // Brewing only marks the cup as ready in the machine. TakeCup turns it
                        // into an item.
                        Singleton<GameManager>.Instance.screen5State.FireCupIsReadyInMachine = true;

                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__MAKE_FIRE_COFFEE, 0);
                    } else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Pepper) &&
                        Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Pepper2)) {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("makeFire");

                        mCoffeeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mCoffeeGAFMovieClip.setSequence("makeFire");


                        // Both peppers are consumed, and FireIsActivatedInMachine is set at once,
                        // so the button sprite updates immediately.
                        Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_Pepper);
                        Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S5_Pepper2);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_makeFire);
                        Singleton<GameManager>.Instance.screen5State.FireIsActivatedInMachine = true;
                        UpdateCoffeeMachineButtons();

                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__ENABLE_FIRE_COFFEE, 0);
                    } else {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("no");
                    }
                    break;

                // Same structure as PushCoffeeFire, with candy and leaf as ingredients.
                // LoveIsActivatedInMachine is set later, in the hero's "makeLove" handler.
                case SCREEN_STATE.PushCoffeeLove:
                    ShowONGoingAnimation();

                    if (Singleton<GameManager>.Instance.screen5State.LoveIsActivatedInMachine) {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("pushLove");

                        mCoffeeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mCoffeeGAFMovieClip.setSequence("pushLove");

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_pushLove);

                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__MAKE_LOVE_COFFEE, 0);
                        Singleton<GameManager>.Instance.screen5State.LoveCupIsReadyInMachine = true;
                    } else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Candy) &&
                        Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Leaf)) {

                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("makeLove");

                        mCoffeeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mCoffeeGAFMovieClip.setSequence("makeLove");

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_makeLove);

                        // The candy and leaf are consumed here, even though activation is recorded
                        // only when the animation ends.
                        Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S6_Candy);
                        Singleton<ItemsManager>.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S6_Leaf);


                        SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__ENABLE_LOVE_COFFEE, 0);

                        Singleton<SocialServicesHelper>.Instance.MarkAchievment("YOUR_ACHIEVEMENT_ID_LOVE_COFFEE", 100.0);
                    } else {
                        mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mHeroGAFMovieClip.setSequence("no");
                    }
                    break;

                // The hero walks back, and the end of "coffeeToIdle" leads to ReadyForScreen,
                // where a pending waiting flag is consumed.
                case SCREEN_STATE.BackFromCoffee:
                    ShowONGoingAnimation();

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("coffeeToIdle");
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_goIdle);
                    break;

                // If both cups are ready, the love cup is given first. If neither is ready, the
                // animations still play but no item is added.
                case SCREEN_STATE.TakeCup:
                    ShowONGoingAnimation();

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("take");

                    mCoffeeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mCoffeeGAFMovieClip.setSequence("take");
                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_take);

                    if (Singleton<GameManager>.Instance.screen5State.LoveCupIsReadyInMachine) {
                        Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_LoveCup);
                        Singleton<GameManager>.Instance.screen5State.LoveCupIsReadyInMachine = false;
                    } else if (Singleton<GameManager>.Instance.screen5State.FireCupIsReadyInMachine) {
                        Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_FireCup);
                        Singleton<GameManager>.Instance.screen5State.FireCupIsReadyInMachine = false;
                    }

                    break;

                // Shows the fly game and raises the bird. The end of "up" leads to FlyGameStarted.
                case SCREEN_STATE.StartFlyGame:
                    ShowONGoingAnimation();

                    mFlyGame.SetActive(true);

                    mFlyGameBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mFlyGameBirdGAFMovieClip.setSequence("up");

                    Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_fly_game_up);

                    SendGameFlowEventWithCheck(AnalyticsUtils.FLOW__SCREEN5__START_FLY_GAME, 0);

                    Singleton<ScreensManager>.Instance.ShowHintButtons(false, false);
                    break;

                // The waiting state of the fly game, entered after "up" and after every missed
                // "try". The tap target is shown again each time because TryCatchFly turned all
                // marks off.
                case SCREEN_STATE.FlyGameStarted:
                    mFlyGameBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Loop;
                    mFlyGameBirdGAFMovieClip.setSequence("idle");

                    mUIFlyGamePositionImage.SetActive(true);

                    HideOnGoingAnimation();

                    // The looping ambience plays on the second sound channel until a catch calls
                    // StopSound2.
                    Singleton<AudioManager>.Instance.PlaySound2(AudioManager.Sound_s5_fly_game_ambiant, true, 0);

                    SetBinocularHintActive(false);
                    SetPicHintActive(false);
                    break;

                // A tap counts as a catch only in a frame window of the fly clip. For example,
                // frame 50 or frame 1 catches, and frame 3 misses.
                case SCREEN_STATE.TryCatchFly:
                    TurnOffAllMarks();
                    Debug.Log("Fly game frame: " + mFlyGameFlyGAFMovieClip.currentFrameNumber);

                    // Frames 49 and above, or 2 and below, catch.
                    if ((mFlyGameFlyGAFMovieClip.currentFrameNumber >= 49) ||
                        (mFlyGameFlyGAFMovieClip.currentFrameNumber <= 2)) {

                        mFlyGameBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mFlyGameBirdGAFMovieClip.setSequence("catch");

                        mFlyGameFlyGAFMovieClip.gameObject.SetActive(false);

                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_fly_game_catch);
                        Singleton<GameManager>.Instance.screen5State.WonFlyGame = true;

                        Singleton<AudioManager>.Instance.StopSound2();

                    } else {
                        mFlyGameBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                        mFlyGameBirdGAFMovieClip.setSequence("try");
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_fly_game_try);
                    }

                    break;

                // The end of "finish" leads to ShowHeroTakeFly.
                case SCREEN_STATE.EndFlyGame:
                    mFlyGameBirdGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mFlyGameBirdGAFMovieClip.setSequence("finish");

                    ShowONGoingAnimation();

                    Singleton<ScreensManager>.Instance.ShowHintButtons(true, true);
                    break;

                // Closes the fly game, hides the fly in the room and gives S5_Fly. The end of
                // "backIdleFly" returns to ReadyForScreen.
                case SCREEN_STATE.ShowHeroTakeFly:
                    ShowONGoingAnimation();

                    mFlyGame.SetActive(false);

                    mFlyGAFMovieClip.gameObject.SetActive(false);

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("backIdleFly");

                    Singleton<ItemsManager>.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_Fly);
                    break;

                // Reports the screen as finished. Later navigation is handled outside this class.
                case SCREEN_STATE.GoToLeftScreen:
                    ShowONGoingAnimation();

                    SendScreenFinishedEvent(false, -1);

                    break;

                // The hero's "putCup" handler removes the cup and returns to NearCoffeeTable.
                case SCREEN_STATE.PutCupInMachine:
                    ShowONGoingAnimation();

                    mHeroGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mHeroGAFMovieClip.setSequence("putCup");

                    mCoffeeGAFMovieClip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.None;
                    mCoffeeGAFMovieClip.setSequence("putCup_1");
                    break;
            }

            // The state is assigned only after the switch. Code inside a case that reads mState
            // still sees the previous state.
            mState = newState;

            CheckPicHintActivation();
            CheckBHintActivation();

            //If requested to put another state then state for each activation
            if (stateToSetAfter != SCREEN_STATE.None) {
                // Chains at most one follow-up per call. The follow-up's own setup may chain
                // again, as ClosePicCode into ReadyForScreen into a pending action does.
                SetState(stateToSetAfter);
            }
        }
    }

    /// <summary>
    /// Maps a tapped object to a state change. Most room hotspots first check for NearCoffeeTable.
    /// From there, they set a waiting flag and walk back, and ReadyForScreen performs the action
    /// after the walk.
    /// </summary>
    public override void OnUIPress(GameObject UIObject)
    {
        if (UIObject.Equals(mUILightImage)) {
            if (mState == SCREEN_STATE.NearCoffeeTable) {
                mStateWaitingToTakeLight = true;
                SetState(SCREEN_STATE.BackFromCoffee);
            } else {
                SetState(SCREEN_STATE.TakeLight);
            }
        } else if (UIObject.Equals(mUIFlyPositionImage)) {
            if (mState == SCREEN_STATE.NearCoffeeTable) {
                mStateWaitingToTakeFly = true;
                SetState(SCREEN_STATE.BackFromCoffee);
            } else {
                SetState(SCREEN_STATE.TakeFly);
            }
        } else if (UIObject.Equals(mUIPictureGamePositionImage)) {
            if (mState == SCREEN_STATE.NearCoffeeTable) {
                mStateWaitingPicture = true;
                SetState(SCREEN_STATE.BackFromCoffee);
            } else {
                // The picture hotspot advances through three stages: solve the puzzle, take the
                // picture down, then open the locker.
                if (Singleton<GameManager>.Instance.screen5State.WonPictureGame) {
                    if (Singleton<GameManager>.Instance.screen5State.PicIsDown) {
                        SetState(SCREEN_STATE.ShowLocker);
                    } else {
                        SetState(SCREEN_STATE.TakePic);
                    }
                } else {
                    SetState(SCREEN_STATE.StartPictureGame);
                }
            }

        } else if (UIObject.Equals(mUIGameButtonCloseImage)) {
            SetState(SCREEN_STATE.ClosePictureGame);
        } else if (UIObject.Equals(mUIPicCodePositionImage)) {
            if (mState == SCREEN_STATE.NearCoffeeTable) {
                mStateWaitingToShowPicCode = true;
                SetState(SCREEN_STATE.BackFromCoffee);
            } else {
                SetState(SCREEN_STATE.ShowPicCode);
            }
        } else if (UIObject.Equals(mUIPictureCloseImage)) {
            SetState(SCREEN_STATE.ClosePicCode);
        } else if (UIObject.Equals(mUICoffeePositionImage)) {
            // At the machine, tapping the coffee hotspot puts a cup in; anywhere else, it walks
            // the hero to the machine.
            if (mState == SCREEN_STATE.NearCoffeeTable) {
                SetState(SCREEN_STATE.PutCupInMachine);
            } else {
                SetState(SCREEN_STATE.GoToCoffee);
            }
        } else if (UIObject.Equals(mUIPepperPositionImage)) {
            SetState(SCREEN_STATE.TakePepper);
        } else if (UIObject.Equals(mUISafeCloseImage)) {
            // Closing while the pepper is waiting in the open safe also takes it. Closing earlier
            // just lowers the safe.
            if (mState == SCREEN_STATE.WaitingToTakeFireFromSafe) {
                SetState(SCREEN_STATE.SafeOut);
            } else {
                SetState(SCREEN_STATE.CloseSafe);
            }
        } else if (UIObject.Equals(mUITakeFireFromSafeImage)) {
            SetState(SCREEN_STATE.SafeOut);
        } else if (UIObject.Equals(mUICoffeeFireImage)) {
            SetState(SCREEN_STATE.PushCoffeeFire);
        } else if (UIObject.Equals(mUICoffeeLoveImage)) {
            SetState(SCREEN_STATE.PushCoffeeLove);
        } else if (UIObject.Equals(mUICoffeeTakeCupImage)) {
            SetState(SCREEN_STATE.TakeCup);
        } else if (UIObject.Equals(mUIFlyGamePositionImage)) {
            SetState(SCREEN_STATE.TryCatchFly);
        } else if (UIObject.Equals(mUIGoLeftScreenImage)) {

            // The selfie image is turned off before leaving, whether or not a walk-back is needed
            // first.
            Singleton<ScreensManager>.Instance.EnableSelfieImage(false);

            if (mState == SCREEN_STATE.NearCoffeeTable) {
                mStateWaitingToGoLeft = true;
                SetState(SCREEN_STATE.BackFromCoffee);
            } else {
                SetState(SCREEN_STATE.GoToLeftScreen);
            }
        } else {
            // Any other object is checked against the puzzle tiles. A tap that matches nothing is
            // ignored.
            for (int i = 0; i < mUIGameButtonsImage.Length; i++) {
                if (UIObject.Equals(mUIGameButtonsImage[i])) {
                    PlayButton(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Moves a tile if one of its listed neighbours holds the gap (symbol 0), then checks for a
    /// win. For example, from { 0, 1, 2, 3, 4, 5 }, pressing tile 1 finds the gap in tile 0 (row 1
    /// is { 0, 3, -1 }), and the states become { 1, 0, 2, 3, 4, 5 }.
    /// </summary>
    private void PlayButton(int buttonIndex)
    {
        int zeroButtonIndex = -1;
        // The first neighbour holding the gap is used. The -1 padding is skipped.
        for (int i = 0; i < 3; i++) {
            int checkOptionIndex = PictureGameCheckOptions[buttonIndex, i];
            if (checkOptionIndex != -1 &&
                mGameButtonStates[checkOptionIndex] == 0) {
                zeroButtonIndex = checkOptionIndex;
                break;
            }
        }

        // If no neighbour holds the gap, the press changes nothing and plays no sound.
        if (zeroButtonIndex != -1) {
            int tempU = mGameButtonStates[zeroButtonIndex];
            mGameButtonStates[zeroButtonIndex] = mGameButtonStates[buttonIndex];
            mGameButtonStates[buttonIndex] = tempU;

            // Only the two swapped tiles get new sprites.
            mUIButtonsImage[buttonIndex].sprite = mSymbolsSprite[mGameButtonStates[buttonIndex]];
            mUIButtonsImage[zeroButtonIndex].sprite = mSymbolsSprite[mGameButtonStates[zeroButtonIndex]];

            Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s5_piece_move1);
        }

        // The win check runs on every press, even a press that moved nothing.
        bool win = true;
        for (int i = 0; i < mGameButtonStates.Length; i++) {
            if (mGameButtonStates[i] != mGameButtonWinStates[i]) {
                win = false;
                break;
            }
        }

        if (win) {
            Singleton<GameManager>.Instance.screen5State.WonPictureGame = true;

            SetState(SCREEN_STATE.WinPictureGame);
        }
    }

    /// <summary>
    /// The only way into PlayPictureGame. It must be called once the in-animation has ended, or the
    /// tiles stay hidden.
    /// </summary>
    public void PictureInAnimationFinished()
    {
        SetState(SCREEN_STATE.PlayPictureGame);
    }

    /// <summary>
    /// Hides the canvas and tiles only after the out-animation, and then returns to ReadyForScreen.
    /// </summary>
    public void PictureOutAnimationFinished()
    {
        mGameButtonsCanvas.SetActive(false);

        for (int i = 0; i < mUIGameButtonsImage.Length; i++) {
            mUIGameButtonsImage[i].SetActive(false);
        }
        mUIGameButtonCloseImage.SetActive(false);

        SetState(SCREEN_STATE.ReadyForScreen);
    }

    /// <summary>
    /// True if any of the three cup items is held.
    /// </summary>
    private bool CheckIfHeroHasCup()
    {
        return (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_EmptyCup) ||
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup) ||
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup));
    }

    /// <summary>
    /// Sets the machine's fire and love button sprites to on or off from the saved activation
    /// flags.
    /// </summary>
    private void UpdateCoffeeMachineButtons()
    {
        mCoffeeFireButton.sprite = Singleton<GameManager>.Instance.screen5State.FireIsActivatedInMachine ? mCoffeeFireOnSprite : mCoffeeFireOffSprite;
        mCoffeeLoveButton.sprite = Singleton<GameManager>.Instance.screen5State.LoveIsActivatedInMachine ? mCoffeeLoveOnSprite : mCoffeeLoveOffSprite;
    }

    /// <summary>
    /// Picks the first hint that applies, in puzzle order: light, picture, safe, coffee
    /// ingredients, then the fly. The safe hint also needs screen6State.FirstTimeOnRoom to be
    /// false, and both coffee checks give the same hint.
    /// </summary>
    public override int GetPicHintIndex(bool activated)
    {
        int iResult = 0;
        if (Singleton<GameManager>.Instance.screen5State.TookLight == false) {
            iResult = HintsManager.SCREEN5__TAKE_LIGHT;
        } else if (Singleton<GameManager>.Instance.screen5State.PicIsDown == false) {
            iResult = HintsManager.SCREEN5__CLICK_PICTURE;
        } else if ((Singleton<GameManager>.Instance.screen5State.TookPepper2 == false) &&
            Singleton<GameManager>.Instance.screen6State.FirstTimeOnRoom == false) {
            iResult = HintsManager.SCREEN5__SOLVE_SAFE_CODE;
        } else 
        if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Pepper) &&
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Pepper2) &&
            (Singleton<GameManager>.Instance.screen5State.FireIsActivatedInMachine == false)) {
            iResult = HintsManager.SCREEN5__REMEMBER_COFFEE_MACHINE;
        } else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Leaf) &&
            Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Candy) &&
            (Singleton<GameManager>.Instance.screen5State.LoveIsActivatedInMachine == false)) {
            iResult = HintsManager.SCREEN5__REMEMBER_COFFEE_MACHINE;
        } else if (Singleton<ItemsManager>.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Birdhead) &&
            (Singleton<GameManager>.Instance.screen5State.WonFlyGame == false)) {
            iResult = HintsManager.SCREEN5__NEED_FLY;
        }

        // 0 when none of the conditions apply.
        return iResult;

    }
}
