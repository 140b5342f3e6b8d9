/*
 * Tests for the beach screens, Screen35 to Screen39, each played through the engine host. Every
 * test starts with ContinueAt, optionally adjusting game state in its setup, then clicks marks and
 * checks GameManager state, ItemsManager items, clip sequences, hint indices and saved data.
 * Screens.currentScreen is one above the screen class's number, so Screen35 is screen 36. The
 * memory, Simon and riddle games hide their answers in private fields, which the helpers at the
 * end read through Hidden. Ready checks such as SimonReady and RiddleReady must come before
 * clicking, since the tests treat an inactive mark as a board not yet taking clicks.
 */
using System;
using System.Linq;
using GAF.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Items = ItemsManager.GAME_ITEMS;

// Scenes 11 and 12: the beach (Screen35 to Screen39), its memory, Simon and picture-pair TV games, the phone, and the saving point.
public class Screens35To39Tests : GameTest
{
	[Fact]
	public void Screen35TheCableLightsTheMemoryGameSixMissesDealAgainAndTheWonGameShowsItsSolutionThenTheHeroGoesLeft()
	{
		// Screen number 36 is Screen35. The later checks of Screens.currentScreen against 36
		// confirm it.
		ContinueAt(36);
		GAFBakedMovieClip hero = Clip("hero35_baked");
		Assert.Equal("idle1", hero.currentSequence.name);
		Assert.False(Game.screen35State.firstTimeOnScreen);
		Assert.Equal(HintsManager.SCREEN_35_TAKE_CABLE, Screen<Screen35Manager>().GetPicHintIndex(false));

		// The number after the mark is how long the engine runs after the click, as Press's
		// secondsAfter parameter names it. Here it is long enough for the take to finish.
		Click("UI_35CableImage", 1.1f);
		Assert.True(ItemsManager.Instance.HaveItem(Items.S35_Cable));
		Assert.True(Game.screen35State.tookCable);
		Assert.False(Mark("UI_35CableImage").activeSelf);
		Click("UI_35ConnectCableImage", 2.1f); // to the middle, then the cable
		Assert.True(Game.screen35State.cableIsConnected);
		Assert.True(ItemsManager.Instance.HaveItem(Items.S35_Cable)); // this cable is the beach's own
		Assert.Equal("idle2", hero.currentSequence.name);
		Assert.False(Mark("DT_ns35_TV1Image").activeSelf);
		EngineHost.Run(5.5f); // the TVs come on one by one
		Assert.True(Mark("DT_ns35_TV1Image").activeSelf);
		Assert.Equal("TVGame/tv_pic_0001", Picture("TV16Pic"));
		// The sixteen TVs are collected while all of them are active, because GameObject.Find only
		// finds active objects. The array still holds the TVs that later close, so their
		// activeSelf can be checked at the end.
		GameObject[] tvs = Enumerable.Range(1, 16).Select(i => GameObject.Find("TV" + i + "Pic")).ToArray();

		// Deal gives the card behind each TV, indexed 0 to 15 in the same order as TV1 to TV16.
		int[] deal = Deal();
		for (int miss = 1; miss <= 6; miss++)
		{
			// Each round picks TV number miss - 1 first, then the lowest TV whose card differs, so
			// every round is a miss. For example, with cards 4, 4, 7 on the first three TVs, round
			// one picks 0 and then 2. Rounds one to six use TVs 0 to 5 as their first pick.
			int first = miss - 1, second = Enumerable.Range(0, 16).First(tv => deal[tv] != deal[first]);
			TV(first);
			TV(first); // already open: nothing
			TV(second);
			// Right after the second pick, TV1's mark is off. The board takes no clicks until the
			// 1.7 s run below has shown the miss.
			Assert.False(Mark("DT_ns35_TV1Image").activeSelf);
			EngineHost.Run(1.7f);
			if (miss == 1)
			{
				// Sprites are compared by name, so these checks follow the sprite names and not
				// what is drawn.
				Assert.Equal("TVGame/tv_x_0001", Picture("FloatingTV1", "FirstX"));
				Assert.Equal("TVGame/tv_x_0002", Picture("FloatingTV1", "SecondX"));
				Assert.Equal("TVGame/tv_pic_0001", Picture("TV" + (first + 1) + "Pic")); // closed again
				Assert.True(Mark("DT_ns35_TV1Image").activeSelf);
			}
		}
		Assert.False(Mark("DT_ns35_TV1Image").activeSelf); // the sixth miss deals again
		EngineHost.Run(1f);
		Assert.True(Mark("DT_ns35_TV1Image").activeSelf);
		Assert.Equal("TVGame/tv_x_0002", Picture("FloatingTV1", "FirstX"));

		// The cards are read again after the sixth miss, so the pairs clicked below match the
		// board as it is now.
		deal = Deal();
		// Distinct keeps first-seen order, and each card's TVs are clicked back to back. With
		// cards 2, 5, 2, 5 the clicks go 0, 2, 1, 3. Nothing runs between pairs, so a match must
		// leave the board open to the next pick.
		foreach (int card in deal.Distinct())
		{
			foreach (int tv in Enumerable.Range(0, 16).Where(tv => deal[tv] == card))
			{
				TV(tv);
			}
		}
		Assert.True(Game.screen35State.wonTVGame);
		Assert.False(Mark("DT_ns35_TV1Image").activeSelf);
		EngineHost.Run(6f);
		// These are one-based TV numbers, so tvs[5] below is TV6, the first of the four left open.
		Assert.Equal(new[] { 6, 8, 10, 12 }, Enumerable.Range(1, 16).Where(i => tvs[i - 1].activeSelf).ToArray()); // the others closed
		Assert.True(FindIn(tvs[5], "Solution").GetComponent<SpriteRenderer>().enabled);
		// A hint index of 0 means the screen has no picture hint left.
		Assert.Equal(0, Screen<Screen35Manager>().GetPicHintIndex(false));

		Click("UI_35FishermanImage", 0.5f);
		Assert.Equal("talk2", Clip("fisherman35a_baked").currentSequence.name);
		EngineHost.Run(0.6f);
		Assert.False(Mark("UI_AL35OutLeftImage").activeSelf); // the won game changes the way out
		Assert.True(Mark("UI_AL35OutLeftAfterWinGameImage").activeSelf);
		Click("UI_35GoWaterImage", 2.1f); // no mask: back from the water
		Assert.Equal("idle1", hero.currentSequence.name);
		// The hero came back from the water, so the screen is unchanged.
		Assert.Equal(36, Screens.currentScreen);

		Click("UI_AL35OutLeftAfterWinGameImage", 1.1f);
		Assert.Equal(GameManager.Screen36State.EnterFromEnum.Right, Game.screen36State.enterFrom);
		EngineHost.Run(2f);
		Assert.Equal(37, Screens.currentScreen);
		Assert.Equal(36, SavedData().general.lastScreenPlayed); // not a saving point
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen35WithTheMaskTheHeroDivesToScreen38AtTheBeachsSavingPointWhichChapter2RestoresOnTheNextRun()
	{
		PlayerDataVO bought = new PlayerDataVO(); // an earlier run bought chapter 2
		bought.general.isFirstTime = false;
		bought.general.privacyPolicyAgreed = true;
		bought.payment.part2Open = true;
		// The persistent data folder is created first, so the chapter-2 save can be written before
		// the game has booted.
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
		LocalStorage.SavePlayerData(bought.ConvertToXMLStr());
		// The setup returns at once when it gets a null screen, and sets the beach state only when
		// a screen is given.
		ContinueAt(36, screen =>
		{
			if (screen == null) return;
			Game.screen35State.enterFrom = GameManager.Screen35State.EnterFromEnum.Left;
			Game.screen35State.tookCable = true;
			Game.screen35State.cableIsConnected = true;
			Game.screen35State.wonTVGame = true;
			Game.screen37State.tookMask = true;
		});
		Assert.Equal("idle2", Clip("hero35_baked").currentSequence.name); // in from the left

		// With the mask and the won game, going into the water leaves from the top towards
		// Screen38. That dive writes the saving point checked below.
		Click("UI_35GoWaterImage", 2.1f);
		Assert.Equal(GameManager.Screen38State.EnterFromEnum.Top, Game.screen38State.enterFrom);
		PlayerDataVO saved = SavedData();
		// The save points at screen 39, which is Screen38, and records the beach flags that a
		// later run restores.
		Assert.Equal(39, saved.general.lastScreenPlayed);
		Assert.True(saved.savingPointInfo.screen35TookCable);
		Assert.True(saved.savingPointInfo.screen35CableIsConnected);
		Assert.True(saved.savingPointInfo.screen35WonMemoryGame);
		Assert.False(saved.savingPointInfo.screen36CableIsConnected); // the cable is still in the bag
		Assert.False(saved.savingPointInfo.screen36WonSimonGame);
		EngineHost.Run(4f);
		Assert.Equal(39, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);

		// Reset and Boot start a fresh run, so the state checked after Chapter 2 comes only from
		// the saved file.
		EngineHost.Reset(); // the next run
		Boot();
		OpeningScreenManager opening = GameObject.Find("OpeningScreen").GetComponent<OpeningScreenManager>();
		opening.OnUIContinuePressed();
		EngineHost.Run(1.5f);
		// The chapter-2 button is enabled because the saved payment data has part2Open set.
		Assert.True(GameObject.Find("Chapter2Button").GetComponent<Button>().enabled);
		opening.OnUIChapter2Selected();
		EngineHost.Run(8f);
		// The chapter-2 path returns to the saved screen 39 with the beach flags and the bag's
		// items as they were saved.
		Assert.Equal(39, Screens.currentScreen);
		Assert.True(Game.screen35State.tookCable);
		Assert.True(Game.screen35State.cableIsConnected);
		Assert.True(Game.screen35State.wonTVGame);
		Assert.False(Game.screen36State.cableIsConnected);
		Assert.True(Game.screen37State.tookMask);
		Assert.True(ItemsManager.Instance.HaveItem(Items.S37_Mask));
		Assert.True(ItemsManager.Instance.HaveItem(Items.S35_Cable));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen36TheCableStartsTheSimonGameOfTheConfiguredLevelsAMistakeStartsItOverTheWinShowsItsSolutionThenTheHeroGoesLeft()
	{
		ContinueAt(37, screen =>
		{
			if (screen == null) return;
			// The configured number of levels is also the length of the hidden sequence, as the
			// length check below shows.
			Game.playerData.configuration.simonGameNumOfLevels = 3;
		});
		GAFBakedMovieClip hero = Clip("hero36e_baked");
		Assert.Equal("hero_idle1", hero.currentSequence.name); // the flower, then in from the right
		Assert.Equal(HintsManager.SCREEN_36_CONNECT_CABLE, Screen<Screen36Manager>().GetPicHintIndex(false));

		Click("UI_36Cable", 1.5f); // to the left first
		Assert.Equal("cable_no", hero.currentSequence.name); // no cable in the bag
		EngineHost.Run(0.6f);
		// The flag and the bag item are both set, as taking the cable on Screen35 would leave
		// them.
		Game.screen35State.tookCable = true; // taken on Screen35
		ItemsManager.Instance.AddItem(Items.S35_Cable);
		Click("UI_36Cable", 1.1f);
		Assert.True(Game.screen36State.cableIsConnected);
		Assert.False(ItemsManager.Instance.HaveItem(Items.S35_Cable));
		Assert.Equal(HintsManager.SCREEN_36_PUT_TAPE, Screen<Screen36Manager>().GetPicHintIndex(false));

		// This waits up to 15 s for TV0's mark, which comes on once the game takes presses.
		SimonReady();
		// The whole sequence is already stored at the first level: its length is 3 before any
		// level is won.
		int[] sequence = Sequence();
		Assert.Equal(3, sequence.Length);
		Press(sequence[0]);
		// Dots(4) reads Dot0 to Dot3. After one right press, the first dot is white and the other
		// two black. The fourth has no sprite, since there are only three levels.
		Assert.Equal(new[] { "simon_white_dot", "simon_black_dot", "simon_black_dot", null }, Dots(4));
		SimonReady();
		// Adding one and wrapping at six always gives a different button from 0 to 5. For example,
		// 5 becomes 0.
		int wrong = (sequence[0] + 1) % 6;
		Press(wrong, 0.5f);
		Assert.Equal("Screen36SimonXAnimation", GameObject.Find("TVSimonGame" + wrong).GetComponent<Animator>().LastPlayed);
		Assert.False(Mark("DT_ns36TV0Image").activeSelf);
		EngineHost.Run(1.5f);
		// After the mistake the dots have no sprites left: the game is back at its start.
		Assert.Equal(new string[] { null, null, null }, Dots(3));

		for (int level = 1; level <= 3; level++) // from the first level again
		{
			SimonReady();
			// Dot0 is black before level one is won, and white at each later level.
			Assert.Equal(level == 1 ? "simon_black_dot" : "simon_white_dot", Dots(1)[0]);
			for (int step = 0; step < level; step++)
			{
				// The sequence is read again for each press, so the presses follow whatever the
				// game holds now.
				Press(Sequence()[step]);
			}
		}
		Assert.True(Game.screen36State.wonSimonGame);
		Assert.Equal(new[] { "simon_white_dot", "simon_white_dot", "simon_white_dot", null }, Dots(4));
		Assert.False(Mark("DT_ns36TV0Image").activeSelf);
		GameObject[] tvs = Enumerable.Range(0, 6).Select(i => GameObject.Find("TVSimonGame" + i)).ToArray();
		EngineHost.Run(7f);
		// The array was filled before the end animation, because Find would miss TVs that are
		// already hidden. TVs 1 to 4 stay open, and 0 and 5 close.
		Assert.Equal(new[] { false, true, true, true, true, false }, tvs.Select(tv => tv.activeSelf).ToArray());
		Assert.True(FindIn(tvs[2], "TVSimonGameSolution").GetComponent<SpriteRenderer>().enabled);

		Click("UI_AL36GoOutLeft", 1.1f);
		Assert.Equal(GameManager.Screen37State.EnterFromEnum.Right, Game.screen37State.enterFrom);
		EngineHost.Run(4f);
		Assert.Equal(38, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen36TheTapeSetsTheCrabTextingAndThePhonesMessagesDropTheEyeFeedTheSharkAndWithTheTankSetLightTheCaveThenTheHeroGoesRight()
	{
		ContinueAt(37, screen =>
		{
			if (screen == null) return;
			Game.screen36State.firstTimeOnScreen = false;
			Game.screen36State.cableIsConnected = true;
			Game.screen36State.wonSimonGame = true;
			Game.screen38State.tookTape = true;
			Game.screen35State.fishTVCount = 0; // both TVs fished out of the sea
			Game.screen35State.wonTVGame = true;
			ItemsManager.Instance.AddItem(Items.S38_Tape);
			ItemsManager.Instance.AddItem(Items.S35_Fish1);
			ItemsManager.Instance.AddItem(Items.S35_Fish2);
		});
		GAFBakedMovieClip hero = Clip("hero36e_baked");
		Assert.Equal("hero_idle1", hero.currentSequence.name);
		Assert.Equal(HintsManager.SCREEN_36_PUT_TAPE, Screen<Screen36Manager>().GetPicHintIndex(false));

		// The tape in the VCR sets the crab working out, and that is when the phone can be used,
		// as Message below expects.
		Click("UI_36TV", 1.1f);
		Assert.True(Game.screen36State.cassetteInVCR);
		Assert.False(ItemsManager.Instance.HaveItem(Items.S38_Tape));
		Assert.Equal("workOut_loop", Clip("crab36d_baked").currentSequence.name);
		Assert.Equal(HintsManager.SCREEN_36_SMS_SHARK_KAKA, Screen<Screen36Manager>().GetPicHintIndex(false));
		// Icon 3 is typed, then deleted with the X button, before the four icons of the message.
		Message(new[] { 16, 19, 10, 7 }, 3); // a slip, deleted
		Assert.Equal(new Rect(200f, 200f, 100f, 100f), GameObject.Find("PhoneIcon1").GetComponent<SpriteRenderer>().sprite.rect); // the typed icon
		Send();
		Assert.Equal("shark_mad", Clip("crab36d_baked").currentSequence.name);
		EngineHost.Run(1.1f);
		Assert.True(Game.screen36State.eyeOnFloor);
		Click("UI_36Eye", 2.1f);
		Assert.True(Game.screen36State.tookEye);
		Assert.True(ItemsManager.Instance.HaveItem(Items.S36_Eye));
		Assert.Equal(HintsManager.SCREEN_36_TAKE_WORM, Screen<Screen36Manager>().GetPicHintIndex(false));

		// Message finds the crab already working out, so it goes straight to the phone.
		Message(new[] { 10, 2, 11, 1 });
		Send();
		EngineHost.Run(1.1f);
		Assert.Equal("fish_feed", Clip("shark36a_baked").currentSequence.name); // the shark is away: the worm is free
		Click("UI_36Worm", 1.1f);
		Assert.True(Game.screen36State.tookWorm);
		Assert.True(ItemsManager.Instance.HaveItem(Items.S36_Worm));
		EngineHost.Run(2f);
		Assert.True(Game.screen36State.sharkReplacedTV);
		Assert.Equal(0, Screen<Screen36Manager>().GetPicHintIndex(false));

		// The tank held one fish before this click. Each click adds one from the bag, Fish2 first
		// and then Fish1.
		Click("UI_36FishTank", 2.1f);
		Assert.Equal(2, Game.screen36State.numOfFishInTank);
		Assert.False(ItemsManager.Instance.HaveItem(Items.S35_Fish2));
		Click("UI_36FishTank", 1.1f);
		Assert.Equal(3, Game.screen36State.numOfFishInTank);
		Assert.False(ItemsManager.Instance.HaveItem(Items.S35_Fish1));
		Assert.True(Mark("DT_36Fish3").activeSelf);
		Click("UI_36FishTank", 0.5f);
		Assert.Equal("cable_no", hero.currentSequence.name); // the tank is full
		EngineHost.Run(0.6f);
		// Four, three and one clicks on fish 1, 2 and 3 lead to the indices 5, 4 and 2 checked
		// below. The next message then lights the cave with them.
		foreach (int fish in new[] { 1, 1, 1, 1, 2, 2, 2, 3 })
		{
			Click("DT_36Fish" + fish);
		}
		EngineHost.Run(1f);
		Assert.Equal(new[] { 5, 4, 2 }, Game.screen36State.fishTankIndex);
		Assert.Equal("fish_5", Clip("fishInTank36a_1_baked").currentSequence.name);

		Message(new[] { 9, 10, 5, 6 });
		Send();
		Assert.False(Mark("DT_36Fish1").activeSelf);
		EngineHost.Run(10f);
		Assert.True(Game.screen39State.allLightsAreOn);
		Assert.Equal("electricity_loop", Clip("fish_electricity36_baked").currentSequence.name);
		Click("DT_36Fish1");
		Assert.Equal(5, Game.screen36State.fishTankIndex[0]); // the lit tank stays as it is

		Click("UI_AR36GoOutRight", 1.1f);
		Assert.Equal(GameManager.Screen35State.EnterFromEnum.Left, Game.screen35State.enterFrom);
		EngineHost.Run(1.5f);
		Assert.Equal(36, Screens.currentScreen);
		Assert.Equal("out_idle2", Clip("hero35_baked").currentSequence.name);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen37TheCableAndTheAntennaLetTheHeroPushTheTVTheFishermanGivesTheMaskTheEyeGoesThroughThePipeAndTheGuitarEndsChapter2()
	{
		// Screen number 38 is Screen37.
		ContinueAt(38);
		GAFBakedMovieClip hero = Clip("hero37a_baked"), tv = Clip("tv37b_baked");
		Assert.Equal("idle", hero.currentSequence.name); // the birdman's opening, then in from the right
		Assert.Equal(HintsManager.SCREEN_37_CONNECT_CABLE, Screen<Screen37Manager>().GetPicHintIndex(false));

		Click("UI_37PipeImage", 0.5f);
		Assert.Equal("pipe1", hero.currentSequence.name); // nothing to put in the hole
		EngineHost.Run(1.6f);
		Click("UI_37AntenaImage", 0.5f);
		Assert.Equal("no", hero.currentSequence.name); // no picture without the cable
		EngineHost.Run(0.6f);
		Click("UI_37BirdmanImage", 0.5f);
		Assert.Equal("ask_flower", hero.currentSequence.name);
		EngineHost.Run(0.6f);

		Click("UI_37CableImage", 1.1f);
		Assert.True(Game.screen37State.cableIsConnected);
		Assert.Equal("idle_white", tv.currentSequence.name);
		Assert.False(Mark("UI_37CableImage").activeSelf);
		Assert.Equal(HintsManager.SCREEN_37_PUSH_TV, Screen<Screen37Manager>().GetPicHintIndex(false));
		Click("UI_37AntenaImage", 1.1f);
		Assert.Equal(1, Game.screen37State.antennaIndex);
		Assert.Equal("idle_1", tv.currentSequence.name);
		Click("UI_37TVImage", 0.5f);
		Assert.Equal("move_tv1", tv.currentSequence.name); // the wrong picture: the TV does not go
		EngineHost.Run(0.6f);
		Assert.True(Game.screen37State.fishermanInWater);
		Click("UI_AR37ExitRightImage", 1.1f);
		EngineHost.Run(4f);
		Assert.Equal(37, Screens.currentScreen);
		Click("UI_AL36GoOutLeft", 1.1f);
		EngineHost.Run(4f);
		Assert.Equal(38, Screens.currentScreen);
		// The clips are looked up again after the trip to Screen36 and back, and the checks go on
		// with the clips found now.
		hero = Clip("hero37a_baked");
		tv = Clip("tv37b_baked");
		Assert.Equal("idle_1", tv.currentSequence.name); // back from Screen36, the TV shows the antenna's picture
		// Five more turns take the antenna from 1 to 6, the picture that lets the TV move.
		for (int turn = 2; turn <= 6; turn++)
		{
			Click("UI_37AntenaImage", 1.1f);
		}
		Assert.Equal(6, Game.screen37State.antennaIndex);
		Assert.Equal("idle_6", tv.currentSequence.name);
		Click("UI_37TVImage", 1.1f);
		Assert.False(Game.screen37State.fishermanInWater);
		Assert.Equal("idle2", Clip("fishman37_baked").currentSequence.name);
		Assert.False(Mark("UI_37TVImage").activeSelf);
		Assert.Equal(HintsManager.SCREEN_37_TAKE_MASK, Screen<Screen37Manager>().GetPicHintIndex(false));
		Click("UI_37FishermanImage", 1.1f);
		Assert.True(Game.screen37State.tookMask);
		Assert.True(ItemsManager.Instance.HaveItem(Items.S37_Mask));
		Assert.False(Mark("UI_37FishermanImage").activeSelf);
		Assert.Equal(HintsManager.SCREEN_37_EYE_IN_HOLE, Screen<Screen37Manager>().GetPicHintIndex(false));

		Game.screen36State.tookEye = true; // taken on Screen36
		Click("UI_37PipeImage", 1.1f);
		Assert.True(Game.screen37State.usedHoleWithEye);
		EngineHost.Run(2f);
		Assert.Equal(40, Screens.currentScreen); // the eye sees the cave
		Assert.True(Mark("UI_39Eye").activeSelf);
		Click("UI_39Eye", 1.1f);
		Assert.Equal(GameManager.Screen37State.EnterFromEnum.EyePipe, Game.screen37State.enterFrom);
		EngineHost.Run(1.5f);
		Assert.Equal(38, Screens.currentScreen);
		Assert.Equal("pipe_eye2", hero.currentSequence.name);
		EngineHost.Run(1f);

		Game.screen39State.tookGuitar = true; // taken on Screen39
		ItemsManager.Instance.AddItem(Items.S39_Guitar);
		Assert.Equal(HintsManager.SCREEN_37_GIVE_GUITAR, Screen<Screen37Manager>().GetPicHintIndex(false));
		// Giving the guitar marks part 2 finished and empties the bag. The screen then waits on
		// the rating popup before moving on.
		Click("UI_37BirdmanImage", 1.1f);
		Assert.True(Game.playerData.general.playerFinishedPart2);
		Assert.Empty(ItemsManager.Instance.GetAllItems());
		EngineHost.Run(1f);
		RateUsCanvasScript rateUs = UnityEngine.Object.FindObjectOfType<RateUsCanvasScript>();
		Assert.NotNull(rateUs); // asked first
		Assert.Equal(38, Screens.currentScreen);
		rateUs.OnAskMeLaterButtonPressed();
		EngineHost.Run(1.1f);
		// Once the popup closes, screen 44 is saved, and the run goes on to the offer for chapter
		// 3.
		Assert.Equal(44, SavedData().general.lastScreenPlayed);
		Assert.True(SavedData().general.playerFinishedPart2);
		EngineHost.Run(8f);
		Assert.Equal(44, Screens.currentScreen);
		Assert.Equal(BuyMoreContentCanvasScript.ChapterTypeEnum.Chapter3, UnityEngine.Object.FindObjectOfType<BuyMoreContentCanvasScript>().mChapter); // chapter 3 is not bought
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen38TheHookGivesTheTapeHooksTheAnchorAndWithTheWormCatchesTheFishWhoseTVOnTheButtonKeepsTheDoorOpenToTheCave()
	{
		// Screen number 39 is Screen38.
		ContinueAt(39);
		GAFBakedMovieClip hero = Clip("hero38c_baked");
		Assert.Equal("idle", hero.currentSequence.name);
		Assert.Equal(HintsManager.SCREEN_38_CONNECT_HOOK, Screen<Screen38Manager>().GetPicHintIndex(false));

		Click("UI_38HookImage", 1.1f);
		Assert.True(Game.screen38State.tookTape);
		Assert.True(ItemsManager.Instance.HaveItem(Items.S38_Tape));
		Click("UI_38FishImage", 0.5f);
		Assert.Equal("fish1", Clip("fish38_baked").currentSequence.name); // the TV-fish swims off the hand
		EngineHost.Run(0.6f);
		Click("UI_38HookImage", 1.1f);
		Assert.Equal("idle_hook", hero.currentSequence.name);
		Assert.False(Mark("UI_38FishImage").activeSelf); // hands full
		Assert.False(Mark("UI_38TopImage").activeSelf);
		Click("UI_38AnchoreImage", 1.1f);
		Assert.True(Game.screen38State.anchorHooked);
		Assert.Equal(0, Screen<Screen38Manager>().GetPicHintIndex(false));
		Assert.False(Mark("UI_38HookImage").activeSelf);
		Click("UI_38AnchoreImage", 1.1f);
		Assert.False(Game.screen38State.anchorHooked);
		Assert.Equal("idle_hook", hero.currentSequence.name);
		Click("UI_38HookImage", 1.1f);
		Assert.Equal("idle", hero.currentSequence.name); // the hook is back on its line

		ItemsManager.Instance.AddItem(Items.S36_Worm); // taken on Screen36
		Click("UI_38HookImage", 1.1f);
		Assert.True(Game.screen38State.fishOnHook);
		Assert.False(ItemsManager.Instance.HaveItem(Items.S36_Worm));
		// The worm catches the fish, and its TV lands on the floor as a mark the hero can pick up.
		Assert.Equal(GameManager.Screen38State.TVStateEnum.OnFloor, Game.screen38State.TVState);
		Assert.True(Mark("UI_38TVOnFloor").activeSelf);

		// Only while the hero stands on the button is the door open. Clicking the door walks him
		// off it and it shuts, so the screen stays at 39.
		Click("UI_38ButtonImage", 1.1f);
		Assert.Equal("idle2", hero.currentSequence.name); // standing on the button, the door is open
		Click("UI_38DoorImage", 1.1f);
		Assert.False(Mark("UI_38DoorImage").activeSelf); // off the button, the door shuts
		Assert.Equal(39, Screens.currentScreen);
		// With the TV on the button, the door stays open and the hero can go through to screen 40.
		Click("UI_38TVOnFloor", 1.1f);
		Assert.Equal(GameManager.Screen38State.TVStateEnum.OnButton, Game.screen38State.TVState);
		Assert.Equal("idle3", hero.currentSequence.name);
		Click("UI_38DoorImage", 1.1f);
		EngineHost.Run(1.5f);
		Assert.Equal(40, Screens.currentScreen);
		// Entering the cave does not move the saving point, so 39 is still saved.
		Assert.Equal(39, SavedData().general.lastScreenPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen38TheLeftButtonStartsFourPicturePairRiddlesAWrongPairStartsThemOverTheWinShowsTheSolutionThenTheHeroGoesUp()
	{
		ContinueAt(39);
		Click("UI_38LeftButtonImage", 1.1f);
		Assert.False(Mark("UI_38LeftButtonImage").activeSelf);
		RiddleReady();
		// TVGameV1 to TVGameV4 show progress: v_0001 for a step not solved, v_0002 for a solved
		// one.
		Assert.Equal("TVGame/v_0001", Picture("TVGameV1"));
		// The riddle array holds the shown pictures first, then six choices at 2 to 7 for TV3 to
		// TV8, then the two answer pictures at 8 and 9. TV1 shows riddle[0].
		int[] riddle = Riddle();
		Assert.Equal("TVGame/icon_" + riddle[0].ToString("D4"), Picture("TV1Pic", "TVImage"));

		// A selected TV shows icon_BG, and a second click on it shows icon_BG2.
		TV38(Answer(riddle, 0));
		Assert.Equal("TVGame/icon_BG", Picture("TV" + (Answer(riddle, 0) + 1) + "Pic"));
		TV38(Answer(riddle, 0)); // unselected
		Assert.Equal("TVGame/icon_BG2", Picture("TV" + (Answer(riddle, 0) + 1) + "Pic"));
		// The pair is picked in reverse order and still solves the step, so order does not count.
		Pair(Answer(riddle, 1), Answer(riddle, 0));
		Assert.Equal("TVGame/v_0002", Picture("TVGameV1"));
		RiddleReady();
		riddle = Riddle();
		// This picks the first choice matching neither answer picture. A wrong pair sends progress
		// back to the first step.
		Pair(Answer(riddle, 0), Enumerable.Range(2, 6).First(tv => riddle[tv] != riddle[8] && riddle[tv] != riddle[9])); // a wrong pair
		Assert.Equal("TVGame/v_0001", Picture("TVGameV1")); // all over again

		// Each solved step turns its own progress picture to v_0002, TVGameV1 to TVGameV4 in turn.
		for (int step = 0; step < 4; step++)
		{
			RiddleReady();
			riddle = Riddle();
			Pair(Answer(riddle, 0), Answer(riddle, 1));
			Assert.Equal("TVGame/v_0002", Picture("TVGameV" + (step + 1)));
		}
		Assert.True(Game.screen38State.wonTVGame);
		EngineHost.Run(1f);
		// These four TVs, and no others, are checked for their solution sprites.
		foreach (string tv in new[] { "TV3Pic", "TV5Pic", "TV6Pic", "TV8Pic" })
		{
			Assert.True(FindIn(GameObject.Find(tv), "TVSolotion").GetComponent<SpriteRenderer>().enabled);
		}
		Assert.False(Mark("UI_38LeftButtonImage").activeSelf);

		Click("UI_38TopImage", 1.1f);
		Assert.Equal(GameManager.Screen35State.EnterFromEnum.Bottom, Game.screen35State.enterFrom);
		EngineHost.Run(4f);
		Assert.Equal(36, Screens.currentScreen);
		Assert.Equal("idle1", Clip("hero35_baked").currentSequence.name); // out of the water
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void Screen39InTheDarkTheMonsterScaresAndTheCableLightsALampWithTheCaveLitTheCablesFreeTheGuitarThenTheHeroGoesBackOut()
	{
		ContinueAt(40, screen =>
		{
			if (screen == null) return;
			Game.screen38State.firstTimeOnScreen = false;
			Game.screen38State.tookTape = true;
			// With the TV on the button, the door stays open, so the hero can walk back out
			// through it.
			Game.screen38State.TVState = GameManager.Screen38State.TVStateEnum.OnButton; // the door stays open
		});
		GAFBakedMovieClip hero = Clip("hero39_baked");
		Assert.Equal("out_idle1", hero.currentSequence.name);
		Assert.False(Mark("UI_39GuitarImage").activeSelf); // too dark to see
		Click("UI_39GoInCaveImage", 0.5f);
		Assert.Equal("monster", Clip("monster39_baked").currentSequence.name);
		EngineHost.Run(0.6f);
		// In the dark, this cable lights only the left lamp, and the guitar is still hidden.
		Click("UI_39RightCableImage", 2.1f);
		Assert.True(Game.screen39State.leftLightIsOn);
		Assert.False(Mark("UI_39GuitarImage").activeSelf);
		Click("UI_39OutRight", 1.1f);
		Assert.Equal(GameManager.Screen38State.EnterFromEnum.Cave, Game.screen38State.enterFrom);
		EngineHost.Run(1.5f);
		Assert.Equal(39, Screens.currentScreen);
		Assert.Equal("cave_idle1", Clip("hero38c_baked").currentSequence.name);
		EngineHost.Run(1f);

		Game.screen39State.allLightsAreOn = true; // the fish tank's current (Screen36)
		Click("UI_38DoorImage", 1.1f);
		EngineHost.Run(2.5f);
		Assert.Equal(40, Screens.currentScreen);
		Assert.Equal(HintsManager.SCREEN_39_USE_CABLE, Screen<Screen39Manager>().GetPicHintIndex(false));
		Assert.True(Mark("UI_39GuitarImage").activeSelf);
		// The right cable alone gives only a "no", until the left cable is on the guitar.
		Click("UI_39RightCableImage", 0.5f);
		Assert.Equal("cable_no", hero.currentSequence.name);
		EngineHost.Run(0.6f);
		Click("UI_39GuitarImage", 2.1f);
		Assert.Equal("guitar_stuck", hero.currentSequence.name);
		Assert.False(Game.screen39State.tookGuitar);
		Click("UI_39LeftCableImage", 1.1f);
		Assert.True(Game.screen39State.cableOnGuitar);
		Assert.False(Mark("UI_39LeftCableImage").activeSelf);
		Click("UI_39RightCableImage", 2.1f); // to the right, and pull
		Assert.True(Game.screen39State.guitarIsUp);
		Assert.False(Mark("UI_39RightCableImage").activeSelf);
		Click("UI_39GuitarUpImage", 2.1f);
		Assert.True(Game.screen39State.tookGuitar);
		Assert.True(ItemsManager.Instance.HaveItem(Items.S39_Guitar));
		Assert.False(Mark("UI_39GuitarUpImage").activeSelf);
		Assert.Equal(0, Screen<Screen39Manager>().GetPicHintIndex(false));

		Click("UI_39OutRight", 1.1f);
		EngineHost.Run(1.5f);
		Assert.Equal(39, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}


	private void TV(int index)
	{
		// The index is zero-based: 0 clicks TV1's mark and 15 clicks TV16's.
		Click("DT_ns35_TV" + (index + 1) + "Image");
	}

	// The memory game's cards as dealt (the pictures behind the closed TVs).
	private int[] Deal()
	{
		// The private field mTVGameCards holds one card per TV. Matching values form a pair.
		return Hidden<int[]>(Screen<Screen35Manager>(), "mTVGameCards");
	}


	private void SimonReady()
	{
		// RunUntil steps the engine until TV0's mark is active, failing after 15 s.
		RunUntil(() => Mark("DT_ns36TV0Image").activeSelf, 15f);
	}

	private void Press(int button, float secondsAfter = 0.1f)
	{
		// The default of 0.1 s after each press is enough for the next press to be taken.
		Click("DT_ns36TV" + button + "Image", secondsAfter);
	}

	// The Simon game's sequence so far (the TVs it lit, in order).
	private int[] Sequence()
	{
		// The private field mSimonGameSequences holds the TV numbers 0 to 5 in the order they are
		// to be pressed.
		return Hidden<int[]>(Screen<Screen36Manager>(), "mSimonGameSequences");
	}

	// The Simon game's score dots, from the first.
	private static string[] Dots(int count)
	{
		// A dot without a sprite reads as null, as Picture returns it.
		return Enumerable.Range(0, count).Select(i => Picture("Dot" + i)).ToArray();
	}

	// The crab texts on the phone while the tape plays (the TV first when the tape is over), the hero takes the phone, and the icons
	// are typed on its keypad (a slip is deleted with the X button).
	private void Message(int[] icons, int slip = -1)
	{
		GAFBakedMovieClip crab = Clip("crab36d_baked"), hero = Clip("hero36e_baked");
		// "orkOut" matches the crab's workOut sequences whatever the case of their first letter.
		// If the crab is not working out, a TV click starts it, and the loop waits for the hero's
		// idle_tv.
		if (!crab.currentSequence.name.Contains("orkOut"))
		{
			Click("UI_36TV");
			RunUntil(() => crab.currentSequence.name.Contains("orkOut") && hero.currentSequence.name == "idle_tv");
		}
		Click("UI_36Phone", 1.1f);
		Assert.False(Mark("UI_36Phone").activeSelf);
		// A slip of -1, the default, types nothing to delete.
		if (slip >= 0)
		{
			Key(slip);
			EngineHost.Click(GameObject.Find("PhoneXButton"));
		}
		foreach (int icon in icons)
		{
			Key(icon);
		}
	}

	// A click on the phone's keypad at that icon (7 icons a row).
	private static void Key(int icon)
	{
		// The keypad is 680 wide in seven columns, with rows 100 high starting at -200. Column
		// icon % 7 and row icon / 7 give the centre of the icon's cell. For example, icon 16 is
		// column 2, row 2: x = 2.5 * 97.14 - 340 ≈ -97, and y = 2.5 * 100 - 200 = 50.
		EngineHost.SetMouse(new Vector3((icon % 7 + 0.5f) * 680f / 7f - 340f, (icon / 7 + 0.5f) * 100f - 200f, 0f));
		EngineHost.Click(GameObject.Find("PhoneButtonsImage"));
	}

	// Send, and the phone's hide animation ends (its event).
	private static void Send()
	{
		EngineHost.Click(GameObject.Find("PhoneSendButton"));
		// The hide animation's end event is sent by hand, and one step later the phone game must
		// be gone.
		GameObject.Find("PhoneGame(Clone)").SendMessage("HideAnimationFinished");
		EngineHost.Step();
		Assert.Null(UnityEngine.Object.FindObjectOfType<PhoneGameScript>());
	}


	private void RiddleReady()
	{
		// The riddle board takes picks once TV3's mark is active.
		RunUntil(() => Mark("DT_ns38_TV3Image").activeSelf);
	}

	private void TV38(int index)
	{
		Click("DT_ns38_TV" + (index + 1) + "Image");
	}

	// Two TVs picked; the round's right or wrong is shown, then the TVs close.
	private void Pair(int first, int second)
	{
		TV38(first);
		TV38(second);
		// After the second pick, TV3's mark is off while the round's result shows. The 2 s run
		// lets the TVs close.
		Assert.False(Mark("DT_ns38_TV3Image").activeSelf);
		EngineHost.Run(2f);
	}

	// The riddle on the TVs: two pictures, six to pick a pair from, and the pair that answers it.
	private int[] Riddle()
	{
		Screen38Manager screen = Screen<Screen38Manager>();
		// The current step indexes the list of riddles, and both values come from private fields
		// of Screen38Manager.
		return Hidden<int[][]>(screen, "mTVGameCurrentRiddels")[Hidden<int>(screen, "mTVGameCurrentStep")];
	}

	// The TV (2 to 7) showing the answer's first or second picture.
	private static int Answer(int[] riddle, int part)
	{
		// This returns the first choice, 2 to 7, whose picture equals answer picture 8 + part. If
		// no choice matches, First throws.
		return Enumerable.Range(2, 6).First(tv => riddle[tv] == riddle[8 + part]);
	}

	// The picture a scene object (or its child of that name) shows.
	private static string Picture(string name, string child = null)
	{
		GameObject found = GameObject.Find(name);
		// With a child name, the sprite is read from that child of the found object rather than
		// the object itself.
		Sprite sprite = (child == null ? found : FindIn(found, child)).GetComponent<SpriteRenderer>().sprite;
		return sprite == null ? null : sprite.name;
	}

	// What a game holds behind its TVs (the dealt cards, the sequence to repeat, the riddle), which the player reads off the pictures.
	private static T Hidden<T>(ScreenBaseScript screen, string field)
	{
		// This reads a private instance field by name through reflection. A missing field makes
		// GetField return null and the call throw, and a wrong T makes the cast throw.
		return (T)screen.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(screen);
	}

	private T Screen<T>() where T : ScreenBaseScript
	{
		// Each screen's manager is found on its root in ScreenRoots, keyed by the manager's type.
		return ScreenRoots[typeof(T)].GetComponent<T>();
	}
}
