/*
 * Runs a 5×5 path-tracing puzzle. A pattern grid gives the number of passes (0, 1 or 2) each cell
 * needs, and StartGame builds a small preview of that pattern beside a board of cube prefabs. The
 * player drags across cubes, which forward pointer down, enter and up events here with their row
 * and column. PointerEnterAction checks each step with CheckNewPosition, bumps the cube's pass
 * count, draws the connecting line and then tests for a win. On a win, every cube hides after one
 * second and on_game_finished fires. Start must have run before StartGame, because building the
 * boards uses the sprites and background object it looks up.
 */
using UnityEngine;
using UnityEngine.UI;

// ============================================================================
public class PatternGameScript : MonoBehaviour {

    /// <summary>
    /// Raised from PointerEnterAction on a win, in the same call that completes the pattern.
    /// </summary>
    public event System.Action<bool> on_game_finished; // bool true if success
                                                       // ................................


    static int NUM_OF_COLOUMNS = 5;
	static int NUM_OF_LINES = 5;

	public Sprite mPicOffImage;
	public Sprite mPicOn1Image;
	public Sprite mPicOn2Image;
	public Sprite mPicLine1;
	public Sprite mPicLine2;

	PatternGameCubeScript[][] mCubes;

    /// <summary>
    /// Indexed [row, column]; each value is the required pass count and is cast to VisualStateEnum
    /// when compared.
    /// </summary>
    int[,] mWinPattern;

	private Sprite mSmallPicOffImage;
	private Sprite mSmallPicOn1Image;
	private Sprite mSmallPicOn2Image;
	/// <summary>
	/// Row and column of the path's head and of the cell before it, stored as floats and cast to
	/// int for indexing; (-1, -1) means no path has started yet.
	/// </summary>
	Vector2 mCurrentPosition;
	Vector2 mLastPosition;
	private GameObject mViewGameObject;
	private GameObject mBoardGameObject;
	private GameObject mGameBackground;

	/// <summary>
	/// True between pointer down and up, so entering a cube extends the path only while dragging.
	/// </summary>
	private bool mPointerIsDown;

	private bool mTouchEnabled = true;

	// ................................

	public bool TouchEnabled
	{
		get { return mTouchEnabled; }
		set { mTouchEnabled = value; }
	}

	// ========================================================================
	void Start () {
		mPicOffImage = Resources.Load<Sprite>("game_item_off");
		mPicOn1Image = Resources.Load<Sprite>("game_item_on1");
		mPicOn2Image = Resources.Load<Sprite>("game_item_on2");
		mSmallPicOffImage = Resources.Load<Sprite>("game_small_item_off");
		mSmallPicOn1Image = Resources.Load<Sprite>("game_small_item_on1");
		mSmallPicOn2Image = Resources.Load<Sprite>("game_small_item_on2");
		mPicLine1 = Resources.Load<Sprite>("Line1");
		mPicLine2 = Resources.Load<Sprite>("Line2");
		mGameBackground = GameObject.Find("GameBK");
	}

	// ========================================================================
	public void StartGame(int[,] gamePattern)
    {

        mWinPattern = gamePattern;

        mPointerIsDown = false;
		BuildSmallBoard();
        BuildBoard();
        // Resetting to (-1, -1) makes the next touched cube start a new path.
        mLastPosition = mCurrentPosition = new Vector2(-1, -1);
    }

	// ========================================================================
	public void ClearLevel()
	{
		// Destroying the two roots also removes every row and cube created under them.
		if (mViewGameObject != null) {
			Destroy(mViewGameObject);
		}

		if (mBoardGameObject != null) {
			Destroy(mBoardGameObject);
		}
	}

	// ========================================================================
	void BuildSmallBoard()
	{
		mViewGameObject = new GameObject();
		mViewGameObject.name = "View";
		VerticalLayoutGroup vertLayoutGroup = mViewGameObject.AddComponent<VerticalLayoutGroup>();
		
		mViewGameObject.transform.SetParent(mGameBackground.transform, false);
		(mViewGameObject.transform as RectTransform).anchoredPosition = new Vector2(385.28f, 158f);
		(mViewGameObject.transform as RectTransform).sizeDelta = new Vector2(368, 200);
		mCubes = new PatternGameCubeScript[NUM_OF_LINES][];
		for (int i = 0; i < NUM_OF_LINES; i++)
		{
			GameObject lineObject = new GameObject();
			lineObject.name = "Line" + i;
			HorizontalLayoutGroup horizLayoutGroup = lineObject.AddComponent<HorizontalLayoutGroup>();
			horizLayoutGroup.childForceExpandWidth = false;
			horizLayoutGroup.childForceExpandHeight = false;
			horizLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
			lineObject.transform.SetParent(mViewGameObject.transform, false);

			mCubes[i] = new PatternGameCubeScript[NUM_OF_COLOUMNS];
			for (int j = 0; j < NUM_OF_COLOUMNS; j++)
			{
				GameObject cubeGameObject = new GameObject();
				cubeGameObject.transform.SetParent(lineObject.transform, false);

				Image im = cubeGameObject.AddComponent<Image>();

				// Cells needing no pass become transparent placeholders that keep their layout
				// slot; values 1 and 2 show the matching small sprite.
				switch (mWinPattern[i, j])
				{
				case 0:
					im.sprite = mSmallPicOffImage;
					im.color = new Color(0f, 0f, 0f, 0f);
					break;
				case 1:
					im.sprite = mSmallPicOn1Image;
   					break;
				case 2:
					im.sprite = mSmallPicOn2Image;
					break;
				}
			}
		}

	}

	// ========================================================================
	void BuildBoard()
	{
		mBoardGameObject = new GameObject();
		mBoardGameObject.name = "Board";
		VerticalLayoutGroup vertLayoutGroup = mBoardGameObject.AddComponent<VerticalLayoutGroup>();
		mBoardGameObject.transform.SetParent(mGameBackground.transform, false);
		(mBoardGameObject.transform as RectTransform).anchoredPosition = new Vector2(27, -48);
		(mBoardGameObject.transform as RectTransform).sizeDelta = new Vector2(650, 540);
		mCubes = new PatternGameCubeScript[NUM_OF_LINES][];
		for (int i = 0; i < NUM_OF_LINES; i++)
		{
			GameObject lineObject = new GameObject();
			lineObject.name = "Line" + i;
			HorizontalLayoutGroup horizLayoutGroup = lineObject.AddComponent<HorizontalLayoutGroup>();
			horizLayoutGroup.childForceExpandWidth = false;
			horizLayoutGroup.childForceExpandHeight = false;
			horizLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
			lineObject.transform.SetParent(mBoardGameObject.transform, false);

			mCubes[i] = new PatternGameCubeScript[NUM_OF_COLOUMNS];
			for (int j = 0; j < NUM_OF_COLOUMNS; j++)
			{
				GameObject cubeGameObject = Instantiate(Resources.Load("PatternGame/PatternGameCube")) as  GameObject;
				mCubes[i][j] = cubeGameObject.GetComponent<PatternGameCubeScript>();
				// A cube is playable only where the pattern asks for at least one pass, and its
				// position is (row, column).
				mCubes[i][j].SetParams(new Vector2(i, j), mWinPattern[i, j] != 0, this);

				cubeGameObject.transform.SetParent(lineObject.transform, false);
				// Starts each cube's half-second fade-in.
				mCubes[i][j].ShowCube(true);
			}
		}

	}

	// ========================================================================
	public void PointerDownAction(Vector2 newCubePosition)
	{
		mPointerIsDown = true;
		// A press counts as entering the pressed cube, so the path can begin or continue there.
		PointerEnterAction(newCubePosition);
	}

	// ========================================================================
	public void PointerUpAction(Vector2 newCubePosition)
	{
		// Only the drag flag is cleared and the path head is kept, so a later press must land next
		// to the head.
		mPointerIsDown = false;
	}

    // ========================================================================
    public void PointerEnterAction(Vector2 newCubePosition)
    {

        if (TouchEnabled == false) {
            return;
        }

        if (mPointerIsDown == false) {
            return;
        }

        // The first cube of a path is marked FirstPass directly, with no adjacency check.
        if (mCurrentPosition.x == -1) {
            mCurrentPosition = newCubePosition;
            mLastPosition = mCurrentPosition;
            mCubes[(int)mCurrentPosition.x][(int)mCurrentPosition.y].VisualState = PatternGameCubeScript.VisualStateEnum.FirstPass;
            mCubes[(int)mCurrentPosition.x][(int)mCurrentPosition.y].SetBreathEffect(true);
			AudioManager.Instance.PlaySound2(AudioManager.Sound_s29_in_game_select, false, 0f, 0.1f);
            return;
        } else if (newCubePosition.Equals(mCurrentPosition)) {
            Debug.Log("This is the same position - ignore");
            return;
        }

		bool goodMove = CheckNewPosition(mLastPosition, mCurrentPosition, newCubePosition);
		if (goodMove) {
			AudioManager.Instance.PlaySound2(AudioManager.Sound_s29_in_game_select, false, 0f, 0.1f);
			// Incrementing the enum moves a cube from Off to FirstPass or from FirstPass to
			// SecondPass; CheckNewPosition has already rejected cubes at SecondPass.
			mCubes[(int)newCubePosition.x][(int)newCubePosition.y].VisualState += 1;
            mCubes[(int)newCubePosition.x][(int)newCubePosition.y].SetBreathEffect(true);

			if(mLastPosition.x != -1) {
                mCubes[(int)mCurrentPosition.x][(int)mCurrentPosition.y].SetBreathEffect(false);
                int level = 1;
				// The heavier line is used when both ends of the step are now at SecondPass, as
				// when a segment is retraced.
				if (mCubes[(int)newCubePosition.x][(int)newCubePosition.y].VisualState == mCubes[(int)mCurrentPosition.x][(int)mCurrentPosition.y].VisualState
					&& mCubes[(int)newCubePosition.x][(int)newCubePosition.y].VisualState == PatternGameCubeScript.VisualStateEnum.SecondPass) {
                    level = 2;
                }

				// Each edge is drawn by its upper or left cube: a step down or right draws from
				// the current cube, and a step up or left draws from the new one.
				if (mCurrentPosition.x < newCubePosition.x) {
					mCubes[(int)mCurrentPosition.x][(int)mCurrentPosition.y].ShowLineDown(level);
				} else if (mCurrentPosition.x > newCubePosition.x) {
					mCubes[(int)newCubePosition.x][(int)newCubePosition.y].ShowLineDown(level);
				} else if (mCurrentPosition.y < newCubePosition.y) {
					mCubes[(int)mCurrentPosition.x][(int)mCurrentPosition.y].ShowLineRight(level);
				} else if (mCurrentPosition.y > newCubePosition.y) {
					mCubes[(int)newCubePosition.x][(int)newCubePosition.y].ShowLineRight(level);
				}
			}

            mLastPosition = mCurrentPosition;
			mCurrentPosition = newCubePosition;

			bool isWin = CheckIfWin();
			if (isWin)
            {
				Debug.Log("Won pattern game!");
				AudioManager.Instance.PlaySound(AudioManager.Sound_s29_level_end);
				for (int i = 0; i < NUM_OF_LINES; i++) {
					for (int j = 0; j < NUM_OF_COLOUMNS; j++) {
						// The one-second delay uses ShowCube's Invoke path, so the last pass is
						// visible before the board fades.
						mCubes[i][j].ShowCube(false, 1f);
					}
				}

                if (on_game_finished != null) {
                    on_game_finished(true);
                }
            } else {
				bool isFailed = CheckIfFailed();
				if( isFailed)
				{
					Debug.Log("Failed pattern game!");

				}
			}
		} else {
			Debug.Log ("Wrong position");
		}
	}

	// ========================================================================
	bool CheckIfWin()
	{
		bool isWin = true;
		for (int i = 0; i < NUM_OF_LINES; i++) {
			for (int j = 0; j < NUM_OF_COLOUMNS; j++) {
				// Stops at the first cell whose pass count differs from the pattern.
				if (mCubes [i] [j].VisualState != (PatternGameCubeScript.VisualStateEnum)mWinPattern [i, j]) {
					isWin = false;
					break;
				}
			}

			if (isWin == false) {
				break;
			}
		}

		return isWin;
	}

	// ========================================================================
	bool CheckIfFailed()
	{
		bool isFailed = false;
        for (int i = 0; i < NUM_OF_LINES; i++) {
            for (int j = 0; j < NUM_OF_COLOUMNS; j++) {
				// True as soon as any cell has been passed more times than the pattern asks for.
				if (mCubes [i] [j].VisualState > (PatternGameCubeScript.VisualStateEnum)mWinPattern [i, j]) {
					isFailed = true;
					break;
				}
			}

			if (isFailed) {
				break;
			}
		}

		return isFailed;
	}

	// ========================================================================
	bool CheckNewPosition(Vector2 lasttPosition, Vector2 currentPosition, Vector2 newCubePosition)
	{
		bool goodMove = false;
		// A step is rejected if the target already has two passes, if it returns straight to the
		// previous cell, or if it is not exactly one row or one column away from the head. For
		// example, with head (2,2) and last (2,1), the step to (3,2) passes, while (2,1) and the
		// diagonal (3,3) fail.
		if (mCubes [(int)newCubePosition.x] [(int)newCubePosition.y].VisualState == PatternGameCubeScript.VisualStateEnum.SecondPass) {
			return false;
		}

		if (lasttPosition.Equals (newCubePosition)) {
			return false;
		}


		if (currentPosition.y == newCubePosition.y) {
			if (currentPosition.x == newCubePosition.x + 1 || currentPosition.x == newCubePosition.x - 1) {
				goodMove = true;
			}
		} else if (currentPosition.x == newCubePosition.x) {
			if (currentPosition.y == newCubePosition.y + 1 || currentPosition.y == newCubePosition.y - 1) {
				goodMove = true;
			}
		}

		return goodMove;
	}

}
