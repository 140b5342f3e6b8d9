using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Screen 42 of ScreensManager (Scene14, sounds in the "NumbersGame" folder): the numbers game behind
// Screen43's pool door.
//
// Rules:
// - The board is dark until the battery goes in: with ItemsManager's S43_Battery (picked up in Screen43),
//   a press on the battery slot (UI_41Battery) uses the item up and sets screen41State.baterryIsIn. Without the
//   battery the press does nothing. Once in, the battery stays in (a later visit starts at the game).
// - The board is a grid of GRID_SIZE x GRID_SIZE numbered cubes. Each level has a target number.
//   The player builds a chain of cubes, each one beside the one before it (left, right, up or down), no cube twice:
//     - a press on a cube when there is no chain starts one there (select);
//     - a press on a cube beside the chain's last cube adds it (add);
//     - a press on a cube of the chain takes it and every cube after it out of the chain (delete; unselect when
//       that empties the chain);
//     - a press on any other cube drops the chain and starts a new one there (select).
// - Chain cubes show their frame, and an arrow (angle 0 right, 90 up, 180 left, 270 down) to the next cube:
//   arrow type 1 while the chain's sum is at most the target, type 2 once it is over.
//   The target text shows "sum / target".
// - The level is solved as soon as a chain of two or more cubes sums exactly to the target: its frames blink
//   (the frame effect), the win sound plays, SendNumberGameLevelWinResult(level 1-based, seconds) is sent and
//   screen41State.currenLevel counts it (solved levels stay solved if the player leaves).
// - After the last of NUM_OF_LEVELS levels, screen41State.numbersGameWon is set and the screen goes back.
// - The close mark (UI_41Close, or the scene-wired OnUICloseButtonPressed) goes back at any calm moment.
//   Going back, won or not, sets screen43State.enterFrom = NumbersGame and returns to screen 44 (Screen43Manager).
// - Pauses (game time): 1 s after the battery goes in, 1.5 s after a level, 2 s after the last one. The close counts
//   only while waiting for the battery or playing, a cube only while playing. A hint arrow points at the battery slot after 10 s.
// One known solution per level (cube numbers counted 1.. in the grid's row order, top-left first):
//   level 1: 1,2,3,4 (1+2+3+4=10); level 2: 1,5,6,2,3 (5+3+4+1+2=15); level 3: 13,14,10,11,15,16 (1+9+2+3+4+1=20).
//
// The scene: the screen's root (with this script) holds "Canvas" with "BackgroundImage" and:
//   "UI_41Battery" (Image): the battery slot mark;      "UI_41Close" (Image): the close mark;
//   "DT_41BatteryImage" (Image): the battery, shown once it is in;   "DT_41TargetText" (Text): the target;
//   "DT_41Cubes": the board, its GRID_SIZE x GRID_SIZE children the cubes in row order, each with an Image (background),
//     a NumbersGameCubeScript, a Text child and Image children "NumberGameFrameImage" and "NumberGameArrowImage".
// The three static sprites are loaded from Resources (NumbersGame/...).
public class Screen41Manager : ScreenBaseScript
{
    private enum SCREEN_STATE
    {
        None,
        WaitingForBattery,
        BatteryGoingIn,
        Playing,
        LevelWon,
        GameWon,
        Leaving
    }

    public const int GRID_SIZE = 4;
    public const int NUM_OF_LEVELS = 3;
    private const float BATTERY_IN_TIME = 1.0f;
    private const float LEVEL_WON_TIME = 1.5f;
    private const float GAME_WON_TIME = 2.0f;

    // The cubes' numbers in row order, and each level's target.
    private static readonly int[][] LEVEL_NUMBERS = new int[][]
    {
        new int[] { 1, 2, 3, 4,   2, 3, 4, 1,   3, 4, 1, 2,   4, 1, 2, 3 },
        new int[] { 5, 1, 2, 6,   3, 4, 1, 2,   2, 6, 3, 1,   1, 2, 5, 4 },
        new int[] { 2, 7, 1, 3,   4, 1, 5, 2,   6, 2, 3, 8,   1, 9, 4, 1 },
    };
    /// <summary>
    /// One target per level. The count must match NUM_OF_LEVELS and the LEVEL_NUMBERS rows, and
    /// each of those rows needs one entry per cube.
    /// </summary>
    private static readonly int[] LEVEL_TARGETS = new int[] { 10, 15, 20 };

    public static Sprite FrameSprite;
    public static Sprite ArrowSprite1;
    public static Sprite ArrowSprite2;

    private SCREEN_STATE mState;
    private GameObject mUIBattery;
    private GameObject mUIClose;
    private GameObject mBatteryImage;
    private Text mTargetText;
    private NumbersGameCubeScript[] mCubes;
    private List<int> mChain = new List<int>();
    private float mLevelStartTime;

    void Start()
    {
        mScreenIndex = 42;
        DoNotShowHints = true;
        InitBaseScript();

        mUIBattery = GameObject.Find("UI_41Battery");
        mUIClose = GameObject.Find("UI_41Close");
        mBatteryImage = GameObject.Find("DT_41BatteryImage");
        mTargetText = GameObject.Find("DT_41TargetText").GetComponent<Text>();
        // GetComponentsInChildren returns cubes in hierarchy order and skips inactive ones. The
        // grid math needs exactly GRID_SIZE * GRID_SIZE cubes in row order, e.g. index 6 is row 1,
        // column 2.
        mCubes = GameObject.Find("DT_41Cubes").GetComponentsInChildren<NumbersGameCubeScript>();

        FrameSprite = Resources.Load<Sprite>("NumbersGame/NumbersGameFrame");
        ArrowSprite1 = Resources.Load<Sprite>("NumbersGame/NumbersGameArrow1");
        ArrowSprite2 = Resources.Load<Sprite>("NumbersGame/NumbersGameArrow2");

        hintsData = new ArrayList();
        // The hint is keyed by the state's name and matched through
        // HintManagerCheckState(mState.ToString()), so renaming WaitingForBattery loses the hint.
        hintsData.Add(new HintDataVO(mUIBattery, SCREEN_STATE.WaitingForBattery.ToString(), 10f, 0f, HintDataVO.TYPE.Rounded, 0, 0));

        StartCommon();
    }

    public override void OnStartScreen()
    {
        AnalyticsUtils.Instance.SendScreenEvent(gameObject.name);
        GameManager.Instance.screenTimeCounter = Time.time;

        HandleMarksOnUI();
        TurnOffAllMarks();

        mBackgroundImage.SetActive(true);
        mBatteryImage.SetActive(GameManager.Instance.screen41State.baterryIsIn);

        AudioManager.Instance.PlayBackgroundMusicScreen();

        SetState(GameManager.Instance.screen41State.baterryIsIn ? SCREEN_STATE.Playing : SCREEN_STATE.WaitingForBattery);
    }

    private void SetState(SCREEN_STATE newState)
    {
        // Asking for the current state does nothing, so SetState(Playing) while already playing
        // never restarts the level.
        if (mState != newState)
        {
            Debug.Log("Screen state from: " + mState + " to: " + newState);

            switch (newState)
            {
                case SCREEN_STATE.WaitingForBattery:
                    SetPower(false);
                    mUIBattery.SetActive(true);
                    mUIClose.SetActive(true);
                    HideOnGoingAnimation();
                    break;

                case SCREEN_STATE.BatteryGoingIn:
                    ShowONGoingAnimation();
                    ItemsManager.Instance.RemoveItem(ItemsManager.GAME_ITEMS.S43_Battery);
                    GameManager.Instance.screen41State.baterryIsIn = true;
                    mBatteryImage.SetActive(true);
                    AudioManager.Instance.PlaySound(AudioManager.Sound_numbersgame_battery);
                    StartCoroutine(SetStateDelayed(BATTERY_IN_TIME, SCREEN_STATE.Playing));
                    break;

                case SCREEN_STATE.Playing:
                    StartLevel();
                    mUIBattery.SetActive(false);
                    mUIClose.SetActive(true);
                    HideOnGoingAnimation();
                    break;

                case SCREEN_STATE.LevelWon:
                    ShowONGoingAnimation();
                    // mChain still holds the winning chain here; only the next StartLevel clears
                    // it.
                    for (int i = 0; i < mChain.Count; i++)
                    {
                        mCubes[mChain[i]].ShowFrame(true, true);
                    }
                    AudioManager.Instance.PlaySound(AudioManager.Sound_numbersgame_win);

                    // Whole seconds, truncated, e.g. 12.8 s gives 12.
                    int levelTime = (int)(Time.time - mLevelStartTime);
                    AnalyticsUtils.Instance.SendNumberGameLevelWinResult(GameManager.Instance.screen41State.currenLevel + 1, levelTime);
                    // Sent before the increment so analytics gets the solved level 1-based. After
                    // the last level, currenLevel equals NUM_OF_LEVELS and no longer indexes the
                    // tables.
                    GameManager.Instance.screen41State.currenLevel++;

                    StartCoroutine(SetStateDelayed(LEVEL_WON_TIME, GameManager.Instance.screen41State.currenLevel >= NUM_OF_LEVELS ? SCREEN_STATE.GameWon : SCREEN_STATE.Playing));
                    break;

                case SCREEN_STATE.GameWon:
                    GameManager.Instance.screen41State.numbersGameWon = true;
                    for (int i = 0; i < mCubes.Length; i++)
                    {
                        mCubes[i].ShowArrow(false, 0, true);
                        mCubes[i].ShowFrame(true, true);
                    }
                    StartCoroutine(SetStateDelayed(GAME_WON_TIME, SCREEN_STATE.Leaving));
                    break;

                case SCREEN_STATE.Leaving:
                    // GameWon arrives here with the animation already shown, so it is only started
                    // if not running.
                    if (!IsOnGoingAnimation())
                    {
                        ShowONGoingAnimation();
                    }
                    // Screen time runs from OnStartScreen's screenTimeCounter and is sent in whole
                    // seconds.
                    float time = Time.time - GameManager.Instance.screenTimeCounter;
                    AnalyticsUtils.Instance.SendScreenTiming(gameObject.name, (long)time);
                    GameManager.Instance.screen43State.enterFrom = GameManager.Screen43State.EnterFromEnum.NumbersGame;
                    SendScreenFinishedEvent(false, 44, false);
                    break;
            }

            // Assigned after the switch, so code inside the cases still sees the previous state in
            // mState.
            mState = newState;

            HintManagerCheckState(mState.ToString());
        }
    }

    /// <summary>
    /// The delayed change always runs. The states it waits in (BatteryGoingIn, LevelWon, GameWon)
    /// refuse cube and close presses, so nothing overtakes it.
    /// </summary>
    IEnumerator SetStateDelayed(float delay, SCREEN_STATE newState)
    {
        yield return new WaitForSeconds(delay);
        SetState(newState);
    }

    public override void OnUIPress(GameObject UIObject)
    {
        // The battery and close marks are matched before the state check, so a press on them never
        // reaches the cube lookup.
        if (UIObject.Equals(mUIBattery))
        {
            if (mState == SCREEN_STATE.WaitingForBattery && ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S43_Battery))
            {
                SetState(SCREEN_STATE.BatteryGoingIn);
            }
        }
        else if (UIObject.Equals(mUIClose))
        {
            OnUICloseButtonPressed();
        }
        else if (mState == SCREEN_STATE.Playing)
        {
            int cubeIndex = GetCubeIndex(UIObject);
            if (cubeIndex != -1)
            {
                OnCubePressed(cubeIndex);
            }
        }
    }

    public void OnUICloseButtonPressed()
    {
        if (mState == SCREEN_STATE.WaitingForBattery || mState == SCREEN_STATE.Playing)
        {
            SetState(SCREEN_STATE.Leaving);
        }
    }

    // The cube pressed: the object itself or one of its parts (frame, arrow).
    private int GetCubeIndex(GameObject UIObject)
    {
        Transform pressed = UIObject.transform;
        // Walks up from the pressed object to the screen root. Anything that is neither a cube nor
        // inside one gives -1.
        while (pressed != null && pressed != transform)
        {
            for (int i = 0; i < mCubes.Length; i++)
            {
                if (mCubes[i].gameObject == pressed.gameObject)
                {
                    return i;
                }
            }
            pressed = pressed.parent;
        }
        return -1;
    }

    private void OnCubePressed(int cubeIndex)
    {
        int chainPosition = mChain.IndexOf(cubeIndex);
        if (chainPosition != -1)
        {
            // Cuts from the pressed cube to the end, e.g. chain 0,1,5,9 with 1 pressed leaves 0.
            mChain.RemoveRange(chainPosition, mChain.Count - chainPosition);
            AudioManager.Instance.PlaySound(mChain.Count == 0 ? AudioManager.Sound_numbersgame_unselect : AudioManager.Sound_numbersgame_delete);
        }
        else if (mChain.Count > 0 && AreNeighbours(mChain[mChain.Count - 1], cubeIndex))
        {
            mChain.Add(cubeIndex);
            AudioManager.Instance.PlaySound(AudioManager.Sound_numbersgame_add);
        }
        else
        {
            mChain.Clear();
            mChain.Add(cubeIndex);
            AudioManager.Instance.PlaySound(AudioManager.Sound_numbersgame_select);
        }

        UpdateChain();

        // The sum is checked after every change, so the first chain of two or more that hits the
        // target wins.
        if (mChain.Count >= 2 && GetChainSum() == LEVEL_TARGETS[GameManager.Instance.screen41State.currenLevel])
        {
            SetState(SCREEN_STATE.LevelWon);
        }
    }

    private void StartLevel()
    {
        // A visit after the game was won starts again at level 1.
        if (GameManager.Instance.screen41State.currenLevel >= NUM_OF_LEVELS)
        {
            GameManager.Instance.screen41State.currenLevel = 0;
        }

        mChain.Clear();
        SetPower(true);
        UpdateChain();
        mLevelStartTime = Time.time;

        AudioManager.Instance.PlaySound(AudioManager.Sound_numbersgame_start);
        Debug.Log("Numbers game level " + (GameManager.Instance.screen41State.currenLevel + 1) + " of " + NUM_OF_LEVELS);
    }

    // Power on: the cubes lit with the level's numbers; off: dark and blank.
    private void SetPower(bool isOn)
    {
        // Min keeps the row index in range when currenLevel equals NUM_OF_LEVELS, e.g. 3 reads row
        // 2.
        int[] numbers = LEVEL_NUMBERS[Mathf.Min(GameManager.Instance.screen41State.currenLevel, NUM_OF_LEVELS - 1)];
        for (int i = 0; i < mCubes.Length; i++)
        {
            mCubes[i].SetText(isOn ? numbers[i].ToString() : string.Empty);
            mCubes[i].ShowBackground(isOn);
            mCubes[i].ShowFrame(false);
            mCubes[i].ShowArrow(false, 0, true);
        }
        mTargetText.text = string.Empty;
    }

    private void UpdateChain()
    {
        int target = LEVEL_TARGETS[GameManager.Instance.screen41State.currenLevel];
        int sum = GetChainSum();

        for (int i = 0; i < mCubes.Length; i++)
        {
            int chainPosition = mChain.IndexOf(i);
            mCubes[i].ShowFrame(chainPosition != -1);

            // The last cube of the chain has no next cube, so it gets no arrow.
            if (chainPosition != -1 && chainPosition < mChain.Count - 1)
            {
                mCubes[i].ShowArrow(true, GetArrowAngle(i, mChain[chainPosition + 1]), sum <= target);
            }
            else
            {
                mCubes[i].ShowArrow(false, 0, true);
            }
        }

        mTargetText.text = sum + " / " + target;
    }

    private int GetChainSum()
    {
        int[] numbers = LEVEL_NUMBERS[GameManager.Instance.screen41State.currenLevel];
        int sum = 0;
        for (int i = 0; i < mChain.Count; i++)
        {
            sum += numbers[mChain[i]];
        }
        return sum;
    }

    private bool AreNeighbours(int cubeIndex1, int cubeIndex2)
    {
        // Index to row and column, e.g. 5 is row 1, column 1. Cubes 3 and 4 are adjacent in the
        // array but sit at row 0 column 3 and row 1 column 0, a distance of 4, so a row never
        // wraps into the next.
        int rowDistance = Mathf.Abs(cubeIndex1 / GRID_SIZE - cubeIndex2 / GRID_SIZE);
        int columnDistance = Mathf.Abs(cubeIndex1 % GRID_SIZE - cubeIndex2 % GRID_SIZE);
        return rowDistance + columnDistance == 1;
    }

    /// <summary>
    /// Expects two neighbours, as AreNeighbours ensures when a cube is added, so fromCube + 1 is
    /// always in the same row. Any other pair gives 270.
    /// </summary>
    private int GetArrowAngle(int fromCube, int toCube)
    {
        if (toCube == fromCube + 1)
        {
            return 0;
        }
        if (toCube == fromCube - GRID_SIZE)
        {
            return 90;
        }
        if (toCube == fromCube - 1)
        {
            return 180;
        }
        return 270;
    }
}
