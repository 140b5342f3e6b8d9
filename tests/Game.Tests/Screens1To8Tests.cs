/*
 * Plays the first chapter's rooms, indices 2 to 9, from each room's checkpoint to its exit,
 * clicking named marks and advancing the engine clock by the seconds each animation needs. Between
 * clicks it checks clip sequences, inventory contents, per-screen state flags, the hint each
 * screen offers and the saved checkpoint. Items and flags that another room would provide are set
 * directly on ItemsManager or the state objects, so each test stands alone. The private helpers at
 * the end drive the riddles, the safe keypad, the mini-game buttons and the lookup of a mark
 * inside a screen's root.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Screens1To8Tests : GameTest
{
	/// <summary>
	/// Screen1 at index 2. The woman ignores the first click, the flower brings up the red light,
	/// the red ball answers only once heroRedIdle plays, and the woman then ends the room with
	/// checkpoint 3.
	/// </summary>
	[Fact]
	public void Screen1GoesFromTheFlowerThroughTheRedLightToItsFinishOnItsSequencesEnds()
	{
		ContinueAt(2);
		GAF.Core.GAFBakedMovieClip man = GameObject.Find("man_desk").GetComponent<GAF.Core.GAFBakedMovieClip>();
		Assert.Equal("heroIdle1", man.currentSequence.name);
		Click("UIWomanImage"); // hidden until the red light is gone
		Assert.Equal("heroIdle1", man.currentSequence.name);

		Click("UIFlowerImage");
		Assert.Equal("heroRed", man.currentSequence.name);
		Click("UIRedBallImage");
		Assert.Equal("heroRed", man.currentSequence.name); // not clickable until the red light is up
		EngineHost.Run(1f);
		Assert.Equal("heroRedIdle", man.currentSequence.name);
		Click("UIRedBallImage", 1.1f);
		Assert.Equal("heroIdle2", man.currentSequence.name);

		Click("UIWomanImage", 1.1f);
		// The checkpoint is already in playerData and in the saved data at this point, two seconds
		// before the index changes.
		Assert.Equal(3, Game.playerData.general.lastScreenPlayed);
		Assert.Equal(3, SavedData().general.lastScreenPlayed);
		EngineHost.Run(2f);
		Assert.Equal(3, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// The red light alone marks the hint tutorial as shown. The table stays hidden until the
	/// picture hint has been opened and closed.
	/// </summary>
	[Fact]
	public void Screen2GoesFromTheRedLightThroughTheHintTutorialAndTheCupOfWaterToItsFinish()
	{
		ContinueAt(3);
		Click("UIPressRedLightImage", 2.1f);
		Assert.Equal("idle1", Clip("water2a_baked").currentSequence.name);
		Assert.True(SavedData().general.hintTutorialShowed);
		Assert.False(Canvas(typeof(Screen2Manager), "UIPressWholeTableImage").activeSelf); // the table waits for the tutorial's picture hint

		EngineHost.Click(GameObject.Find("PicHintImage"));
		EngineHost.Run(1f);
		GameObject.Find("PictureHintCanvas(Clone)").SendMessage("OnXButtonClick");
		EngineHost.Run(0.6f);
		Click("UIPressWholeTableImage", 2.1f);
		Assert.Equal("stop", Clip("hero_baked").currentSequence.name);

		Click("UIPureWaterImage", 1.1f);
		Assert.Equal("tap", Clip("hero_baked").currentSequence.name); // no cup: the water runs away
		Click("UITakeCupImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S2_Cup));
		Assert.False(Canvas(typeof(Screen2Manager), "UITakeCupImage").activeSelf);

		// The same table click that let the water run away now uses up the cup and ends the room
		// with checkpoint 4.
		Click("UIPressWholeTableImage", 1.1f);
		Assert.False(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S2_Cup));
		Assert.Equal(4, SavedData().general.lastScreenPlayed);
		EngineHost.Run(3f);
		Assert.Equal(4, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Screen3 needs the toy for the hammer, the broom for the toy, and the hammer for the glass.
	/// It is then caught once before the switch and the machine, clicked 0.5 seconds apart, open
	/// the exit.
	/// </summary>
	[Fact]
	public void Screen3GoesFromThePinyataAndTheBroomThroughTheHammerAndTheBossToItsFinish()
	{
		ContinueAt(4);
		ScreenRoots[typeof(Screen3Manager)].SendMessage("OnStartAnimationFinished"); // the walk-in animation's event
		EngineHost.Run(1.1f);
		Click("UIPinyataPositionImage", 2.1f);
		Assert.Equal("idle2", Clip("hero3_baked").currentSequence.name); // kicked the pinyata: nothing falls out
		Click("UI_ARGoRightPositionImage", 4.1f); // the curtain closes and opens on the right side
		Assert.Equal("open", Clip("hero_boss_baked").currentSequence.name);
		Click("UISwitchPositionImage", 1.1f);
		Assert.Equal("idleNo", Clip("hero_boss_baked").currentSequence.name); // nothing to break the glass with
		Click("UIBroomPositionImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Broom));

		// Back on the left, the broom-armed pinyata click yields the toy, and the broom is used
		// up.
		Click("UI_ALGoLeftPositionImage", 3.1f);
		Click("UIPinyataPositionImage", 1.1f);
		Click("UITakeToyPositionImage", 2.4f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Toy));
		Assert.False(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Broom));
		Click("UI_ARGoRightPositionImage", 4.1f);
		Click("UIMachineRightPositionImage", 1.1f);

		GAF.Core.GAFBakedMovieClip man = Clip("man3_baked");
		// Waits until the man holds the hammer so that the first tool click is refused, then until
		// idle1, when the tool can be taken.
		RunUntil(() => man.currentSequence.name == "idleHammer");
		Click("UIToolPositionImage", 1.1f);
		Assert.Equal("no", Clip("hero_boss_baked").currentSequence.name); // the man is holding his hammer
		RunUntil(() => man.currentSequence.name == "idle1");
		Click("UIToolPositionImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Hammer));
		Assert.False(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Toy));
		Click("UISwitchPositionImage", 2.1f);
		Assert.False(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S3_Hammer)); // the glass is broken

		Click("UISwitchPositionImage", 2.1f);
		Assert.Equal("bossShout", Clip("boss_baked").currentSequence.name); // not hidden: caught, and the room starts over
		EngineHost.Run(5f);
		// Still index 4 after five seconds: being caught restarts the room in place instead of
		// moving on.
		Assert.Equal(4, Screens.currentScreen);
		Click("UISwitchPositionImage", 0.5f);
		Click("UIMachinePositionImage", 2.1f);
		Assert.Equal("idle2", Clip("boss_baked").currentSequence.name);
		Click("UI_ARExitPositionImage", 1.1f);
		Assert.Equal(5, SavedData().general.lastScreenPlayed);
		EngineHost.Run(2f);
		Assert.Equal(5, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen4GoesFromTheStairsAndTheElevatorThroughTheSymbolsLockToItsFinish()
	{
		// Screen4 at index 5. The elevator breaks after one ride, and the symbols lock is solved
		// in two visits, with the hint changing at each stage.
		ContinueAt(5);
		Screen4Manager screen = ScreenRoots[typeof(Screen4Manager)].GetComponent<Screen4Manager>();
		Click("UIGoToStairsLeftPositionImage", 2.1f);
		Click("UIElevatorPositionImage", 1.1f);
		Click("UIElevatorPositionImage", 1.1f);
		// GetPicHintIndex(false) is read at three stages, so it follows progress: in the elevator,
		// after the lock has been seen, and one symbol short of the order.
		Assert.Equal(HintsManager.SCREEN4__IN_ELEVATOR, screen.GetPicHintIndex(false));
		Click("UIElevatorOutPositionImage", 1.1f);
		Assert.False(Canvas(typeof(Screen4Manager), "UIElevatorPositionImage").activeSelf); // the elevator is broken now

		Click("UIElevatorGamePositionImage", 2.7f);
		// One press on button 0 shows symbol1 in Game0Image.
		Click("NM_GameButton0Image");
		Assert.Equal("symbol1", GameObject.Find("Game0Image").GetComponent<Image>().sprite.name);
		Click("NM_GameButtonCloseImage", 1.5f);
		Assert.Equal("outGame", Clip("hero4_baked").currentSequence.name);
		Assert.Equal(HintsManager.SCREEN4__KEY_UNLOCKS_LOCK, screen.GetPicHintIndex(false));

		Click("UIElevatorGamePositionImage", 2.7f);
		// Press(button, times) clicks one button repeatedly: Press(1, 2) is two clicks on
		// NM_GameButton1Image.
		Press(1, 2); Press(3, 3); Press(4, 4);
		Assert.Equal(HintsManager.SCREEN4__HALF_SOLUTION, screen.GetPicHintIndex(false)); // one symbol away from the order
		Press(0, 4); Press(1, 4); Press(2, 4); Press(4, 2);
		// Still index 5 before the last press; the last press on button 4 completes the order.
		Assert.Equal(5, Screens.currentScreen);
		Press(4, 1);
		EngineHost.Run(1.6f);
		Assert.Equal("finish", Clip("hero4_baked").currentSequence.name);
		EngineHost.Run(1f);
		Assert.Equal(6, SavedData().general.lastScreenPlayed);
		EngineHost.Run(3f);
		Assert.Equal(6, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen5GoesFromTheLightThroughThePictureTheSafeTheFireCoffeeAndTheFlyToTheLeftRoom()
	{
		// Screen5 at index 6 is done in one pass: light bulb, sliding picture, safe, fire coffee
		// and fly. The left room's bird head is added directly, and the test ends by moving to
		// index 7.
		ContinueAt(6);
		GameObject screen5 = ScreenRoots[typeof(Screen5Manager)];
		Screen5Manager screen = screen5.GetComponent<Screen5Manager>();
		Assert.Equal(HintsManager.SCREEN5__TAKE_LIGHT, screen.GetPicHintIndex(false));
		Click("UILightImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LightBolb));
		Assert.Equal(HintsManager.SCREEN5__CLICK_PICTURE, screen.GetPicHintIndex(false));

		Click("UIPictureGamePositionImage");
		screen5.SendMessage("PictureInAnimationFinished"); // the picture's animation events
		Press(1, 1);
		Assert.Equal("GamePic0", GameObject.Find("Game1Image").GetComponent<Image>().sprite.name); // the piece slid into the gap
		Click("NM_GameButtonCloseImage");
		screen5.SendMessage("PictureOutAnimationFinished");
		Click("UIPictureGamePositionImage");
		screen5.SendMessage("PictureInAnimationFinished");
		foreach (int button in new[] { 1, 3, 2, 4, 5, 3, 2, 0, 1, 3, 5, 4, 2, 0 }) // from the pieces in order again
		{
			Press(button, 1);
		}
		// Fourteen single presses win the game. A rate-us popup follows 2.1 seconds later and is
		// left open.
		Assert.True(Game.screen5State.WonPictureGame);
		EngineHost.Run(2.1f);
		Assert.True(Game.popupsManager.RateUsPopupOpen);
		screen5.SendMessage("PictureOutAnimationFinished");
		Click("UIPictureGamePositionImage", 1.1f);
		Assert.True(Game.screen5State.PicIsDown);

		// The code popup only goes away after its hide animation's event and one more engine step.
		Click("UIPicCodePositionImage");
		GameObject picCode = GameObject.Find("PicCodeCanvas(Clone)");
		Assert.Equal("PicCodeShowAnimation", picCode.GetComponent<Animator>().LastPlayed);
		Click("NM_PictureCloseImage");
		Assert.Equal("PicCodeHideAnimation", picCode.GetComponent<Animator>().LastPlayed);
		picCode.SendMessage("OnHideAnimationFinished");
		EngineHost.Step();
		Assert.True(picCode == null);

		Click("UIPictureGamePositionImage", 1.1f);
		// Locker clicks one keypad button per digit. The first code leaves the safe at safeUp; the
		// second opens it.
		Locker(1, 2, 3, 4);
		EngineHost.Run(1f);
		Assert.Equal("safeUp", Clip("locker5c_baked").currentSequence.name); // a wrong code: the safe stays shut
		Locker(1, 5, 4, 6);
		EngineHost.Run(1.7f);
		Click("UITakeFireFromSafeImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Pepper2));

		Click("UICoffeePositionImage", 1.1f);
		Click("UICoffeeLoveImage", 1.1f);
		Assert.Equal("no", Clip("hero5c_baked").currentSequence.name);
		// The pepper click moves the hint to SCREEN5__REMEMBER_COFFEE_MACHINE. The first fire
		// click uses up S5_Pepper, and the second brews the cup that is then taken as S5_FireCup.
		Click("UIPepperPositionImage", 1.1f);
		Assert.Equal(HintsManager.SCREEN5__REMEMBER_COFFEE_MACHINE, screen.GetPicHintIndex(false));
		Click("UICoffeeFireImage", 1.1f);
		Assert.True(Game.screen5State.FireIsActivatedInMachine);
		Assert.False(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Pepper));
		Click("UICoffeeFireImage", 1.1f);
		Click("UICoffeeTakeCupImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_FireCup));

		ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S6_Birdhead); // from the left room
		Assert.Equal(HintsManager.SCREEN5__NEED_FLY, screen.GetPicHintIndex(false));
		// The catch depends on timing. Clicked past frame 10 the bird stays idle; clicked at frame
		// 2 or below the fly is caught.
		Click("UIFlyPositionImage", 3.1f);
		GAF.Core.GAFBakedMovieClip fly = Clip("fly5_baked");
		RunUntil(() => fly.currentFrameNumber > 10);
		Click("UIFlyGamePositionImage", 1.1f);
		Assert.Equal("idle", Clip("bird5a_baked").currentSequence.name); // missed: the fly was too far
		RunUntil(() => fly.currentFrameNumber <= 2);
		Click("UIFlyGamePositionImage", 3.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_Fly));

		Click("UI_ALGoLeftScreenImage", 3f);
		Assert.Equal(7, Screens.currentScreen);
		Assert.Equal(6, SavedData().general.lastScreenPlayed); // the room next door is not a checkpoint
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen6GoesFromTheWormAndTheBookThroughTheFanTheLoveCoffeeAndTheBoardToThePartyAndItsFinish()
	{
		// Starts in the right room and walks left so that Screen6 is entered as a player would. It
		// then adds what the right room gives before reading the hint.
		ContinueAt(6);
		Click("UI_ALGoLeftScreenImage", 3f);
		Assert.Equal(7, Screens.currentScreen);
		ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_LightBolb); // what the right room gives
		ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_FireCup);
		Game.screen5State.FireIsActivatedInMachine = true;
		Screen6Manager screen = ScreenRoots[typeof(Screen6Manager)].GetComponent<Screen6Manager>();
		Assert.Equal(HintsManager.SCREEN6__SWITCH_PIG_COFFEE, screen.GetPicHintIndex(false));

		Click("UIBookImage", 0.5f);
		GameObject book = GameObject.Find("BookCanvas(Clone)");
		// The book opens with an x scale of 1.7, compared to three decimal places.
		Assert.Equal(1.7f, GameObject.Find("BookContainer").transform.localScale.x, 3);
		// Left then right lands on book/pages0002.
		book.SendMessage("OnUIBookLefttArrowPress");
		book.SendMessage("OnUIBookRightArrowPress");
		Assert.Equal("book/pages0002", GameObject.Find("BookCurrentImage").GetComponent<Image>().sprite.name);
		book.SendMessage("OnUIBookClosePress");
		EngineHost.Run(0.4f);
		Assert.True(book == null);
		Click("UIWormImage", 1.1f);
		Click("UIFanImage", 1.1f);
		Assert.Equal("fanNo", Clip("hero6g_baked").currentSequence.name); // nothing to put on the fan yet

		Click("UIDeskRightImage", 1.1f);
		GAF.Core.GAFBakedMovieClip pig = Clip("pig3d_baked");
		// The coffee is given to the pig only while it plays eat.
		RunUntil(() => pig.currentSequence.name == "eat");
		Click("UIPigCoffeeImage", 2.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_EmptyCup)); // the pig drank the fire coffee and spat the bird's head
		Click("UIBackFromUnder", 1.1f);
		Click("UIBirdHeadPositinImage", 1.1f);
		Click("UIFanImage", 1.1f);
		Click("UIExitFanImage", 1.1f);
		Click("UILightPositionImage", 1.1f);
		Assert.Equal(HintsManager.SCREEN6__NEED_PUT_LIGHT_BULB, screen.GetPicHintIndex(false));
		Click("UILightPositionImage", 1.1f);
		Assert.False(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LightBolb));
		ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S5_Fly); // from the right room's fly game
		Click("UILightPositionImage", 1.1f);
		Assert.True(Game.screen6State.FlyIsOut);

		Click("UIFanImage", 3.1f); // the fly blows over to the bird
		Click("UIFanImage", 3.1f); // to the carrot, which drops the pen
		Assert.True(Game.screen6State.PenIsDown);
		Click("UIFanImage", 5.1f); // to the pineapple lady: fire, and the carrot's leaf falls
		Assert.True(Game.screen6State.LeafIsDown);
		Click("UIExitFanImage", 1.1f);
		Click("UIBunnyImage", 4.1f); // under the desk to the left, and the worm goes to the bunny
		Assert.True(Game.screen6State.CandyIsDown);
		Click("UICandyImage", 1.1f);
		Click("UILeafPositionImage", 1.1f);
		Click("UIDeskCenterImage", 1.1f);
		Click("UIPenPositionImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Pen));

		Click("UIBackFromUnder", 2.1f);
		Click("UI_ARGoToRightScreenImage", 4f); // to the coffee machine and back with a love coffee
		Assert.Equal(6, Screens.currentScreen);
		Assert.Equal("goIdle", Clip("hero5c_baked").currentSequence.name); // back in the room: no elevator this time
		// Each coffee step is clicked twice, and the love coffee is then taken as S5_LoveCup.
		Click("UICoffeePositionImage", 1.1f);
		Click("UICoffeePositionImage", 1.1f);
		Click("UICoffeeLoveImage", 1.1f);
		Click("UICoffeeLoveImage", 1.1f);
		Click("UICoffeeTakeCupImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S5_LoveCup));
		Click("UI_ALGoLeftScreenImage", 5f);
		Assert.Equal(7, Screens.currentScreen);

		Click("UIDeskLeftImage", 3.1f);
		GAF.Core.GAFBakedMovieClip pineapple = Clip("pineApple6b_baked");
		RunUntil(() => pineapple.currentSequence.name == "lady_idle");
		Click("UIPineappleCupImage", 1.1f);
		Assert.True(Game.screen6State.pineapple_in_love);
		Click("UI_ALExitLeftImage", 1.1f);
		Assert.Equal("under3back", Clip("hero6g_baked").currentSequence.name); // the bunny won't let him out
		Click("UIBoardImage", 2.1f);
		Assert.Equal("dance", pig.currentSequence.name);
		Assert.False(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S6_Pen));

		Click("UI_ALExitLeftImage", 1.1f);
		// Finishing part 1 also empties the inventory. Checkpoint 8 is saved only after the
		// rate-us popup is dismissed with OnAskMeLaterButtonPressed.
		Assert.True(SavedData().general.playerFinishedPart1);
		Assert.Empty(ItemsManager.Instance.GetAllItems());
		Assert.Equal(7, Screens.currentScreen); // the rate-us popup first
		EngineHost.Run(1.1f);
		GameObject.Find("RateUsCanvas(Clone)").SendMessage("OnAskMeLaterButtonPressed");
		EngineHost.Run(1.1f);
		Assert.Equal(8, SavedData().general.lastScreenPlayed);
		EngineHost.Run(3f);
		Assert.Equal(8, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Without an approved purchase, the buy press leaves part2Open false and returns the game to
	/// index 0, keeping checkpoint 8.
	/// </summary>
	[Fact]
	public void Screen7ShowsTheUnpaidChapter2PopupWhoseFailedPurchaseLeadsToTheMainMenu()
	{
		ContinueAt(8);
		GameObject popup = GameObject.Find("BuyMoreContentCanvas(Clone)");
		Assert.Equal(BuyMoreContentCanvasScript.ChapterTypeEnum.Chapter2, popup.GetComponent<BuyMoreContentCanvasScript>().mChapter);
		Assert.False(Canvas(typeof(Screen7Manager), "UIDoorRightImage").activeSelf); // the room waits behind the popup

		// The popup's three messages are sent by hand in the order pop-in, buy, pop-out.
		popup.SendMessage("OnPopinAnimationFinished"); // the popup's animation events
		popup.SendMessage("UIOnBuyButtonPressed");
		popup.SendMessage("OnPopoutAnimationFinished");
		EngineHost.Run(3f);
		Assert.Equal(0, Screens.currentScreen);
		Assert.False(SavedData().payment.part2Open);
		Assert.Equal(8, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen7BehindTheChapter2PurchaseGoesThroughTheDoorsTheScrewdriverAndTheRiddlesToThePipeRoom()
	{
		ContinueAt(8);
		// The chapter 2 product is approved before the buy press, so the same three messages now
		// open part 2.
		UnityEngine.Purchasing.StandInStore.ApproveNextPurchase(Constants.IAP_GAME_PART_2a);
		GameObject popup = GameObject.Find("BuyMoreContentCanvas(Clone)");
		popup.SendMessage("OnPopinAnimationFinished");
		popup.SendMessage("UIOnBuyButtonPressed");
		popup.SendMessage("OnPopoutAnimationFinished");
		// One engine step is enough for part2Open to be saved and the right door to show.
		EngineHost.Step();
		Assert.True(SavedData().payment.part2Open);
		Assert.True(Canvas(typeof(Screen7Manager), "UIDoorRightImage").activeSelf);

		Click("UIDoorOOOImage", 1.1f);
		Assert.Equal("no", Clip("hero7b_baked").currentSequence.name); // out of order
		Click("UIDoorRightImage", 1.1f);
		Click("UIDoorRightImage", 1.1f);
		Assert.Equal("idle_A", Clip("hero7b_baked").currentSequence.name); // knocked: nobody opens without toilet paper
		Click("UIDoorLeftImage", 1.1f);
		Click("UIDoorLeftImage", 1.1f);
		Assert.True(Game.screen7State.IsLeftDoorOpen);
		Click("UIDoorLeftImage", 1.1f);
		Assert.Equal("flash_empty", Clip("toilet_B7_baked").currentSequence.name); // no water in the pipes yet
		Game.screen8State.WaterIsOpen = true; // opened in the pipe room
		Click("UIDoorLeftImage", 1.1f);
		Assert.False(Canvas(typeof(Screen7Manager), "UIScrewDriverImage").activeSelf); // it was swept away in the flush
		Click("UIDoorLeftImage");
		Click("UIScrewDriverImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_ScrewDriver));

		ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S7_ToiletPaper); // from the far office
		Click("UIDoorRightImage", 1.1f);
		Click("UIDoorRightImage", 1.1f);
		Assert.True(Game.screen7State.AlreadyGaveToiletPaper);
		Click("UIDoorRightImage", 1.1f);
		Screen7Manager screen = ScreenRoots[typeof(Screen7Manager)].GetComponent<Screen7Manager>();
		EngineHost.Run(3.5f);
		// Answer with false picks the option after the solution, so the riddles end at once.
		Answer(screen, false); // a wrong answer ends the riddles
		EngineHost.Run(1f);
		Assert.Equal("idle_A", Clip("hero7b_baked").currentSequence.name);
		Click("UIDoorRightImage", 1.1f);
		Click("UIDoorRightImage", 1.1f);
		// Answers NUM_OF_RIDDLES_TO_PASS_IN_SCREEN7 riddles right, waiting 3.5 seconds for each to
		// appear. Only the first also spends the 50/50 picture hint, and the last gives S7_Wheel.
		for (int riddle = 0; riddle < AppConfigurationScript.NUM_OF_RIDDLES_TO_PASS_IN_SCREEN7; riddle++)
		{
			EngineHost.Run(3.5f);
			if (riddle == 0)
			{
				Assert.Equal(HintsManager.SCREEN7_RIDDLE_50_50, screen.GetPicHintIndex(false));
				Screens.OnPicHintPressed(); // the picture hint takes away two wrong answers
				// Exactly two options stop taking raycasts, and the solution keeps it; Solution is
				// 1-based, hence the minus one.
				Assert.Equal(2, Options().Count(option => !option.raycastTarget));
				Assert.True(Options()[Solution(screen) - 1].raycastTarget);
			}
			Answer(screen, true);
		}
		EngineHost.Run(1f);
		Assert.True(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_Wheel));

		Click("UI_ALExitLeftImage", 1.1f);
		EngineHost.Run(2f);
		Assert.Equal(9, Screens.currentScreen);
		Assert.Equal(8, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen8GoesFromTheWaterPipeThroughTheHatchAndTheTunnelToItsFinish()
	{
		// Screen8 at index 9. The water is opened, the hatch needs the screwdriver, the pipe is
		// entered and left, and the right exit saves checkpoint 10.
		ContinueAt(9);
		Assert.Equal("open_enter", Clip("red8_baked").currentSequence.name); // the red light waits by the hatch
		Assert.False(Game.screen8State.FirstTimeOnScreen);
		Click("UIWaterPipeImage", 1.1f);
		Assert.True(Game.screen8State.WaterIsOpen);
		Assert.False(Canvas(typeof(Screen8Manager), "UIWaterPipeImage").activeSelf);
		Click("UIOpenImage", 3.1f);
		Assert.Equal("need_screw", Clip("hero8b_baked").currentSequence.name);
		Assert.False(Game.screen8State.HatchIsOpen);

		ItemsManager.Instance.AddItem(ItemsManager.GAME_ITEMS.S7_ScrewDriver); // from the toilets next door
		// Both the item and AlreadyGotScrewDriver are set, and with both the hint reads
		// SCREEN7__NEED_OPEN_HATCH.
		Game.screen7State.AlreadyGotScrewDriver = true;
		Assert.Equal(HintsManager.SCREEN7__NEED_OPEN_HATCH, ScreenRoots[typeof(Screen8Manager)].GetComponent<Screen8Manager>().GetPicHintIndex(false));
		Click("UIOpenImage", 1.1f);
		Assert.True(Game.screen8State.HatchIsOpen);
		Assert.False(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S7_ScrewDriver));
		// The same mark moves the hero on each time: this click goes into the pipe, and the one
		// after 0.6 seconds comes back into the room.
		Click("UIOpenImage", 1.5f);
		Assert.True(Game.screen8State.InPipe);
		Assert.True(Clip("red8_baked").isPlaying); // the red light goes down the pipe ahead
		EngineHost.Run(0.6f);
		Click("UIOpenImage", 1.1f);
		Assert.False(Game.screen8State.InPipe); // back into the room
		Click("UIOpenImage", 1.1f);

		Click("UI_ARExitRightImage", 1.1f);
		// The right exit records Left as Screen9's entry side and saves checkpoint 10 before the
		// screen changes.
		Assert.Equal(GameManager.Screen9State.EnterFromEnum.Left, Game.screen9State.EnterFrom);
		Assert.Equal(10, SavedData().general.lastScreenPlayed);
		EngineHost.Run(3f);
		Assert.Equal(10, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The riddle's answer (the player reads the riddle's pictures; here its solution is read from the riddle table).
	private static int Solution(Screen7Manager screen)
	{
		// Reads the private fields riddles and mCurrentRiddleIndex by reflection. solutionIndex is
		// 1-based and matches the RiddleOption1Image to RiddleOption4Image names.
		System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		Screen7Manager.RiddleClass[] riddles = (Screen7Manager.RiddleClass[])typeof(Screen7Manager).GetField("riddles", flags).GetValue(screen);
		return riddles[(int)typeof(Screen7Manager).GetField("mCurrentRiddleIndex", flags).GetValue(screen)].solutionIndex;
	}

	private static Image[] Options()
	{
		// The four option images in order: RiddleOption1Image at [0] to RiddleOption4Image at [3].
		return Enumerable.Range(1, 4).Select(i => GameObject.Find("RiddleOption" + i + "Image").GetComponent<Image>()).ToArray();
	}

	private static void Answer(Screen7Manager screen, bool right)
	{
		// The wrong option is the next one around the four, so it never equals the solution:
		// solution 2 gives 3, and solution 4 gives 4 % 4 + 1 = 1.
		int option = right ? Solution(screen) : Solution(screen) % 4 + 1;
		EngineHost.Click(GameObject.Find("RiddleOption" + option + "Image"));
		// 2.1 seconds for the answer's reaction, before the caller's 3.5-second wait for the next
		// riddle.
		EngineHost.Run(2.1f);
	}

	private static void Locker(params int[] digits)
	{
		foreach (int digit in digits)
		{
			// Keypad objects are named LockerButton plus the digit, with no Image suffix. One Step
			// follows each click before the next digit.
			EngineHost.Click(GameObject.Find("LockerButton" + digit));
			EngineHost.Step();
		}
	}

	private void Press(int button, int times)
	{
		for (int i = 0; i < times; i++)
		{
			// Press(4, 2) clicks NM_GameButton4Image twice.
			Click("NM_GameButton" + button + "Image");
		}
	}

	private GameObject Canvas(System.Type screen, string name)
	{
		// Searches under the given screen's root. It returns marks whose activeSelf is false, as
		// the asserts on hidden marks need.
		return FindIn(ScreenRoots[screen], name);
	}
}
