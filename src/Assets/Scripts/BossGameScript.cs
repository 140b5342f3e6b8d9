using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
/// <summary>
/// Three-coin board game: Black is moved by the AI, White by dragging. A coin moves to an empty
/// neighbour on the ring or to or from the center. mGameCoinsPlacements is the board, and the coin
/// index arrays must always agree with it.
/// </summary>
public class BossGameScript : MonoBehaviour
{
    public event System.Action<bool> on_game_finished;//False - Game Finished, True - Next Page

    //the game positions by index: (0-7) are edges in the game (0 - Up left, 1 - Up center), index 8 is the center position in the game
    //the Black coins are played by AI, default positioned at 0,1,2
    //the White coins are played by human, default positioned at 4,5,6
    private enum GamePlaceType
    {
        Empty = 0,
        White = 1,
        Black = 2
    }
    /// <summary>
    /// 9 places hold 6 coins, so exactly three places are empty at any time.
    /// </summary>
    private GamePlaceType[] mGameCoinsPlacements;
    //correlates the black and white coins' game objects to its current locations in the game
    private GameObject[] mBlackCoins;
    private GameObject[] mWhiteCoins;
    /// <summary>
    /// mBlackCoinsIndex[i] is the place of mBlackCoins[i], and the same pairing holds for white.
    /// MakeMove keeps these arrays in step with mGameCoinsPlacements.
    /// </summary>
    private int[] mBlackCoinsIndex;
    private int[] mWhiteCoinsIndex;

    //location offset for the index of each game position on the parent canvas
    private float mEffectiveScreenHeight; //height that keeps aspect ratio with given width
    private float mHeightOffset;//current canvas offset on the set screen Y axis. used to support larger screen aspect ratios
    private Vector2 mDragOffset;
    private float mMoveCoinTimeCounter; //moving animation timer
    private float mMoveCoinTime;    //the total time to move animation
    private Vector2 mMoveCoinStartPosition; //indication of start location for the cube move animation
    private Vector2 mMoveCoinEndPosition;   //indication of end location for the cube move animation
    private int mMoveCoinIndex;
    private RectTransform draggableObject;
    /// <summary>
    /// In anchored-position units. Neighbouring places are at least about 160 units apart (place 0
    /// to place 1 is about 167), so radius-50 circles never overlap and at most one target can
    /// match.
    /// </summary>
    private static float COIN_DRAG_SNAP_DISTANCE = 50;
    private static float MOVE_COIN_RELATIVE_TIME_SEC = 0.6f;    //the total time to move animation
    private static float DRAG_DESTINATION_ENLARGE_SIZE = 1.1f;   //enlargement factor when hovering over a potential drop destination

    private int[] mMovePotentialPlaces; //used for the DnD to detect valid locations to drop onto
    bool mMoveBackToStartPoint;
    bool mInDraging;
    //defines if the turn is computer's (true) else, current turn is human player's (false)
    private bool mComputerTurn;
    //holds the winning line angle (draw purpoeses)
    private int mGameWinAngle;
    private GamePlaceType mGameWinner;

    //next game typle available options for placment of each new coin given its location on the board
    private int[,] GamePlacesOptionsHelper = new int[,]{
        { 1, 8, 7, -1, -1, -1, -1, -1 },            //0
        { 0, 8, 2, -1, -1, -1, -1, -1 },            //1
        { 1, 8, 3, -1, -1, -1, -1, -1 },            //2
        { 2, 8, 4, -1, -1, -1, -1, -1 },            //3
        { 3, 8, 5, -1, -1, -1, -1, -1 },            //4
        { 4, 8, 6, -1, -1, -1, -1, -1 },            //5
        { 5, 8, 7, -1, -1, -1, -1, -1 },            //6
        { 6, 8, 0, -1, -1, -1, -1, -1 },            //7
        { 0, 1, 2, 3, 4, 5, 6, 7, }                 //8
    };
    //list of lines in the game, holds line and place, angle
    private int[,] LinePositions = new int[,]{
        { 1, 8, 5 },
        { 2, 8, 6 },
        { 3, 8, 7 },
        { 4, 8, 0 },
    };
    /// <summary>
    /// Every line joins two opposite ring places through the center 8, e.g. {1, 8, 5}. The angle
    /// with the same row index rotates the win line image.
    /// </summary>
    private int[] LinePositinoAngle = new int[] { 90, 45, 0, -45 };
    //physical location of each game position on the board
    Vector2[] CoinsPhysicalLocation = new Vector2[]{
        new Vector2(-161.5f, 140f),
        new Vector2(0, 183.2f),
        new Vector2(161.5f, 140f),
        new Vector2(200f, -24f),
        new Vector2(161.5f, -171f),
        new Vector2(0, -214f),
        new Vector2(-161.5f, -171f),
        new Vector2(-200f, -24f),
        new Vector2(7f, -25f)
    };
    /// <summary>
    /// Search depth for GetBestMove. 3 means Black's own move plus three more plies.
    /// </summary>
    private int mDifficaultyLevel = 3; 
    //class to hold the result of running mini max algorithm that detects the best next move
    private class BestMove
    {
        public int fromIndex;
        public int toIndex;
        /// <summary>
        /// 10 when Black makes a line, -10 when White does, 0 when the depth ran out with no line.
        /// </summary>
        public int result;
    }
    GameObject mGameLineImage;
    Animator mAnimator;
    // Use this for initialization
    void Start()
    {
        mGameLineImage = GameObject.Find("GameLineImage");
        mAnimator = GetComponent<Animator>();
        mGameCoinsPlacements = new GamePlaceType[9]; //9 game places
        mBlackCoins = new GameObject[3];
        mWhiteCoins = new GameObject[3];
        //bind the events to the CUBE game objects and register to events
        for (int i = 0; i < mBlackCoins.Length; i++)
        {
            // Names end in 1..3 and BeginDragCallback turns that last digit back into this array
            // index, so names and order must match.
            mBlackCoins[i] = GameObject.Find("GameBlackCoin" + (i + 1));
            mWhiteCoins[i] = GameObject.Find("GameWhiteCoin" + (i + 1));
            // Only white coins get drag handlers; black coins move only by the Update animation.
            EventTrigger EventTriggerComponent = mWhiteCoins[i].AddComponent<EventTrigger>();
            EventTrigger.Entry Entry = new EventTrigger.Entry();
            Entry.eventID = EventTriggerType.BeginDrag;
            Entry.callback.AddListener((EventData) => { BeginDragCallback(EventData); });
            EventTriggerComponent.triggers.Add(Entry);

            Entry = new EventTrigger.Entry();
            Entry.eventID = EventTriggerType.Drag;
            Entry.callback.AddListener((EventData) => { DragCallback(EventData); });
            EventTriggerComponent.triggers.Add(Entry);

            Entry = new EventTrigger.Entry();
            Entry.eventID = EventTriggerType.EndDrag;
            Entry.callback.AddListener((EventData) => { EndDragCallback(EventData); });
            EventTriggerComponent.triggers.Add(Entry);
        }

        float screenAspect = Constants.SCREEN_WIDTH / Constants.SCREEN_HEIGHT;

        // Height the screen would have at the design aspect for its real width. E.g. aspect 0.5 on
        // a 1000 px wide screen gives 2000; on a 2200 px tall screen that leaves (2200 - 2000) / 2
        // = 100 px above and below, which the next lines rescale into design units.
        mEffectiveScreenHeight = Screen.width / screenAspect;
        mHeightOffset = ((Screen.height - mEffectiveScreenHeight) / 2f);
        mHeightOffset *= (Constants.SCREEN_HEIGHT / mEffectiveScreenHeight);    //normalize size

        GameObject.Find("GameCanvas").SetActive(false);
    }

    public void InitializeGame(int difficaultyLevel)
    {
        mGameLineImage.SetActive(false);
        mDifficaultyLevel = difficaultyLevel;
        //initialize coin placements by index to the game, and coins location
        mGameCoinsPlacements[0] = mGameCoinsPlacements[1] = mGameCoinsPlacements[2] = GamePlaceType.Black;
        mGameCoinsPlacements[4] = mGameCoinsPlacements[5] = mGameCoinsPlacements[6] = GamePlaceType.White;
        mGameCoinsPlacements[3] = mGameCoinsPlacements[7] = mGameCoinsPlacements[8] = GamePlaceType.Empty;

        mBlackCoinsIndex = new int[] { 0, 1, 2 };
        mWhiteCoinsIndex = new int[] { 4, 5, 6 };
        for (int i = 0; i < mBlackCoins.Length; i++)
        {
            ((RectTransform)(mBlackCoins[i].transform)).anchoredPosition = CoinsPhysicalLocation[mBlackCoinsIndex[i]];
            ((RectTransform)(mWhiteCoins[i].transform)).anchoredPosition = CoinsPhysicalLocation[mWhiteCoinsIndex[i]];
        }

        // Computer moves first, and this flag blocks dragging until that move has finished
        // animating.
        mComputerTurn = true;
        mInDraging = false;
    }

    public void StartGame()
    {
        Debug.Log("Start boss game, difficulty: " + mDifficaultyLevel);
        MakeComputerTurn();
    }

    private void MakeComputerTurn()
    {
        mComputerTurn = true;
        // false searches as Black, which maximizes the score.
        BestMove TheBestMove = GetBestMove(mDifficaultyLevel, false);  //black looks for the best option in the future down to the difficulty nesting level
        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s32_ai_move);
        // The coin object must be found before MakeMove, which rewrites this entry of
        // mBlackCoinsIndex to the destination.
        for (int i = 0; i < mBlackCoinsIndex.Length; i++)
        {
            if (mBlackCoinsIndex[i] == TheBestMove.fromIndex)
            {
                draggableObject = mBlackCoins[i].transform as RectTransform;
                break;
            }
        }
        mMoveCoinStartPosition = CoinsPhysicalLocation[TheBestMove.fromIndex];
        mMoveCoinEndPosition = CoinsPhysicalLocation[TheBestMove.toIndex];
        mMoveCoinTimeCounter = MOVE_COIN_RELATIVE_TIME_SEC;
        mMoveCoinTime = MOVE_COIN_RELATIVE_TIME_SEC;
        // The board changes at once; Update only animates draggableObject and switches the turn
        // when the counter reaches 0.
        MakeMove(TheBestMove.fromIndex, TheBestMove.toIndex);
    }


    public void BeginDragCallback(BaseEventData BaseEvent)
    {
        // Drag only on the human turn, with no move animation running (Update sets the counter to
        // exactly 0 at the end), and no drag already in progress.
        if (!mComputerTurn && mMoveCoinTimeCounter == 0 && !mInDraging)
        {
            PointerEventData pdat = BaseEvent as PointerEventData;
            draggableObject = pdat.pointerDrag.gameObject.transform as RectTransform;
            draggableObject.transform.SetSiblingIndex(draggableObject.transform.childCount - 1);
            // Mouse pixels to canvas-centered anchored units: x scales by design width over screen
            // width, y by design height over effective height, then half the design size and the
            // letterbox offset are subtracted.
            Vector2 inputPosition = new Vector2(Input.mousePosition.x * (Constants.SCREEN_WIDTH / Screen.width), Input.mousePosition.y * (Constants.SCREEN_HEIGHT / mEffectiveScreenHeight)) - new Vector2(Constants.SCREEN_WIDTH / 2, Constants.SCREEN_HEIGHT / 2 + mHeightOffset);
            // 49 is the character code of '1'.
            mMoveCoinIndex = pdat.pointerDrag.gameObject.name[pdat.pointerDrag.gameObject.name.Length - 1] - 49;   //convert from '1'-'3' to 0-2 indexes
            // Keeps the grabbed point under the pointer so the coin center does not jump to the
            // cursor.
            mDragOffset = CoinsPhysicalLocation[mWhiteCoinsIndex[mMoveCoinIndex]] - inputPosition;
            // Legal targets are fixed once per drag; the board cannot change while dragging.
            mMovePotentialPlaces = FindAvailableOptionsForMove(mWhiteCoinsIndex[mMoveCoinIndex]);
            mInDraging = true;
        }
    }

    public void DragCallback(BaseEventData BaseEvent)
    {
        if (!mComputerTurn && mMoveCoinTimeCounter == 0 && mInDraging)
        {
            Vector2 inputPosition = new Vector2(Input.mousePosition.x * (Constants.SCREEN_WIDTH / Screen.width), Input.mousePosition.y * (Constants.SCREEN_HEIGHT / mEffectiveScreenHeight)) - new Vector2(Constants.SCREEN_WIDTH / 2, Constants.SCREEN_HEIGHT / 2 + mHeightOffset);
            draggableObject.anchoredPosition = inputPosition + mDragOffset;
            bool enlargeCoin = false;

            for (int i = 0; i < mMovePotentialPlaces.Length; i++)
            {
                if (Vector2.Distance(draggableObject.anchoredPosition, CoinsPhysicalLocation[mMovePotentialPlaces[i]]) < COIN_DRAG_SNAP_DISTANCE)
                {
                    enlargeCoin = true;
                    draggableObject.anchoredPosition = CoinsPhysicalLocation[mMovePotentialPlaces[i]];
                    break;
                }
            }
            if (enlargeCoin)
            {
                draggableObject.localScale = Vector2.one * DRAG_DESTINATION_ENLARGE_SIZE;
            }
            else
            {
                draggableObject.localScale = Vector2.one;
            }
        }
    }

    public void EndDragCallback(BaseEventData BaseEvent)
    {
        if (!mComputerTurn && mMoveCoinTimeCounter == 0 && mInDraging)
        {
            bool snapToPlace = false;
            // Read only when snapToPlace is set.
            int moveAcceptedTo = 0;
            for (int i = 0; i < mMovePotentialPlaces.Length; i++)
            {
                if (Vector2.Distance(draggableObject.anchoredPosition, CoinsPhysicalLocation[mMovePotentialPlaces[i]]) < COIN_DRAG_SNAP_DISTANCE)
                {
                    snapToPlace = true;
                    moveAcceptedTo = mMovePotentialPlaces[i];
                    break;
                }
            }
            draggableObject.localScale = Vector2.one;
            if (snapToPlace)
            {
                mMoveBackToStartPoint = false;
                mMoveCoinEndPosition = CoinsPhysicalLocation[moveAcceptedTo];
                // The board is committed now; the animation then slides the coin from the drop
                // point to the target.
                MakeMove(mWhiteCoinsIndex[mMoveCoinIndex], moveAcceptedTo);
            }
            else
            {
                // Tells Update not to hand the turn to the computer after the coin slides back.
                mMoveBackToStartPoint = true;
                mMoveCoinEndPosition = CoinsPhysicalLocation[mWhiteCoinsIndex[mMoveCoinIndex]];
            }

            // Both outcomes animate from where the coin was released.
            mMoveCoinStartPosition = draggableObject.anchoredPosition;
            mMoveCoinTimeCounter = MOVE_COIN_RELATIVE_TIME_SEC;
            mMoveCoinTime = MOVE_COIN_RELATIVE_TIME_SEC;
            mInDraging = false;
        }
    }

    //Unity Engine Game Loop
    void Update()
    {
        //this is a windup for coine move animations
        if (mMoveCoinTimeCounter > 0)
        {
            mMoveCoinTimeCounter -= Time.deltaTime;
            if (mMoveCoinTimeCounter <= 0)
            {
                mMoveCoinTimeCounter = 0;
                // The win check waits until the coin has landed, so the line shows after the move.
                GamePlaceType WinLinePlace = DidWin();
                if (WinLinePlace != GamePlaceType.Empty)
                {
                    mGameLineImage.SetActive(true);
                    mAnimator.Play("Screen32ShowLineAnimation");
                    ((RectTransform)(mGameLineImage.transform)).localEulerAngles = new Vector3(0, 0, mGameWinAngle);
                    if (WinLinePlace == GamePlaceType.Black)
                    {
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s32_ai_line);
                    }
                    else
                    {
                        Singleton<AudioManager>.Instance.PlaySound(AudioManager.Sound_s32_player_line);
                    }

                    // Kept for LineAnimationFinished. The turn is not switched after a win, so no
                    // further computer move starts.
                    mGameWinner = WinLinePlace;
                }
                else
                {
                    //no win game line detected on lastt game move - switch turns
                    if (mComputerTurn)
                    {
                        // After a computer move it is always the human's turn; after a human move
                        // the turn passes only if the coin was placed rather than returned.
                        mComputerTurn = false;
                    }
                    else if (!mMoveBackToStartPoint)    //used when player did a non legal move (returned back the coin)
                    {
                        mComputerTurn = true;
                    }

                    if (mComputerTurn)
                    {
                        // This restarts the counter and points draggableObject at the chosen black
                        // coin, so the interpolation below puts that coin at its start position in
                        // this same frame.
                        MakeComputerTurn();
                    }
                }
            }

            //apply coin location by time on cubite
            float timeMoveFactor = (float)Easing.CubicEaseInOut(mMoveCoinTimeCounter, 0, 1, mMoveCoinTime);
            //defing the stage in time the cubit traveled within the animation time
            float newPosX = (mMoveCoinEndPosition.x - mMoveCoinStartPosition.x) * (1 - timeMoveFactor) + mMoveCoinStartPosition.x;
            // The counter runs down from mMoveCoinTime to 0, so 1 minus the eased value is the
            // progress from start to end used for x and y.
            float newPosY = (mMoveCoinEndPosition.y - mMoveCoinStartPosition.y) * (1 - timeMoveFactor) + mMoveCoinStartPosition.y;
            Vector2 cuebitePosition = new Vector2(newPosX, newPosY);
            draggableObject.anchoredPosition = cuebitePosition;
        }
    }

    private int[] FindAvailableOptionsForMove(int placeIndex)
    {
        // At most three places are ever empty, so three slots are enough and the scan stops at 3.
        int[] movePotentialPlaces = new int[] { -1, -1, -1 };
        int potentialPlacesCount = 0;
        // Reads at most 8 columns of the helper table. Ring rows end at the first -1, and the
        // center row lists all 8 ring places.
        for (int i = 0; i < mGameCoinsPlacements.Length - 1; i++)
        {
            int nextIndex = GamePlacesOptionsHelper[placeIndex, i];
            if (nextIndex != -1)
            {
                if (mGameCoinsPlacements[nextIndex] == GamePlaceType.Empty)
                {
                    movePotentialPlaces[potentialPlacesCount] = nextIndex;
                    potentialPlacesCount++;
                    if (potentialPlacesCount == 3)
                    {
                        break;
                    }
                }
            }
            else
            {
                break;
            }
        }

        // Trimmed to the count found; an empty array means the coin is blocked.
        int[] retVal = new int[potentialPlacesCount];
        for (int i = 0; i < potentialPlacesCount; i++)
        {
            retVal[i] = movePotentialPlaces[i];
        }
        return retVal;
    }

    //scans the game matrix for win moves
    private GamePlaceType DidWin()
    {
        GamePlaceType Result = GamePlaceType.Empty;
        for (int i = 0; i < LinePositions.GetLength(0); i++)
        {
            // Place 8 is in every line, so when all three match its value is the winner.
            if ((mGameCoinsPlacements[LinePositions[i, 0]] == mGameCoinsPlacements[LinePositions[i, 1]]) && (mGameCoinsPlacements[LinePositions[i, 1]] == mGameCoinsPlacements[LinePositions[i, 2]]))
            {
                Result = mGameCoinsPlacements[LinePositions[i, 1]];
                // Set as a side effect and meaningful only when a colour is returned.
                mGameWinAngle = LinePositinoAngle[i];
                break;
            }
        }
        return Result;
    }

    //mini max algorithm, looking into the future on a configured nested levels
    BestMove GetBestMove(int nestingLevel, bool IsWhite)
    {
        //white player minimizes the result over all moves of its 3 coins
        BestMove Result = new BestMove();
        // Minimax on the live board: each candidate move is applied, scored and undone. The White
        // branch takes the minimum, the Black branch the maximum.
        if (IsWhite)
        {
            // 3 coins each with at most 3 empty targets gives at most 9 moves.
            BestMove[] bestMoves = new BestMove[9];
            int bestMovesCount = 0;
            for (int i = 0; i < 3; i++)
            {
                int[] availableMoves = FindAvailableOptionsForMove(mWhiteCoinsIndex[i]);

                for (int j = 0; j < availableMoves.Length; j++)
                {
                    bestMoves[bestMovesCount] = new BestMove();
                    //store current game config in order to try a move and return game to same configuration
                    GamePlaceType[] SavedGame = new GamePlaceType[9]; //9 game places
                    int[] SavedWhiteIndex = new int[3];
                    int[] SavedBlackIndex = new int[3];
                    mGameCoinsPlacements.CopyTo(SavedGame, 0);
                    mWhiteCoinsIndex.CopyTo(SavedWhiteIndex, 0);
                    mBlackCoinsIndex.CopyTo(SavedBlackIndex, 0);

                    // Changes the board and index arrays; they are restored from the saved copies
                    // below.
                    MakeMove(mWhiteCoinsIndex[i], availableMoves[j]);

                    GamePlaceType WinLine = DidWin();
                    if (WinLine == GamePlaceType.White)
                    {
                        //human player won on this branch - give high rank resulr
                        bestMoves[bestMovesCount].result = -10;
                    }
                    else if (WinLine == GamePlaceType.Black)
                    {
                        //computer player won on this branch - give high rank resulr
                        bestMoves[bestMovesCount].result = 10;
                    }
                    else if (nestingLevel > 0)  //no win detected - go deeper..
                    {
                        //calculate the next best move for the Place that is under check
                        bestMoves[bestMovesCount] = GetBestMove(nestingLevel - 1, !IsWhite);
                    }

                    // Restore before reading mWhiteCoinsIndex[i], because MakeMove changed that
                    // entry to the destination. A deeper result's BestMove object is reused here:
                    // its score is kept and its from/to are overwritten with this level's move.
                    SavedGame.CopyTo(mGameCoinsPlacements, 0);
                    SavedWhiteIndex.CopyTo(mWhiteCoinsIndex, 0);
                    SavedBlackIndex.CopyTo(mBlackCoinsIndex, 0);
                    bestMoves[bestMovesCount].fromIndex = mWhiteCoinsIndex[i];
                    bestMoves[bestMovesCount].toIndex = availableMoves[j];
                    bestMovesCount++;
                }
            }

            // With no legal move the side to move loses; fromIndex and toIndex stay 0.
            if (bestMovesCount == 0)
            {
                Result = new BestMove();
                Result.result = 10; //no options for white to make any move - white lost, black wins
            }
            else
            {
                Result = bestMoves[0];
                for (int i = 1; i < bestMovesCount; i++)
                {
                    if (Result.result > bestMoves[i].result)
                    {
                        //looking for the minimum result out of all options
                        Result = bestMoves[i];
                    }
                    else if (Result.result == bestMoves[i].result)
                    {
                        // Each tie is a coin flip against the current pick, so the last equal move
                        // wins with chance 1/2 and earlier ones less.
                        Result = UnityEngine.Random.Range(0, 2) == 0 ? Result : bestMoves[i];
                    }
                }
            }
        }
        else    //Black move, Maximize options
        {
            // Mirror of the White branch, taking the maximum.
            BestMove[] bestMoves = new BestMove[9];
            int bestMovesCount = 0;
            for (int i = 0; i < 3; i++)
            {
                int[] availableMoves = FindAvailableOptionsForMove(mBlackCoinsIndex[i]);

                for (int j = 0; j < availableMoves.Length; j++)
                {
                    bestMoves[bestMovesCount] = new BestMove();
                    //store current game config in order to try a move and return game to same configuration
                    GamePlaceType[] SavedGame = new GamePlaceType[9]; //9 game places
                    int[] SavedWhiteIndex = new int[3];
                    int[] SavedBlackIndex = new int[3];
                    mGameCoinsPlacements.CopyTo(SavedGame, 0);
                    mWhiteCoinsIndex.CopyTo(SavedWhiteIndex, 0);
                    mBlackCoinsIndex.CopyTo(SavedBlackIndex, 0);

                    MakeMove(mBlackCoinsIndex[i], availableMoves[j]);
                    GamePlaceType WinLine = DidWin();
                    if (WinLine == GamePlaceType.Black)
                    {
                        //computer player won on this branch - give high rank resulr
                        bestMoves[bestMovesCount].result = 10;
                    }
                    else if (WinLine == GamePlaceType.White)
                    {
                        //human player won on this branch - give high rank resulr
                        bestMoves[bestMovesCount].result = -10;
                    }
                    else if (nestingLevel > 0)  //no win detected - go deeper..
                    {
                        //calculate the next best move for the Place that is under check
                        bestMoves[bestMovesCount] = GetBestMove(nestingLevel - 1, !IsWhite);
                    }

                    SavedGame.CopyTo(mGameCoinsPlacements, 0);
                    SavedWhiteIndex.CopyTo(mWhiteCoinsIndex, 0);
                    SavedBlackIndex.CopyTo(mBlackCoinsIndex, 0);
                    // Same rule as the White branch: indexes are read only after the restore.
                    bestMoves[bestMovesCount].fromIndex = mBlackCoinsIndex[i];
                    bestMoves[bestMovesCount].toIndex = availableMoves[j];
                    bestMovesCount++;
                }
            }
            if (bestMovesCount == 0)
            {
                Result = new BestMove();
                Result.result = -10; //no options for black to make any move - black lost, white wins
            }
            else
            {
                Result = bestMoves[0];
                for (int i = 1; i < bestMovesCount; i++)
                {
                    if (Result.result < bestMoves[i].result)
                    {
                        //looking for the maximum result out of all options
                        Result = bestMoves[i];
                    }
                    else if (Result.result == bestMoves[i].result)
                    {
                        Result = UnityEngine.Random.Range(0, 2) == 0 ? Result : bestMoves[i];
                    }
                }
            }
        }
        return Result;
    }

    /// <summary>
    /// No legality check is made here.
    /// </summary>
    private void MakeMove(int fromIndex, int toIndex)
    {
        //maintain coin locations in mWhiteCoinsIndex or mBlackCoinsIndex
        if(mGameCoinsPlacements[fromIndex] == GamePlaceType.White)
        {
            // The colour test above must read fromIndex before the board lines at the end empty
            // it.
            for(int i = 0; i < mWhiteCoinsIndex.Length; i++)
            {
                if(mWhiteCoinsIndex[i] == fromIndex)
                {
                    mWhiteCoinsIndex[i] = toIndex;
                    break;
                }
            }
        }
        else if (mGameCoinsPlacements[fromIndex] == GamePlaceType.Black)
        {
            for (int i = 0; i < mBlackCoinsIndex.Length; i++)
            {
                if (mBlackCoinsIndex[i] == fromIndex)
                {
                    mBlackCoinsIndex[i] = toIndex;
                    break;
                }
            }
        }
        //maintain coin index in mGameCoinsPlacements by index
        mGameCoinsPlacements[toIndex] = mGameCoinsPlacements[fromIndex];
        // If fromIndex equals toIndex, the place ends up Empty.
        mGameCoinsPlacements[fromIndex] = GamePlaceType.Empty;
        
    }
    
    public void LineAnimationFinished()
    {
        if(on_game_finished != null)
        {
            // true only when White won; a Black win or no winner gives false.
            on_game_finished(mGameWinner == GamePlaceType.White);
        }
    }
}
