/*
 * Keeps the player's items as a map from GAME_ITEMS values to Image objects parented under a UI
 * panel named "ItemsPanel". AddItem builds each entry: it loads a sprite from Resources, names the
 * object after the enum value and wires tap and drag-start to one handler. The other methods read
 * or change that same dictionary and panel. The panel is looked up only inside AddItem, so
 * ShowBar, HideBar and ClearItems do nothing until an item has been added. Tapping or dragging an
 * item only plays a short overlay message, for a limited number of taps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ItemsManager : Singleton<ItemsManager> {

	public enum GAME_ITEMS
    {
        S2_Cup,
        S3_Broom,
        S3_Hammer,
        S3_Toy,
        S5_Pepper2,
        S5_EmptyCup,
        S5_FireCup,
        S5_Fly,
        S5_LightBolb,
        S5_LoveCup,
        S5_Pepper,
        S6_Birdhead,
        S6_Candy,
        S6_Pen,
        S6_Worm,
        S6_Leaf,
        S7_ToiletPaper,
        S7_ScrewDriver,
        S7_Wheel,
        S27_Coin,
        S28_Spoon,
        S28_String,
        S29_Owl,
        S30_Remote,
        S31_Scissors,
        S31_Coin,
        S31_Coin2,
        S35_Cable,
        S35_Fish1,
        S35_Fish2,
        S36_Eye,
        S36_Worm,
        S37_Mask,
        S38_Tape,
        S39_Guitar,
        S43_Key,
        S43_Battery,
        S44_Stick,
        S44_Bill50,
        S44_Bill100,
        S44_Bill200,
        S44_Bill400,
        S44_Ball,
        S45_Hand,
        S45_Ball1,
        S45_Ball2,
        S46_Bird,
        S46_Bycicle,
        S47_Corc,
        S47_BallonDog,
        S47_Banana,
        S47_Bottle,
        S47_Feather,
        S47_Paper,
        S47_PaperBird,
        S47_Present,
        S47_Ball
    }

    /// <summary>
    /// Holds one entry per item held, because AddItem refuses an item whose key is already present.
    /// The values are the objects AddItem created, and RemoveItem destroys them.
    /// </summary>
    private Dictionary<GAME_ITEMS, GameObject> items = new Dictionary<GAME_ITEMS, GameObject>();

    /// <summary>
    /// Protected, so code outside the class hierarchy cannot call new ItemsManager().
    /// </summary>
    protected ItemsManager() {}

    /// <summary>
    /// Stays null until the first AddItem call finds the panel. ShowBar, HideBar and ClearItems
    /// check it for null; MoveItemToEnd does not.
    /// </summary>
    private GameObject mItemsPanel;
    /// <summary>
    /// Counts every tap and drag start on any item for the object's whole lifetime. ClearItems and
    /// RemoveItem do not reset it, so once it passes the configured limit the message never shows
    /// again.
    /// </summary>
    private int mNumOfTimeTextMessageShowed = 0;

    public void ShowBar() {
        if(mItemsPanel != null)
        {
            mItemsPanel.SetActive(true);
        }
    }

    public void HideBar() {
        if(mItemsPanel != null)
        {
            mItemsPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Lets callers drop an item without triggering the warning that RemoveItem logs when the item
    /// is absent.
    /// </summary>
    public void RemoveIfExist(GAME_ITEMS itemsToCheck)
    {
        if(HaveItem(itemsToCheck))
        {
            RemoveItem(itemsToCheck);
        }
    }

    /// <summary>
    /// A duplicate request only logs a warning and returns before any object is made, so the panel
    /// never gets a second copy of an item.
    /// </summary>
    public void AddItem(GAME_ITEMS itemToAdd) {

        GameObject getItem;
        if(items.TryGetValue(itemToAdd, out getItem))
        {
            Debug.LogWarning("The item " + itemToAdd.ToString() + " already in the list");
            return;
        }

        GameObject itemToAddObj = new GameObject();
        Image addedImage = itemToAddObj.AddComponent<Image>();

        string imagePath = string.Empty;

        // Every GAME_ITEMS value has a case here, so a new enum value needs its own case. The
        // paths are relative to a Resources folder and have no file extension, as Resources.Load
        // expects.
        switch(itemToAdd)
        {
            case GAME_ITEMS.S2_Cup:
                imagePath = "Items/s2_Cup";
                break;
            case GAME_ITEMS.S3_Broom:
                imagePath = "Items/S3_Broom";
                break;
            case GAME_ITEMS.S3_Hammer:
                imagePath = "Items/S3_Hammer";
                break;
            case GAME_ITEMS.S3_Toy:
                imagePath = "Items/S3_Toy";
                break;
            case GAME_ITEMS.S5_Pepper2:
                imagePath = "Items/S5_Pepper2";
                break;
            case GAME_ITEMS.S5_EmptyCup:
                imagePath = "Items/S5_EmptyCup";
                break;
            case GAME_ITEMS.S5_FireCup:
                imagePath = "Items/S5_FireCup";
                break;
            case GAME_ITEMS.S5_Fly:
                imagePath = "Items/S5_Fly";
                break;
            case GAME_ITEMS.S5_LightBolb:
                imagePath = "Items/S5_LightBolb";
                break;
            case GAME_ITEMS.S5_LoveCup:
                imagePath = "Items/S5_LoveCup";
                break;
            case GAME_ITEMS.S5_Pepper:
                imagePath = "Items/S5_Pepper";
                break;
            case GAME_ITEMS.S6_Birdhead:
                imagePath = "Items/S6_Birdhead";
                break;
            case GAME_ITEMS.S6_Candy:
                imagePath = "Items/S6_Candy";
                break;
            case GAME_ITEMS.S6_Pen:
                imagePath = "Items/S6_Pen";
                break;
            case GAME_ITEMS.S6_Worm:
                imagePath = "Items/S6_Worm";
                break;
            case GAME_ITEMS.S6_Leaf:
                imagePath = "Items/S6_Leaf";
                break;
            case GAME_ITEMS.S7_ToiletPaper:
                imagePath = "Items/S7_ToiletPaper";
                break;
            case GAME_ITEMS.S7_ScrewDriver:
                imagePath = "Items/S7_ScrewDriver";
                break;
            case GAME_ITEMS.S7_Wheel:
                imagePath = "Items/S7_Wheel";
                break;
            case GAME_ITEMS.S27_Coin:
                imagePath = "Items/S27_Coin";
                break;
            case GAME_ITEMS.S28_String:
                imagePath = "Items/S28_String";
                break;
            case GAME_ITEMS.S28_Spoon:
                imagePath = "Items/S28_Spoon";
                break;
            case GAME_ITEMS.S29_Owl:
                imagePath = "Items/S29_Owl";
                break;
            case GAME_ITEMS.S30_Remote:
                imagePath = "Items/S30_Remote";
                break;
            case GAME_ITEMS.S31_Coin:
                imagePath = "Items/S31_Coin";
                break;
            case GAME_ITEMS.S31_Coin2:
                imagePath = "Items/S31_Coin2";
                break;
            case GAME_ITEMS.S31_Scissors:
                imagePath = "Items/S31_Scissors";
                break;
            case GAME_ITEMS.S35_Cable:
                imagePath = "Items/S35_Cable";
                break;
            case GAME_ITEMS.S35_Fish1:
                imagePath = "Items/S35_Fish1";
                break;
            case GAME_ITEMS.S35_Fish2:
                imagePath = "Items/S35_Fish2";
                break;
            case GAME_ITEMS.S36_Eye:
                imagePath = "Items/S36_Eye";
                break;
            case GAME_ITEMS.S36_Worm:
                imagePath = "Items/S36_Worm";
                break;
            case GAME_ITEMS.S37_Mask:
                imagePath = "Items/S37_Mask";
                break;
            case GAME_ITEMS.S38_Tape:
                imagePath = "Items/S38_Tape";
                break;
            case GAME_ITEMS.S39_Guitar:
                imagePath = "Items/S39_Guitar";
                break;
            case GAME_ITEMS.S43_Battery:
                imagePath = "Items/S43_Battery";
                break;
            case GAME_ITEMS.S43_Key:
                imagePath = "Items/S43_Key";
                break;
            case GAME_ITEMS.S44_Stick:
                imagePath = "Items/S44_Stick";
                break;
            case GAME_ITEMS.S44_Bill50:
                imagePath = "Items/S44_Bill50";
                break;
            case GAME_ITEMS.S44_Bill100:
                imagePath = "Items/S44_Bill100";
                break;
            case GAME_ITEMS.S44_Bill200:
                imagePath = "Items/S44_Bill200";
                break;
            case GAME_ITEMS.S44_Bill400:
                imagePath = "Items/S44_Bill400";
                break;
            case GAME_ITEMS.S44_Ball:
                imagePath = "Items/S44_Ball";
                break;
            case GAME_ITEMS.S45_Ball1:
                imagePath = "Items/S45_Ball1";
                break;
            case GAME_ITEMS.S45_Ball2:
                imagePath = "Items/S45_Ball2";
                break;
            case GAME_ITEMS.S45_Hand:
                imagePath = "Items/S45_Hand";
                break;
            case GAME_ITEMS.S46_Bycicle:
                imagePath = "Items/S46_Bycicle";
                break;
            case GAME_ITEMS.S46_Bird:
                imagePath = "Items/S46_Bird";
                break;
            case GAME_ITEMS.S47_BallonDog:
                imagePath = "Items/S47_BallonDog";
                break;
            case GAME_ITEMS.S47_Banana:
                imagePath = "Items/S47_Banana";
                break;
            case GAME_ITEMS.S47_Bottle:
                imagePath = "Items/S47_Bottle";
                break;
            case GAME_ITEMS.S47_Corc:
                imagePath = "Items/S47_Corc";
                break;
            case GAME_ITEMS.S47_Feather:
                imagePath = "Items/S47_Feather";
                break;
            case GAME_ITEMS.S47_Paper:
                imagePath = "Items/S47_Paper";
                break;
            case GAME_ITEMS.S47_PaperBird:
                imagePath = "Items/S47_PaperBird";
                break;
            case GAME_ITEMS.S47_Present:
                imagePath = "Items/S47_Present";
                break;
            // S47_Ball reuses the S44_Ball sprite, so the two items look the same in the bar.
            case GAME_ITEMS.S47_Ball:
                imagePath = "Items/S44_Ball";
                break;
        }
        
        // Resources.Load returns null when no sprite exists at the path, which leaves the Image
        // without a sprite instead of throwing.
        addedImage.sprite = Resources.Load<Sprite>(imagePath);

        addedImage.preserveAspect = true;

        // Setting a component's name renames its GameObject. MoveItemToEnd finds items by
        // comparing child names with the enum string, so this name has to stay equal to
        // itemToAdd.ToString().
        addedImage.name = itemToAdd.ToString();

        // Both trigger entries share one callback, so a tap and the start of a drag count the same
        // way in OnUIItemClicked.
        EventTrigger eventTrigger = addedImage.gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry eventPressDown = new EventTrigger.Entry();
        eventPressDown.eventID = EventTriggerType.PointerClick;
        eventPressDown.callback = new EventTrigger.TriggerEvent();
        UnityEngine.Events.UnityAction<BaseEventData> callbackDown = new UnityEngine.Events.UnityAction<BaseEventData>(OnUIItemClicked);
        eventPressDown.callback.AddListener(callbackDown);
        eventTrigger.triggers.Add(eventPressDown);

        EventTrigger.Entry eventBeginDrag = new EventTrigger.Entry();
        eventBeginDrag.eventID = EventTriggerType.BeginDrag;
        eventBeginDrag.callback = new EventTrigger.TriggerEvent();
        eventBeginDrag.callback.AddListener(callbackDown);
        eventTrigger.triggers.Add(eventBeginDrag);

        // The panel is found by name only here and then cached. If no active object has that name,
        // Find returns null and SetParent below throws, so the item is never recorded in the
        // dictionary.
        if(mItemsPanel == null)
        {
            mItemsPanel = GameObject.Find("ItemsPanel");
        }

        // Passing false keeps the object's local position, rotation and scale rather than
        // adjusting them to hold its world position under the new parent.
        itemToAddObj.transform.SetParent(mItemsPanel.transform, false);

        // Recorded last, so the dictionary lists only items whose object was successfully placed
        // on the panel.
        items.Add(itemToAdd, itemToAddObj);

        Debug.Log("Item added: " + itemToAdd);
    }

    /// <summary>
    /// Runs on each tap or drag start of any item. The counter rises every time, and the message
    /// shows only while the counter is at most the configured limit. For example, with a limit of
    /// 3, the first three taps show the message and the fourth and later taps do nothing.
    /// </summary>
    private void OnUIItemClicked(BaseEventData baseEvent)
    {
        mNumOfTimeTextMessageShowed++;

        if(mNumOfTimeTextMessageShowed <= AppConfigurationScript.ItemsManager_NumOfTimeToShowTheMessage)
        {
            ShowMessage();
        }
    }

    /// <summary>
    /// Works on three objects found by name, and each Find must succeed or the calls below throw.
    /// From 0 to 0.3 s the overlay fades to 0.7 alpha while both images grow from zero to full
    /// size. They hold until 2.0 s, then shrink back to zero over 0.3 s while the overlay fades
    /// out, so everything ends at about 2.3 s.
    /// </summary>
    private void ShowMessage()
    {
        //Kick show message animation
        Image image = GameObject.Find("ItemsNoPressMessage").GetComponent<Image>();
        GameObject image1 = GameObject.Find("ItemsNoPressImage1");
        GameObject image2 = GameObject.Find("ItemsNoPressImage2");

        // Both images are set to zero scale before being enabled, so they grow from nothing even
        // if an earlier run left them at another scale.
        image1.transform.localScale = Vector2.zero;
        image2.transform.localScale = Vector2.zero;

        image1.GetComponent<Image>().enabled = true;
        image2.GetComponent<Image>().enabled = true;
        
        // The overlay accepts pointer raycasts only while the message is up.
        // OnShowImageEffectComplete turns this off again.
        image.raycastTarget = true;

        image.DOFade(0.7f, 0.3f);            

        image1.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InOutBack);
        image2.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InOutBack);

        // These tweens act on the same transforms as the grow tweens above. The 2.0 s delay makes
        // them start after the 0.3 s grow has finished, so the two sets do not overlap.
        image2.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InOutBack).SetDelay(2.0f);
        image1.transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InOutBack).SetDelay(2.0f);

        // Only the fade-out reports completion. It ends at the same moment as the shrink tweens,
        // so raycasts are switched off once the whole message has gone.
        image.DOFade(0.0f, 0.3f).SetDelay(2.0f).OnComplete(()=>{
            OnShowImageEffectComplete();
        });     
    }

    /// <summary>
    /// Finds the overlay again by name instead of keeping a reference from ShowMessage. The two
    /// images stay enabled, but at zero scale.
    /// </summary>
    private void OnShowImageEffectComplete()
    {
        Image image = GameObject.Find("ItemsNoPressMessage").GetComponent<Image>();

        image.raycastTarget = false;
    }    

    /// <summary>
    /// Finds the child whose name equals the enum string set in AddItem and gives it the first
    /// sibling index on the panel. If no child matches, nothing changes. mItemsPanel must already
    /// have been set by an AddItem call.
    /// </summary>
    public void MoveItemToEnd(GAME_ITEMS itemToMove)
    {
        for(int iter = 0; iter < mItemsPanel.transform.childCount; iter++)
        {
            if(mItemsPanel.transform.GetChild(iter).name.Equals(itemToMove.ToString()))
            {
                mItemsPanel.transform.GetChild(iter).transform.SetAsFirstSibling();
                break;
            }
        }
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so the object stays on the panel until
    /// then even though the dictionary no longer lists it.
    /// </summary>
    public void RemoveItem(GAME_ITEMS itemToRemove) {
        GameObject getItem;
        if(items.TryGetValue(itemToRemove, out getItem))
        {
            items.Remove(itemToRemove);
            Destroy(getItem);

            Debug.Log("Item removed: " + itemToRemove);
        }
        else
        {
            Debug.LogWarning("The item " + itemToRemove.ToString() + " is not in the list");
        }
    }

    /// <summary>
    /// Destroys every child of the panel, from the last index down, including any child not listed
    /// in the dictionary. For example, with 3 children iter takes the values 3, 2 and 1 and
    /// destroys indexes 2, 1 and 0. The dictionary is cleared only when the panel reference exists.
    /// </summary>
    public void ClearItems() {
        if(mItemsPanel != null)
        {
            for(int iter = mItemsPanel.transform.childCount; iter > 0 ; iter--)
            {
                Destroy(mItemsPanel.transform.GetChild(iter - 1).gameObject);
            }
            items.Clear();
        }
    }

    /// <summary>
    /// Checks only the dictionary, not the panel's children.
    /// </summary>
    public bool HaveItem(GAME_ITEMS itemToCheck) {
        GameObject getItem;
        return items.TryGetValue(itemToCheck, out getItem);
    }

    /// <summary>
    /// The array follows the dictionary's enumeration order, not the order of the children on the
    /// panel, so MoveItemToEnd does not change it.
    /// </summary>
    public GAME_ITEMS[] GetAllItems() {
        GAME_ITEMS[] itemsAll = new GAME_ITEMS[items.Count];

        int counter = 0;
        foreach (var item in items)
        {
            itemsAll[counter] = item.Key;
            counter++;
        }
        return itemsAll;
    }

    /// <summary>
    /// Adds items in array order. A repeated entry, or an item already held, only logs a warning
    /// and is skipped.
    /// </summary>
    public void AddItems(GAME_ITEMS[] itemsToAdd) {

        for(int iter = 0; iter < itemsToAdd.Length; iter++)
        {
            AddItem(itemsToAdd[iter]);
        }
    }
}
