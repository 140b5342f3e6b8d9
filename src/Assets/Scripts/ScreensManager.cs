/*
 * Drives a game built from 51 numbered screens spread across 21 Unity scenes: it starts the
 * services once, then moves the player from screen to screen behind an open/close transition
 * movie. A finished screen reports through OnScreenFinished, which records play time, saves and
 * plays the close sequence. When that sequence stops, SetScreen either activates the target screen
 * in the current scene or starts LoadNewScene for the scene that holds it. After a load, each
 * screen registers through ScreenInitFinished; once the per-scene count is reached,
 * PrepareNewScene picks the pending index and calls SetScreen again. The flags mBInitialized,
 * mDuringLoadingScene and mScreenIsPendingStart defer that step until both Initialize and the load
 * have finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine.SceneManagement;
using GAF;
using GAF.Assets;
using GAF.Core;
using System.Security.Cryptography;

public class ScreensManager : Singleton<ScreensManager>
{
  /// <summary>
  /// One slot per screen index 0–50. A slot holds the screen's GameObject only while its scene is
  /// loaded; ScreenInitFinished fills it and PrepareToUnloadScene clears it.
  /// </summary>
  private GameObject[] mScreens = new GameObject[51];
  public GAFBakedMovieClip mOpeningMovie;
  /// <summary>
  /// True from the moment a screen has started until OnScreenFinished. While it is true, the
  /// movie's stop callback does not switch screens.
  /// </summary>
  private bool mDuringScreen;
  /// <summary>
  /// -1 means no screen is active, as at startup and during a scene load; SetScreen only
  /// deactivates the old screen when this is not -1.
  /// </summary>
  public int currentScreen = -1;
  private bool mBInitialized;
  private int mNextScreenIndex;
  /// <summary>
  /// This and mGameWasSaved hold the arguments of the last OnScreenFinished until the close
  /// sequence stops, then go to SetScreen; mGameWasSaved is passed as the checkpoint-animation
  /// flag.
  /// </summary>
  private bool mKeepBackgroundMusicNextScreenIndex;
  private bool mGameWasSaved;
  private bool mDuringLoadingScene;
  /// <summary>
  /// Number of screens that must call ScreenInitFinished before a scene starts, indexed by the
  /// active scene's build index, so the entries follow the build order of the scenes. For example,
  /// an entry of 11 means eleven screens must register first.
  /// </summary>
  private int[] mNumOfScreensInSceneThatNeedToBeInitializedInScene = { 2, 2, 2, 2, 2, 7, 11, 3, 3, 2, 2, 3, 1, 1, 1, 1, 1, 1, 1, 1, 2 };
  public GameObject mGameMenuCanvas;
  public PauseMenuScript mGameMenuCanvasScript;
  private Animator mGameMenuCanvasAnimator;
  private GameObject mBadClickImage;
  private GameObject mGoodUICircleImage;
  /// <summary>
  /// Time.time at which the current screen started; OnScreenFinished subtracts it to add the
  /// screen's duration to the saved play time.
  /// </summary>
  private float mTotalScreenTimeCounter;
  private ScreenBaseScript mCurrentScreenScript;
  private GameObject mAllGameObject;
  /// <summary>
  /// Counts ScreenInitFinished calls since LoadNewScene last reset it to zero.
  /// </summary>
  private int mNumOfScreensInSceneThatAreInitialized;
  /// <summary>
  /// Screen to show after LoadNewScene completes; -1 makes PrepareNewScene fall back to the first
  /// screen of the active scene.
  /// </summary>
  private int mPendingScreenIndexToShowAfterSceneLoad = -1;
  /// <summary>
  /// Set when all screens of a scene registered before Initialize or the scene load had finished,
  /// so that one of those can call PrepareNewScene afterwards.
  /// </summary>
  private bool mScreenIsPendingStart;
  /// <summary>
  /// Only set in Initialize when the game starts outside Scene1; it makes SetScreen start that
  /// first screen after a one-second delay.
  /// </summary>
  private bool mFirstScreenInScene;
  private GameObject mNeedAndroidPermissionCanvas;

  protected ScreensManager() : base()
  {
  }

  /// <summary>
  /// Sets landscape orientation and proceeds only when write permission is granted: it removes the
  /// permission canvas and, on the first such call, sets the language, starts the managers and
  /// services and may show the privacy popup. Without the permission only log lines are written, so
  /// the setup needs another call once permission exists. If the scene's screens have already
  /// registered, it ends by calling PrepareNewScene.
  /// </summary>
  public void Initialize()
  {
    bool isWritePermissionOk = true;

    Screen.orientation = ScreenOrientation.Landscape;

    isWritePermissionOk = UniAndroidPermission.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE);
    Debug.Log("isWritePermissionOk: " + isWritePermissionOk);

    mNeedAndroidPermissionCanvas = GameObject.Find("NeedPermissionCanvas");
    if (!isWritePermissionOk)
    {
      Debug.Log("Asking for permission");
    }
    else
    {
      Debug.Log("ScreenManager - Initialize");

      if (mNeedAndroidPermissionCanvas != null)
      {
        GameObject.Destroy(mNeedAndroidPermissionCanvas);
        mNeedAndroidPermissionCanvas = null;
      }

      // Starting from any scene other than Scene1 makes the first screen start after a delay.
      if (SceneManager.GetActiveScene().name != "Scene1")
      {
        mFirstScreenInScene = true;
      }

      if (!mBInitialized)
      {
        bool showedPrivacyPopUp = false;
        mOpeningMovie = Instantiate(Resources.Load("open_close_baked", typeof(GameObject)) as GameObject).GetComponent<GAFBakedMovieClip>();
        mOpeningMovie.on_stop_play += OnOpeningMovieStop;


        string lang;
        // A language saved in preferences overrides the device language.
        if (PlayerPrefs.HasKey("selectedLanguage"))
        {
          lang = PlayerPrefs.GetString("selectedLanguage");
        }
        else
        {
          lang = Application.systemLanguage.ToString();
        }
        Debug.Log("Current language: " + lang);

        // The value ChineseSimplified is mapped to Chinese before LangScript.setLanguage receives
        // it.
        if (lang == "ChineseSimplified")
        {
          Debug.Log("Using regular Chinese translation");
          lang = "Chinese";
        }

        LangScript.setLanguage(lang);

        // GameManager is initialized before the services below because they, and this method, read
        // its playerData.
        Singleton<GameManager>.Instance.Initialize();

        Singleton<AnalyticsUtils>.Instance.Initialize();

        PlayGamesPlatform.Activate();
        // Play Games is activated either way, but sign-in is only attempted when the saved player
        // data asks for automatic sign-in.
        if (Singleton<GameManager>.Instance.playerData.general.autoSigninGoogle)
        {
          Singleton<SocialServicesHelper>.Instance.SignIn(false);
        }

        Singleton<FBUtils>.Instance.Initialize();
        Singleton<SupersonicUtils>.Instance.Initialize();
        Singleton<AudioManager>.Instance.Initialize();
        // isFirstTime is read here, before it is cleared further down, so the device-language
        // event and FirebaseUtils still see the first-run value.
        bool isFirstTime = Singleton<GameManager>.Instance.playerData.general.isFirstTime;
        if (isFirstTime)
        {
          Singleton<AnalyticsUtils>.Instance.SendDeviceLanguage(Application.systemLanguage.ToString());
        }
        // Subscribes before the services start; OnServerTransactionFinished unsubscribes itself,
        // so only the first such event is handled.
        Singleton<EventManagerScript>.Instance.StartListening("event__serverTransactionFinished", OnServerTransactionFinished);
        Singleton<FirebaseUtils>.Instance.Initialize(lang, isFirstTime);
        Singleton<MyIAPManager>.Instance.Initialize();

        // Clearing the flag and saving at once makes the first-run events and the A/B init event
        // fire on one launch only.
        if (Singleton<GameManager>.Instance.playerData.general.isFirstTime)
        {
          Singleton<GameManager>.Instance.playerData.general.isFirstTime = false;
          Singleton<GameManager>.Instance.SaveData();
          Singleton<AnalyticsUtils>.Instance.SendABTestingInit(Singleton<GameManager>.Instance.playerData.general.ABNumber);
        }

        // The privacy popup is created until agreement is stored; OnPrivacyPolicyClosed stores it
        // when the popup raises its closed event.
        if (!Singleton<GameManager>.Instance.playerData.general.privacyPolicyAgreed && !showedPrivacyPopUp)
        {
          Singleton<EventManagerScript>.Instance.StartListening("event_privacyPopupClosed", OnPrivacyPolicyClosed);
          Instantiate(Resources.Load("PrivacyPolicyCanvas", typeof(GameObject)) as GameObject);
        }

        // Outside Scene1 the menu canvas is created here; otherwise PrepareNewScene creates it the
        // first time a scene starts.
        if (SceneManager.GetActiveScene().name != "Scene1")
        { 
          Debug.Log("We are on scene (" + SceneManager.GetActiveScene().name + "), this is only for debug purpose!!!");
          mGameMenuCanvas = Instantiate(Resources.Load("GameMenuCanvas", typeof(GameObject)) as GameObject);
          mGameMenuCanvasScript = mGameMenuCanvas.GetComponent<PauseMenuScript>();
          mGameMenuCanvasAnimator = mGameMenuCanvas.GetComponent<Animator>();
        }
        mBInitialized = true;
        // Screens may have finished registering before Initialize did, in which case
        // ScreenInitFinished only set this flag, so the scene is started here.
        if (mScreenIsPendingStart)
        {
          PrepareNewScene();
        }
      }
    }
  }

  /// <summary>
  /// Unsubscribes and persists the agreement so the popup is not created again on later launches.
  /// </summary>
  private void OnPrivacyPolicyClosed(object obj)
  {
    Singleton<EventManagerScript>.Instance.StopListening("event_privacyPopupClosed", OnPrivacyPolicyClosed);
    Singleton<GameManager>.Instance.playerData.general.privacyPolicyAgreed = true;
    Singleton<GameManager>.Instance.SaveData();
  }

  /// <summary>
  /// True only when a screen script has been set and the current index is 8 or higher; before the
  /// first screen starts it returns false.
  /// </summary>
  public bool IsCurrentScreenAfterDLC()
  {
    if (mCurrentScreenScript != null)
    {
      return (currentScreen >= 8);
    }

    return false;
  }

  /// <summary>
  /// Handles the first server transaction result: if the saved player data marks the user as
  /// blocked, the blocking canvas is created and shown the stored message.
  /// </summary>
  private void OnServerTransactionFinished(object obj)
  {
    Singleton<EventManagerScript>.Instance.StopListening("event__serverTransactionFinished", OnServerTransactionFinished);
    if (Singleton<GameManager>.Instance.playerData.blockUser.blockUser)
    {
      Debug.Log("Blocking user with reason: " + Singleton<GameManager>.Instance.playerData.blockUser.blockMessage);
      GameObject blockUserObject = Instantiate(Resources.Load("BlockUserCanvas", typeof(GameObject)) as GameObject);
      BlockUserCanvasScript blockUserCanvasScript = blockUserObject.GetComponent<BlockUserCanvasScript>();
      blockUserCanvasScript.SetMessage(Singleton<GameManager>.Instance.playerData.blockUser.blockMessage);
    }
  }

  /// <summary>
  /// Callback for the transition movie stopping. Only the end of the close sequence, while no
  /// screen is running, moves on to the screen chosen in OnScreenFinished; stopping the open
  /// sequence does nothing here.
  /// </summary>
  private void OnOpeningMovieStop(GAFInternal.Core.IGAFMovieClip movieClip)
  {
    string sequenceName = movieClip.sequenceIndexToName(movieClip.getCurrentSequenceIndex());
    if (!mDuringScreen)
    {
      if (sequenceName == "close")
      {
        SetScreen(mNextScreenIndex, mKeepBackgroundMusicNextScreenIndex, mGameWasSaved);
      }
    }
  }

  /// <summary>
  /// Called by each screen once it has set itself up after its scene loads. It stores the screen
  /// under its index; when the count equals the table entry for the active build index, it starts
  /// the scene at once. If Initialize has not run or the load is still finishing, it leaves the
  /// start to them through mScreenIsPendingStart. Example: with an entry of 3, the third call
  /// starts the scene.
  /// </summary>
  public void ScreenInitFinished(int screenIndex, GameObject screenGameObject)
  {
    mNumOfScreensInSceneThatAreInitialized++;
    mScreens[screenIndex] = screenGameObject;
    int activeSceneIndex = SceneManager.GetActiveScene().buildIndex;
    int totalScreensInCurrentScene = mNumOfScreensInSceneThatNeedToBeInitializedInScene[activeSceneIndex];

    Debug.Log("screens inited: " + mNumOfScreensInSceneThatAreInitialized + " out of " + totalScreensInCurrentScene);

    if (mNumOfScreensInSceneThatAreInitialized == totalScreensInCurrentScene)
    {
      Debug.Log("All screens are initialized (" + mNumOfScreensInSceneThatAreInitialized + "), preparing new scene");

      if (!mBInitialized || mDuringLoadingScene)
      {
        mScreenIsPendingStart = true;
        //wait for Initialize to finish
      }
      else
      {
        PrepareNewScene();
      }
    }
  }

  /// <summary>
  /// Ends the running screen: adds its duration to the saved play time, picks the next index, saves
  /// and plays the close sequence. The switch itself happens in OnOpeningMovieStop when that
  /// sequence stops.
  /// </summary>
  public void OnScreenFinished(bool needToSaveGame, int nextScreenIndex, bool keepBackgroundMusic)
  {
    float totalScreenTime = Time.time - mTotalScreenTimeCounter;
    Singleton<GameManager>.Instance.playerData.general.totalGameTimePlayed += totalScreenTime;
    // Rounds the total to two decimals, e.g. 12.3456 s becomes Round(1234.56) / 100 = 12.35 s.
    Singleton<GameManager>.Instance.playerData.general.totalGameTimePlayed = Mathf.Round(Singleton<GameManager>.Instance.playerData.general.totalGameTimePlayed * 100.0f) / 100.0f;

    Debug.Log("Screen " + (currentScreen + 1).ToString() + " finished, Total game play time: " + Singleton<GameManager>.Instance.playerData.general.totalGameTimePlayed + " sec ");
    CheckTotalGamePlayTime();

    EnableSelfieImage(false);

    // -1 means continue with the following screen, e.g. finishing screen 5 with -1 leads to screen
    // 6.
    if (nextScreenIndex != -1)
    {
      mNextScreenIndex = nextScreenIndex;
    }
    else
    {
      mNextScreenIndex = currentScreen + 1;
    }

    // lastScreenPlayed stores the next screen, so a saved game resumes at the screen being
    // entered; SaveData runs either way so the play time is kept.
    if (needToSaveGame)
    {
      Singleton<GameManager>.Instance.playerData.general.lastScreenPlayed = mNextScreenIndex;
    }

    Singleton<GameManager>.Instance.SaveData();

    mKeepBackgroundMusicNextScreenIndex = keepBackgroundMusic;
    mGameWasSaved = needToSaveGame;
    // Clearing mDuringScreen before playing close lets OnOpeningMovieStop act when that sequence
    // ends.
    mDuringScreen = false;
    mOpeningMovie.setSequence("close", true);
  }

  /// <summary>
  /// Detaches the manager from the screen's finish event before destroying it; a null slot is
  /// skipped.
  /// </summary>
  private void UnloadScreen(GameObject screen)
  {
    if (screen != null)
    {
      Debug.Log("Unloading screen: " + screen.name);
      ScreenBaseScript screenBaseScript = screen.GetComponent<ScreenBaseScript>();

      if (screenBaseScript != null)
      {
        screenBaseScript.on_screen_finish -= OnScreenFinished;
      }
      GameObject.Destroy(screen);
    }
  }

  /// <summary>
  /// Destroys every screen of the active scene and clears their slots before a new scene replaces
  /// it. Each scene name maps to a fixed group of indices, e.g. Scene6 to 10–16 and Scene7 to
  /// 17–27.
  /// </summary>
  private void PrepareToUnloadScene()
  {
    if (SceneManager.GetActiveScene().name == "Scene1")
    {
      UnloadScreen(mScreens[0]);
      UnloadScreen(mScreens[1]);
      mScreens[0] = null;
      mScreens[1] = null;
    }

    if (SceneManager.GetActiveScene().name == "Scene2")
    {
      UnloadScreen(mScreens[2]);
      UnloadScreen(mScreens[3]);
      mScreens[2] = null;
      mScreens[3] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene3")
    {
      UnloadScreen(mScreens[4]);
      UnloadScreen(mScreens[5]);
      mScreens[4] = null;
      mScreens[5] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene4")
    {
      UnloadScreen(mScreens[6]);
      UnloadScreen(mScreens[7]);
      mScreens[6] = null;
      mScreens[7] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene5")
    {
      UnloadScreen(mScreens[8]);
      UnloadScreen(mScreens[9]);
      mScreens[8] = null;
      mScreens[9] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene6")
    {
      UnloadScreen(mScreens[10]);
      UnloadScreen(mScreens[11]);
      UnloadScreen(mScreens[12]);
      UnloadScreen(mScreens[13]);
      UnloadScreen(mScreens[14]);
      UnloadScreen(mScreens[15]);
      UnloadScreen(mScreens[16]);
      mScreens[10] = null;
      mScreens[11] = null;
      mScreens[12] = null;
      mScreens[13] = null;
      mScreens[14] = null;
      mScreens[15] = null;
      mScreens[16] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene7")
    {
      UnloadScreen(mScreens[17]);
      UnloadScreen(mScreens[18]);
      UnloadScreen(mScreens[19]);
      UnloadScreen(mScreens[20]);
      UnloadScreen(mScreens[21]);
      UnloadScreen(mScreens[22]);
      UnloadScreen(mScreens[23]);
      UnloadScreen(mScreens[24]);
      UnloadScreen(mScreens[25]);
      UnloadScreen(mScreens[26]);
      UnloadScreen(mScreens[27]);
      mScreens[17] = null;
      mScreens[18] = null;
      mScreens[19] = null;
      mScreens[20] = null;
      mScreens[21] = null;
      mScreens[22] = null;
      mScreens[23] = null;
      mScreens[24] = null;
      mScreens[25] = null;
      mScreens[26] = null;
      mScreens[27] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene8")
    {
      UnloadScreen(mScreens[28]);
      UnloadScreen(mScreens[29]);
      UnloadScreen(mScreens[30]);
      mScreens[28] = null;
      mScreens[29] = null;
      mScreens[30] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene9")
    {
      UnloadScreen(mScreens[31]);
      UnloadScreen(mScreens[32]);
      UnloadScreen(mScreens[33]);
      mScreens[31] = null;
      mScreens[32] = null;
      mScreens[33] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene10")
    {
      UnloadScreen(mScreens[34]);
      UnloadScreen(mScreens[35]);
      mScreens[34] = null;
      mScreens[35] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene11")
    {
      UnloadScreen(mScreens[36]);
      UnloadScreen(mScreens[37]);
      UnloadScreen(mScreens[38]);
      mScreens[36] = null;
      mScreens[37] = null;
      mScreens[38] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene12")
    {
      UnloadScreen(mScreens[39]);
      UnloadScreen(mScreens[40]);
      mScreens[39] = null;
      mScreens[40] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene13")
    {
      UnloadScreen(mScreens[41]);
      mScreens[41] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene14")
    {
      UnloadScreen(mScreens[42]);
      mScreens[42] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene15")
    {
      UnloadScreen(mScreens[43]);
      mScreens[43] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene16")
    {
      UnloadScreen(mScreens[44]);
      mScreens[44] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene17")
    {
      UnloadScreen(mScreens[45]);
      mScreens[45] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene18")
    {
      UnloadScreen(mScreens[46]);
      mScreens[46] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene19")
    {
      UnloadScreen(mScreens[47]);
      mScreens[47] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene20")
    {
      UnloadScreen(mScreens[48]);
      mScreens[48] = null;
    }
    if (SceneManager.GetActiveScene().name == "Scene21")
    {
      UnloadScreen(mScreens[49]);
      UnloadScreen(mScreens[50]);
      mScreens[49] = null;
      mScreens[50] = null;
    }
  }

  /// <summary>
  /// Switches to a screen by index. The previous screen is notified and hidden first. If the target
  /// lives in another scene, a load starts and the method returns; it is called again through
  /// PrepareNewScene once that scene's screens have registered. Otherwise audio is prepared, the
  /// screen is activated and started, and the transition opens.
  /// </summary>
  public void SetScreen(int newScreenindex, bool keepBackgroundMusicNextScreenIndex = false, bool needToShowCheckpointAnimation = false)
  {
    Debug.Log("Screen changed from: " + currentScreen + " to: " + newScreenindex);
    System.GC.Collect();
    ShowOnGoingAnimation();

    // During a scene load currentScreen is -1, so the second call after the load skips this step
    // and also skips the music stop below.
    if (currentScreen != -1)
    {
      ScreenBaseScript screenScript = mScreens[currentScreen].GetComponent<ScreenBaseScript>();
      screenScript.OnPrepareToCloseScreen();
      mScreens[currentScreen].SetActive(false);
    }

    // Each block maps an index range to its scene. For example, index 20 falls in 17–27 and loads
    // Scene7 when another scene is active; when the scene is already active, the checks fall
    // through.
    if (newScreenindex == 0 || newScreenindex == 1)
    {
      if (SceneManager.GetActiveScene().name != "Scene1")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene1"));
        return;
      }
    }

    if (newScreenindex == 2 || newScreenindex == 3)
    {
      if (SceneManager.GetActiveScene().name != "Scene2")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene2"));
        return;
      }
    }

    if (newScreenindex == 4 || newScreenindex == 5)
    {
      if (SceneManager.GetActiveScene().name != "Scene3")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene3"));
        return;
      }
    }

    if (newScreenindex == 6 || newScreenindex == 7)
    {
      if (SceneManager.GetActiveScene().name != "Scene4")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene4"));
        return;
      }
    }

    if (newScreenindex == 8 || newScreenindex == 9)
    {
      if (SceneManager.GetActiveScene().name != "Scene5")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene5"));
        return;
      }
    }

    if (newScreenindex >= 10 && newScreenindex <= 16)
    {
      if (SceneManager.GetActiveScene().name != "Scene6")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene6"));
        return;
      }
    }

    if (newScreenindex >= 17 && newScreenindex <= 27)
    {
      if (SceneManager.GetActiveScene().name != "Scene7")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene7"));
        return;
      }
    }

    if (newScreenindex >= 28 && newScreenindex <= 30)
    {
      if (SceneManager.GetActiveScene().name != "Scene8")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene8"));
        return;
      }
    }

    if (newScreenindex >= 31 && newScreenindex <= 33)
    {
      if (SceneManager.GetActiveScene().name != "Scene9")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene9"));
        return;
      }
    }

    if (newScreenindex >= 34 && newScreenindex <= 35)
    {
      if (SceneManager.GetActiveScene().name != "Scene10")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene10"));
        return;
      }
    }

    if (newScreenindex >= 36 && newScreenindex <= 37)
    {
      if (SceneManager.GetActiveScene().name != "Scene11")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene11"));
        return;
      }
    }

    if (newScreenindex >= 38 && newScreenindex <= 40)
    {
      if (SceneManager.GetActiveScene().name != "Scene12")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene12"));
        return;
      }
    }

    if (newScreenindex >= 41 && newScreenindex <= 41)
    {
      if (SceneManager.GetActiveScene().name != "Scene13")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene13"));
        return;
      }
    }

    if (newScreenindex >= 42 && newScreenindex <= 42)
    {
      if (SceneManager.GetActiveScene().name != "Scene14")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene14"));
        return;
      }
    }

    if (newScreenindex >= 43 && newScreenindex <= 43)
    {
      if (SceneManager.GetActiveScene().name != "Scene15")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene15"));
        return;
      }
    }

    if (newScreenindex >= 44 && newScreenindex <= 44)
    {
      if (SceneManager.GetActiveScene().name != "Scene16")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene16"));
        return;
      }
    }

    if (newScreenindex >= 45 && newScreenindex <= 45)
    {
      if (SceneManager.GetActiveScene().name != "Scene17")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene17"));
        return;
      }
    }

    if (newScreenindex >= 46 && newScreenindex <= 46)
    {
      if (SceneManager.GetActiveScene().name != "Scene18")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene18"));
        return;
      }
    }

    if (newScreenindex >= 47 && newScreenindex <= 47)
    {
      if (SceneManager.GetActiveScene().name != "Scene19")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene19"));
        return;
      }
    }

    if (newScreenindex >= 48 && newScreenindex <= 48)
    {
      if (SceneManager.GetActiveScene().name != "Scene20")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene20"));
        return;
      }
    }

    if (newScreenindex >= 49 && newScreenindex <= 50)
    {
      if (SceneManager.GetActiveScene().name != "Scene21")
      {
        StartCoroutine(LoadNewScene(newScreenindex, "Scene21"));
        return;
      }
    }

    // Pipe audio is loaded for indices 10–27 and released at 9 and 28, the indices on either side
    // of that range.
    if ((newScreenindex >= 10) && (newScreenindex <= 27))
    {
      Singleton<AudioManager>.Instance.PreparePipesAudio();
    }
    else if ((newScreenindex == 9) || (newScreenindex == 28))
    {
      Singleton<AudioManager>.Instance.UnLoadPipesAudio();
    }

    // Background music keeps playing only when the caller asks for it, while other sounds always
    // stop when leaving a screen.
    if (currentScreen != -1)
    {
      if (!keepBackgroundMusicNextScreenIndex)
      {
        Singleton<AudioManager>.Instance.StopBackgroundMusic();
      }

      Singleton<AudioManager>.Instance.StopAllSound();
    }

    Singleton<AudioManager>.Instance.PrepareAudioForScreen(newScreenindex,keepBackgroundMusicNextScreenIndex);

    Debug.Log("Starting screen: " + newScreenindex);
    mTotalScreenTimeCounter = Time.time;

    SetPicHintActive(false);
    SetBinocularHintActive(false);

    // mAllGameObject is looked up in PrepareNewScene, so a scene must have gone through it before
    // this line resets the All object's position.
    mCurrentScreenScript = mScreens[newScreenindex].GetComponent<ScreenBaseScript>();
    mAllGameObject.transform.position = Vector2.zero;
    currentScreen = newScreenindex;
    mGameMenuCanvasScript.ShowWaitingImage(false);

    // The open sequence is selected with false here and again with true once StartScreen has run,
    // either right away or after the delay.
    mOpeningMovie.setSequence("open", false);
    mScreens[newScreenindex].SetActive(true);
    if (mFirstScreenInScene)
    {
      mFirstScreenInScene = false;
      StartCoroutine(StartScreenDelayed());
    }
    else
    {
      mCurrentScreenScript.StartScreen();

      HideOnGoingAnimation();
      mOpeningMovie.setSequence("open", true);
      mDuringScreen = true;
    }

    if (needToShowCheckpointAnimation)
    {
      ShowCheckpointAnimation();
    }

    // LoadNewScene disables the pause button; it is enabled again here in every scene except the
    // one with build index 0.
    if (SceneManager.GetActiveScene().buildIndex != 0)
    {
      mGameMenuCanvasScript.PauseButtonEnabled(true);
    }

    HandleThiefs(newScreenindex);
  }

  /// <summary>
  /// For users flagged as thieves, each screen change past screen 8 shows a video with a 3-in-12
  /// chance: Range(0, 12) yields 0–11 and only 0, 1 and 2 pass.
  /// </summary>
  private void HandleThiefs(int screenIndex)
  {
    if (Singleton<GameManager>.Instance.playerData.general.userIsAThief)
    {
      if (screenIndex > 8)
      {
        //multiple sums 0-11;
        int rnd = UnityEngine.Random.Range(0, 12);

        //25%
        if (rnd < 3)
        {
          Singleton<SupersonicUtils>.Instance.ShowVideo(Singleton<ScreensManager>.Instance.IsCurrentScreenAfterDLC());
        }
      }
    }
  }

  /// <summary>
  /// Waits one second before starting the first screen, then does the same steps as the immediate
  /// branch of SetScreen.
  /// </summary>
  IEnumerator StartScreenDelayed()
  {
    yield return new WaitForSeconds(1.0f);
    mCurrentScreenScript.StartScreen();

    HideOnGoingAnimation();
    mOpeningMovie.setSequence("open", true);
    mDuringScreen = true;
  }

  public void BlinkHints()
  {
    mGameMenuCanvasScript.BlinkHints();
  }

  /// <summary>
  /// Coroutine that replaces the active scene. Before loading, it destroys the old screens, records
  /// the target index, marks the load, disables pause and resets the registration count. The
  /// collected items are carried across: they are read and cleared before the load and added back
  /// after it.
  /// </summary>
  private IEnumerator LoadNewScene(int screenIndex, string sceneName)
  {
    PrepareToUnloadScene();
    mPendingScreenIndexToShowAfterSceneLoad = screenIndex;
    mDuringLoadingScene = true;
    // Setting -1 stops the next SetScreen from touching the destroyed screen.
    currentScreen = -1;
    mGameMenuCanvasScript.PauseButtonEnabled(false);

    mNumOfScreensInSceneThatAreInitialized = 0;

    DateTime loadingSceneStartTime = DateTime.Now;
    Debug.Log("Loading new scene: " + sceneName);

    Singleton<GameManager>.Instance.popupsManager.Clear();
    ItemsManager.GAME_ITEMS[] gameItems = Singleton<ItemsManager>.Instance.GetAllItems();
    Singleton<ItemsManager>.Instance.ClearItems();

    // Cleared before loading so that only registrations from the new scene can set it.
    mScreenIsPendingStart = false;
    mGameMenuCanvasScript.ShowWaitingImage(true, screenIndex);
    AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
    // Polls once per frame until the load is done. Screens of the new scene may register during
    // this wait, which is why ScreenInitFinished defers while mDuringLoadingScene is true.
    while (!asyncOperation.isDone)
    {
      yield return new WaitForEndOfFrame();
    }

    // loadingSceneTime.Seconds is only the seconds component of the span, not its total length.
    TimeSpan loadingSceneTime = DateTime.Now - loadingSceneStartTime;
    Debug.Log("Loading scene finished (" + loadingSceneTime.Seconds + " sec) . screenIndex: " + screenIndex + ", sceneName: " + sceneName);

    Singleton<ItemsManager>.Instance.AddItems(gameItems);
    mDuringLoadingScene = false;

    //all screens within the current scene must call "ScreenInitFinished" to continue
    if (mScreenIsPendingStart)
    {
      PrepareNewScene();
    }
  }

  /// <summary>
  /// Starts the active scene: finds the All object, creates the menu canvas if none exists, shows
  /// the waiting animation and hands the chosen index to SetScreen. A pending index from
  /// LoadNewScene wins and is consumed; otherwise the scene's first screen is used, e.g. Scene7
  /// starts at 17, and an unlisted scene name gives 0.
  /// </summary>
  private void PrepareNewScene()
  {
    mAllGameObject = GameObject.Find("All");
    if (mGameMenuCanvas == null)
    {
      mGameMenuCanvas = Instantiate(Resources.Load("GameMenuCanvas", typeof(GameObject)) as GameObject);
      mGameMenuCanvasScript = mGameMenuCanvas.GetComponent<PauseMenuScript>();
      mGameMenuCanvasAnimator = mGameMenuCanvas.GetComponent<Animator>();
    }

    mGameMenuCanvasScript.ShowHintButtons(false, false);
    ShowOnGoingAnimation();

    int screenIndex = 0;
    if (mPendingScreenIndexToShowAfterSceneLoad != -1)
    {
      screenIndex = mPendingScreenIndexToShowAfterSceneLoad;
      mPendingScreenIndexToShowAfterSceneLoad = -1;

    }
    else
    {
      if (SceneManager.GetActiveScene().name == "Scene1")
      {
        screenIndex = 0;
      }
      if (SceneManager.GetActiveScene().name == "Scene2")
      {
        screenIndex = 2;
      }
      if (SceneManager.GetActiveScene().name == "Scene3")
      {
        screenIndex = 4;
      }
      if (SceneManager.GetActiveScene().name == "Scene4")
      {
        screenIndex = 6;
      }
      if (SceneManager.GetActiveScene().name == "Scene5")
      {
        screenIndex = 8;
      }
      if (SceneManager.GetActiveScene().name == "Scene6")
      {
        screenIndex = 10;
      }
      if (SceneManager.GetActiveScene().name == "Scene7")
      {
        screenIndex = 17;
      }
      if (SceneManager.GetActiveScene().name == "Scene8")
      {
        screenIndex = 28;
      }
      if (SceneManager.GetActiveScene().name == "Scene9")
      {
        screenIndex = 31;
      }
      if (SceneManager.GetActiveScene().name == "Scene10")
      {
        screenIndex = 34;
      }
      if (SceneManager.GetActiveScene().name == "Scene11")
      {
        screenIndex = 36;
      }
      if (SceneManager.GetActiveScene().name == "Scene12")
      {
        screenIndex = 38;
      }
      if (SceneManager.GetActiveScene().name == "Scene13")
      {
        screenIndex = 41;
      }
      if (SceneManager.GetActiveScene().name == "Scene14")
      {
        screenIndex = 42;
      }
      if (SceneManager.GetActiveScene().name == "Scene15")
      {
        screenIndex = 43;
      }
      if (SceneManager.GetActiveScene().name == "Scene16")
      {
        screenIndex = 44;
      }
      if (SceneManager.GetActiveScene().name == "Scene17")
      {
        screenIndex = 45;
      }
      if (SceneManager.GetActiveScene().name == "Scene18")
      {
        screenIndex = 46;
      }
      if (SceneManager.GetActiveScene().name == "Scene19")
      {
        screenIndex = 47;
      }
      if (SceneManager.GetActiveScene().name == "Scene20")
      {
        screenIndex = 48;
      }
      if (SceneManager.GetActiveScene().name == "Scene21")
      {
        screenIndex = 49;
      }
    }

    // mGameWasSaved from the last OnScreenFinished decides whether the checkpoint animation plays.
    SetScreen(screenIndex, mKeepBackgroundMusicNextScreenIndex, mGameWasSaved);
  }

  /// <summary>
  /// Clears game state, hint buttons and items, then ends the current screen with index 0 and no
  /// save, so the normal close-then-switch path leads to screen 0.
  /// </summary>
  public void GoToMainMenu()
  {
    Singleton<GameManager>.Instance.ClearAllStates();
    mGameMenuCanvasScript.SetPicHintActive(false);
    mGameMenuCanvasScript.SetBinocularHintActive(false);
    Singleton<ItemsManager>.Instance.ClearItems();

    OnScreenFinished(false, 0,false);
  }

  /// <summary>
  /// The on-going animations run on animator layer 0, click feedback on layer 1 and the checkpoint
  /// on layer 2, each restarted from normalized time 0.
  /// </summary>
  public void ShowOnGoingAnimation()
  {
    mGameMenuCanvasAnimator.Play("OnGoingShow", 0, 0.0f);
  }

  public void HideOnGoingAnimation()
  {
    mGameMenuCanvasAnimator.Play("OnGoingHide", 0, 0.0f);
  }

  /// <summary>
  /// The bad-click image is found by name on first use and cached, then moved to the click
  /// position.
  /// </summary>
  public void ShowBadUIClick(Vector3 position)
  {
    mGameMenuCanvasAnimator.Play("BadUIClickAnimation", 1, 0.0f);
    if (mBadClickImage == null)
    {
      mBadClickImage = GameObject.Find("BadClickImage");
    }
    mBadClickImage.transform.position = position;
  }

  public void ShowCheckpointAnimation()
  {
    mGameMenuCanvasAnimator.Play("CheckPointNoTextAnimation", 2, 0.0f);
  }

  public void ShowGoodIClick(Vector3 position)
  {
    if (mGoodUICircleImage == null)
    {
      mGoodUICircleImage = GameObject.Find("GoodUICircleImage");
    }
    mGameMenuCanvasAnimator.Play("GoodUIClickAnimation", 1, 0.0f);
    mGoodUICircleImage.transform.position = position;
  }

  /// <summary>
  /// Sends the minimum-play-time event once: the flag is set here and stored by the SaveData that
  /// follows in OnScreenFinished.
  /// </summary>
  private void CheckTotalGamePlayTime()
  {
    if (Singleton < GameManager >.Instance.playerData.general.totalGameTimePlayed > AppConfigurationScript.MIN_TIME_FOR_PLAY_FB_EVENT_IN_SEC && !Singleton<GameManager>.Instance.playerData.general.fbMinTimeEventSent)
    {
      Debug.Log("Sending min time for game play event to FB (" + AppConfigurationScript.MIN_TIME_FOR_PLAY_FB_EVENT_IN_SEC + ")");

      Singleton<GameManager>.Instance.playerData.general.fbMinTimeEventSent = true;
      Singleton<FBUtils>.Instance.SendUserPlayedMinTimeEvent(AppConfigurationScript.MIN_TIME_FOR_PLAY_FB_EVENT_IN_SEC);
    }
  }

  public void ShowHintsTutorial()
  {
    mGameMenuCanvasScript.OnShowHintsTutorial();
  }

  /// <summary>
  /// Asks the current screen for its picture hint. Indices at or above
  /// PIC_HINT_SELF_HANDLED_BASE_ID are handled by the screen itself and other non-zero ones by the
  /// menu canvas, while 0 does nothing; both handled cases are reported to analytics.
  /// </summary>
  public void OnPicHintPressed()
  {
    int picHindex = mCurrentScreenScript.GetPicHintIndex(true);
    if (picHindex >= HintsManager.PIC_HINT_SELF_HANDLED_BASE_ID)
    {
      mCurrentScreenScript.HandleSelfPicHint(picHindex);
      Singleton<AnalyticsUtils>.Instance.SendPicHIntActivated(mCurrentScreenScript.name, picHindex);
    }
    else if (picHindex != 0)
    {
      mGameMenuCanvasScript.ShowPicHint(mCurrentScreenScript.name, picHindex);
      Singleton<AnalyticsUtils>.Instance.SendPicHIntActivated(mCurrentScreenScript.name, picHindex);
    }
  }

  public void SetPicHintActive(bool isActive)
  {
    mGameMenuCanvasScript.SetPicHintActive(isActive);
  }

  public void ShowBinocularHint()
  {
    mCurrentScreenScript.ShowBinocularHint();
  }

  public void SetBinocularHintActive(bool isActive)
  {
    mGameMenuCanvasScript.SetBinocularHintActive(isActive);
  }

  public void ShowHintButtons(bool bShowBHint, bool bShowPicHint)
  {
    mGameMenuCanvasScript.ShowHintButtons(bShowBHint, bShowPicHint);
  }

  /// <summary>
  /// selfieIndex defaults to -1 and is passed on unchanged to the menu canvas script.
  /// </summary>
  public void EnableSelfieImage(bool bEnable, int selfieIndex=-1)
  {
    mGameMenuCanvasScript.EnableSelfieImage(bEnable, selfieIndex);
  }
}
