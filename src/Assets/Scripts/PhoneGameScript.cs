
/*
 * Runs a phone mini-game in which the player builds a four-icon message by tapping a grid of
 * emoticons. Start finds the four icon renderers and the emoticon sheet by child name, plays the
 * show animation and attaches OnClicked to the buttons image's EventTrigger. Each tap is mapped to
 * a cell of a 7-by-4 grid. That cell is cut from the sheet texture into the next icon slot, and
 * its index goes into mMessageContent; the X button removes the last icon. Sending plays the hide
 * animation, and HideAnimationFinished turns the four indices into a message type, raises
 * event_phoneGameFinished and destroys the phone.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PhoneGameScript : MonoBehaviour {

    /// <summary>
    /// Sets the size of both per-slot arrays and caps how many taps OnClicked accepts.
    /// </summary>
    private static int NUM_OF_ICONS_IN_MESSAGE = 4;

    /// <summary>
    /// Event payload; messageIcons is filled only for Custom messages and is null for the fixed
    /// types.
    /// </summary>
    public class PhoneMessageData
    {
        public Sprite[] messageIcons;
        public PhoneMessageTypeEnum messageType;
    }

    public enum PhoneMessageTypeEnum
    {
        Custom,
        SharkMad,
        FeedFish,
        Selfie,
    }

    // Icons that make up the message
    private int[] mMessageContent;

    // Sprite renderers of ICONS 1, 2, 3, 4
    private SpriteRenderer[] mPhoneMessageIcons;

    private SpriteRenderer mPhoneButtonsSpriteRenderer;

    private int mCurrentDigitIndex;
    private Animator mAnimator;
    private Sprite[] mMessageSpites;
    public int[] MessageSharkMad = new int[]{16, 19, 10, 7};


    void Start () 
    {
        // -1 marks an empty slot. OnUIXButtonPressed restores it, and a -1 never matches a fixed
        // message.
        mMessageContent = new int[NUM_OF_ICONS_IN_MESSAGE];
        for (int i = 0; i < mMessageContent.Length; i++)
        {
            mMessageContent[i] = -1;
        }

        mMessageSpites = new Sprite[NUM_OF_ICONS_IN_MESSAGE];

        mPhoneMessageIcons = new SpriteRenderer[NUM_OF_ICONS_IN_MESSAGE];
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

        // Children are matched by exact name; a missing child leaves its slot null, and the first
        // use of that slot would then throw.
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (spriteRenderers[i].name == "PhoneIcon1")
            {
                mPhoneMessageIcons[0] = spriteRenderers[i];
            }
            else if (spriteRenderers[i].name == "PhoneIcon2")
            {
                mPhoneMessageIcons[1] = spriteRenderers[i];
            }
            else if (spriteRenderers[i].name == "PhoneIcon3")
            {
                mPhoneMessageIcons[2] = spriteRenderers[i];
            }
            else if (spriteRenderers[i].name == "PhoneIcon4")
            {
                mPhoneMessageIcons[3] = spriteRenderers[i];
            }
            else if (spriteRenderers[i].name == "PhoneIcon4")
            {
                mPhoneMessageIcons[3] = spriteRenderers[i];
            }
            else if (spriteRenderers[i].name == "PhoneEmoticons")
            {
                mPhoneButtonsSpriteRenderer = spriteRenderers[i];
            }
        }

        mAnimator = GetComponent<Animator>();

        mCurrentDigitIndex = 0;
        mAnimator.Play("PhoneGameShowAnimation");

        // GameObject.Find looks up an active object by name, and each Start adds one more listener
        // entry to that trigger.
        EventTrigger trigger = GameObject.Find("PhoneButtonsImage").GetComponent<EventTrigger>();
        AddEventTriggerListener(trigger, EventTriggerType.PointerClick, OnClicked);
	}

    /// <summary>
    /// A new entry with its own TriggerEvent is appended, so entries already on the trigger keep
    /// firing as well.
    /// </summary>
    public static void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, System.Action<BaseEventData> callback)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(new UnityEngine.Events.UnityAction<BaseEventData>(callback));
        trigger.triggers.Add(entry);
    }

    void OnClicked(BaseEventData eventData)
    {
        // Taps after the fourth icon are ignored until the X button frees a slot.
        if(mCurrentDigitIndex < NUM_OF_ICONS_IN_MESSAGE)
        {
            PointerEventData pointerEventData = (PointerEventData)eventData;
            Vector2 localCursor;
            RectTransform displayArea = GameObject.Find("PhoneButtonsImage").GetComponent<RectTransform>();
            // The tap is dropped if it cannot be projected into the rectangle's plane.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(displayArea, pointerEventData.position, pointerEventData.pressEventCamera, out localCursor))
                return;

            // Cell size in sheet pixels for a 7-column by 4-row layout, e.g. a 700x400 sheet gives
            // 100x100 cells.
            float imageWidth = mPhoneButtonsSpriteRenderer.sprite.rect.width / 7;
            float imageHeight = mPhoneButtonsSpriteRenderer.sprite.rect.height / 4;

            // Truncating to int gives the column; with a 700-wide display area, local x = 0 gives
            // (0+340)/100 = 3.4, so column 3. Rows count from the bottom because local y grows
            // upward.
            float columnIndex = (int)((localCursor.x + 340) / (displayArea.rect.width / 7));
            float rowIndex = (int)((localCursor.y + 200) / (displayArea.rect.height / 4));

            Sprite newSprite = new Sprite();
            // Texture rects start at the bottom-left, matching the bottom-up row index: column 3,
            // row 1 on a 100-pixel grid gives the rect (300, 100, 100, 100).
            Rect newSpriteRect = new Rect(imageWidth * columnIndex, imageHeight * rowIndex, imageWidth, imageHeight);

            newSprite = Sprite.Create(mPhoneButtonsSpriteRenderer.sprite.texture, newSpriteRect, new Vector2(0.5f, 0.5f), 100);
            mPhoneMessageIcons[mCurrentDigitIndex].sprite = newSprite;

            // This is the location inside the Button image
            int absolutePos =(int)(rowIndex * 7 + columnIndex);

            Debug.Log("Column: " + columnIndex + ", row: " + rowIndex + ", Absolute position: " + absolutePos);
            mMessageContent[mCurrentDigitIndex] = absolutePos;
            mCurrentDigitIndex++;
        }
    }

    public static void ShowPhone()
    {
        // Only the prefab is created here; its Start does all the setup.
        GameObject phone = (GameObject)Instantiate(Resources.Load("PhoneGame", typeof(GameObject)));
    }

    public void OnUISendButtonPressed()
    {
        // The message is not evaluated here; that happens in HideAnimationFinished once it is
        // called.
        mAnimator.Play("PhoneGameHideAnimation");
    }

    public void OnUIXButtonPressed()
    {
        // Removes only the most recent icon; with no icons entered it does nothing.
        if (mCurrentDigitIndex > 0)
        {
            mCurrentDigitIndex--;
            mPhoneMessageIcons[mCurrentDigitIndex].sprite = null;
            mMessageContent[mCurrentDigitIndex] = -1;
        }
    }

    public void HideAnimationFinished()
    {
        PhoneMessageData messageData = new PhoneMessageData();

        // Any slot still at -1 fails all three checks, so an incomplete message is treated as
        // Custom.
        if (mMessageContent[0] == 10 && mMessageContent[1] == 2 && mMessageContent[2] == 11 && mMessageContent[3] == 1)
        {
            messageData.messageType = PhoneMessageTypeEnum.FeedFish;
        }
        else if (mMessageContent[0] == 16 && mMessageContent[1] == 19 && mMessageContent[2] == 10 && mMessageContent[3] == 7)
        {
            messageData.messageType = PhoneMessageTypeEnum.SharkMad;
        }
        else if (mMessageContent[0] == 9 && mMessageContent[1] == 10 && mMessageContent[2] == 5 && mMessageContent[3] == 6)
        {
            messageData.messageType = PhoneMessageTypeEnum.Selfie;
        }
        else
        {
            messageData.messageType = PhoneMessageTypeEnum.Custom;
            // The current slot sprites are copied; an empty slot contributes a null sprite.
            messageData.messageIcons = new Sprite[NUM_OF_ICONS_IN_MESSAGE];
            messageData.messageIcons[0] = mPhoneMessageIcons[0].sprite;
            messageData.messageIcons[1] = mPhoneMessageIcons[1].sprite;
            messageData.messageIcons[2] = mPhoneMessageIcons[2].sprite;
            messageData.messageIcons[3] = mPhoneMessageIcons[3].sprite;
        }

        // Listeners get the message data first, and then the phone object is destroyed.
        Singleton<EventManagerScript>.Instance.TriggerEvent("event_phoneGameFinished", messageData);

        Destroy(gameObject);
    }
}
