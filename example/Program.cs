// The start: does the engine's part and no more. It fills each scene with its screens when the scene loads,
// gives the prefabs their root scripts, puts KickStartScript into Scene1, loads Scene1, runs frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GAF.Core;

/// <summary>
/// Stands in for the editor's scenes and prefabs: it builds, in code, the object trees and
/// components that the game scripts look up by name, then drives the game from console input. Boot
/// registers a builder for each prefab with EngineHost, subscribes OnSceneLoaded and loads Scene1.
/// Every scene load then adds the two hint-arrow holders, that scene's TV sets, and one root for
/// each screen script listed in Scenes. BuildScreen and its helpers create all children first and
/// attach the screen script last, so the script finds its tree in place when it wakes. Main runs a
/// second of frames, then hands each input line to Execute, which turns click, send and key
/// commands into engine calls, each followed by a single frame.
/// </summary>
public static class GameHost
{
	// Scene name to its screens' scripts (the index ranges of ScreensManager.SetScreen and each script's mScreenIndex).
	public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>
	{
		{ "Scene1", new[] { typeof(OpeningScreenManager), typeof(IntroMovieScreenManager) } },
		{ "Scene2", new[] { typeof(Screen1Manager), typeof(Screen2Manager) } },
		{ "Scene3", new[] { typeof(Screen3Manager), typeof(Screen4Manager) } },
		{ "Scene4", new[] { typeof(Screen5Manager), typeof(Screen6Manager) } },
		{ "Scene5", new[] { typeof(Screen7Manager), typeof(Screen8Manager) } },
		{ "Scene6", new[] { typeof(Screen9Manager), typeof(Screen10Manager), typeof(Screen11Manager), typeof(Screen12Manager), typeof(Screen13Manager), typeof(Screen14Manager), typeof(Screen15Manager) } },
		{ "Scene7", new[] { typeof(Screen16Manager), typeof(Screen17Manager), typeof(Screen18Manager), typeof(Screen19Manager), typeof(Screen20Manager), typeof(Screen21Manager), typeof(Screen22Manager), typeof(Screen23Manager), typeof(Screen24Manager), typeof(Screen25Manager), typeof(Screen26Manager) } },
		{ "Scene8", new[] { typeof(Screen27Manager), typeof(Screen28Manager), typeof(Screen29Manager) } },
		{ "Scene9", new[] { typeof(Screen30Manager), typeof(Screen31Manager), typeof(Screen32Manager) } },
		{ "Scene10", new[] { typeof(Screen33Manager), typeof(Screen34Manager) } },
		{ "Scene11", new[] { typeof(Screen35Manager), typeof(Screen36Manager) } },
		{ "Scene12", new[] { typeof(Screen37Manager), typeof(Screen38Manager), typeof(Screen39Manager) } },
		{ "Scene13", new[] { typeof(Screen40Manager) } },
		{ "Scene14", new[] { typeof(Screen41Manager) } },
		{ "Scene15", new[] { typeof(Screen42Manager) } },
		{ "Scene16", new[] { typeof(Screen43Manager) } },
		{ "Scene17", new[] { typeof(Screen44Manager) } },
		{ "Scene18", new[] { typeof(Screen45Manager) } },
		{ "Scene19", new[] { typeof(Screen46Manager) } },
		{ "Scene20", new[] { typeof(Screen47Manager) } },
		{ "Scene21", new[] { typeof(Screen48Manager), typeof(Screen49Manager) } },
	};

	// Prefabs whose root script the scripts never ask for by GetComponent.
	public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>
	{
		{ "PrivacyPolicyCanvas", new[] { typeof(PricavyPolicyScript) } },
		{ "NewGameQuestionCanvas", new[] { typeof(NewGameQuestionScript) } },
		{ "ToBeContinuedCanvas", new[] { typeof(ToBeCountinuedCanvasScript) } },
		{ "PaperCanvas", new[] { typeof(Screen44PaperCanvasScript) } },
		{ "RateUsCanvas", new[] { typeof(RateUsCanvasScript) } },
		{ "RUSureQuitMessageCanvas", new[] { typeof(RUSureQuitMessageCanvasScript) } },
		{ "FBShareCanvas", new[] { typeof(FBShareCanvasScript) } },
		{ "PhoneGame", new[] { typeof(PhoneGameScript) } },
		{ "BuyMoreContentCanvas", new[] { typeof(BuyMoreContentCanvasScript) } },
		{ "BHints/BHintArrow", new[] { typeof(BHintArrowScript) } },
		{ "BHints/BHintCircle", new[] { typeof(BHintCircleScript) } },
		{ "PatternGame/PatternGameCanvas", new[] { typeof(PatternGameScript), typeof(PatternGameControllerScript) } },
	};

	// The marks each screen's scene holds under its Canvas: the clickable marks its script looks up and compares in OnUIPress,
	// and the DT_/NM_ children it finds there.
	public static readonly Dictionary<Type, string[]> Marks = new Dictionary<Type, string[]>
	{
		{ typeof(Screen1Manager), new[] { "UIRedBallImage", "UIFlowerImage", "UIOutImage", "UIWomanImage" } },
		{ typeof(Screen2Manager), new[] { "UIPressRedLightImage", "UIPressWholeTableImage", "UITakeCupImage", "UIPureWaterImage",
			"UIBigBottleImage" } },
		{ typeof(Screen3Manager), new[] { "UIPinyataPositionImage", "UI_ARGoRightPositionImage", "UISwitchPositionImage",
			"UIBroomPositionImage", "UIMachinePositionImage", "UIMachineRightPositionImage", "UIToolPositionImage", "UI_ARExitPositionImage",
			"UI_ALGoLeftPositionImage", "UITakeToyPositionImage" } },
		{ typeof(Screen4Manager), new[] { "UIGoToStairsLeftPositionImage", "UIStairsPositionImage", "UIElevatorPositionImage",
			"UIElevatorOutPositionImage", "UIElevatorGamePositionImage", "NM_GameButton0Image", "NM_GameButton1Image", "NM_GameButton2Image",
			"NM_GameButton3Image", "NM_GameButton4Image", "NM_GameButtonCloseImage" } },
		{ typeof(Screen5Manager), new[] { "UILightImage", "UIFlyPositionImage", "UIPictureGamePositionImage", "UIPicCodePositionImage",
			"UICoffeePositionImage", "UIPepperPositionImage", "UITakeFireFromSafeImage", "UICoffeeFireImage", "UICoffeeLoveImage",
			"UICoffeeTakeCupImage", "UIFlyGamePositionImage", "UI_ALGoLeftScreenImage", "NM_GameButton0Image", "NM_GameButton1Image",
			"NM_GameButton2Image", "NM_GameButton3Image", "NM_GameButton4Image", "NM_GameButton5Image", "NM_GameButtonCloseImage",
			"NM_PictureCloseImage", "NM_SafeCloseImage" } },
		{ typeof(Screen6Manager), new[] { "UIWormImage", "UIBookImage", "UIFanImage", "UIDeskRightImage", "UILightPositionImage",
			"UI_ARGoToRightScreenImage", "UIPigCoffeeImage", "UIBackFromUnder", "UIBirdHeadPositinImage", "UIDeskCenterImage",
			"UIDeskLeftImage", "UIPenPositionImage", "UILeafPositionImage", "UIExitFanImage", "UIBunnyImage", "UICandyImage",
			"UIPineappleCupImage", "UIBoardImage", "UI_ALExitLeftImage" } },
		{ typeof(Screen7Manager), new[] { "UIDoorRightImage", "UIDoorLeftImage", "UIDoorOOOImage", "UI_ALExitLeftImage",
			"UIScrewDriverImage" } },
		{ typeof(Screen8Manager), new[] { "UIOpenImage", "UIWaterPipeImage", "UI_ARExitRightImage" } },
		{ typeof(Screen9Manager), new[] { "UI_AU9GoUpImage", "UI_AL9ExitLeft" } },
		{ typeof(Screen10Manager), new[] { "UI_AL10GoLeftImage", "UI_AD10GoDownImage", "UI_AR10GoRightImage" } },
		{ typeof(Screen11Manager), new[] { "UI_AL11GoLeftImage", "UI_AR11GoRightImage" } },
		{ typeof(Screen12Manager), new[] { "UI_AL12GoLeftImage", "UI_AR12GoRightImage", "UI_AU12GoUpImage" } },
		{ typeof(Screen13Manager), new[] { "UI_AU13GoLeftUpImage", "UI_AL13GoLeftImage" } },
		{ typeof(Screen14Manager), new[] { "UI_AD14GoLeftDownImage", "UI_AL14GoLeftImage" } },
		{ typeof(Screen15Manager), new[] { "UI_AD15GoDownImage", "UI_AL15GoLeftImage", "UI_AR15GoRightImage" } },
		{ typeof(Screen16Manager), new[] { "UI_AU16GoUpImage", "UI_AL16GoLeftImage", "UI_AR16GoRightImage" } },
		{ typeof(Screen17Manager), new[] { "UI_AR17GoRightImage" } },
		{ typeof(Screen18Manager), new[] { "UI_AR18GoRightImage" } },
		{ typeof(Screen19Manager), new[] { "UI_AL19GoLeftImage", "UI_AD19GoDownImage", "UI_AR19GoRightImage" } },
		{ typeof(Screen20Manager), new[] { "UI_AL20GoLeftImage", "UI_AR20GoRightImage" } },
		{ typeof(Screen21Manager), new[] { "UI_AL21GoLeftImage", "UI_AD21GoDownImage" } },
		{ typeof(Screen22Manager), new[] { "UI_AD22GoDownImage", "UI_AU22GoUpImage" } },
		{ typeof(Screen23Manager), new[] { "UI_AD23GoDownImage", "UI_AU23GoUpImage" } },
		{ typeof(Screen24Manager), new[] { "UI_AL24GoLeftImage", "UI_AU24GoUpImage" } },
		{ typeof(Screen25Manager), new[] { "UI_AL25GoLeftImage", "UI_AR25GoRightImage" } },
		{ typeof(Screen26Manager), new[] { "UI26ToiletPaper", "UI_AR26ExitRight" } },
		{ typeof(Screen27Manager), new[] { "UI27OwlImage", "UI27CoinImage", "UI_AL27GoLeftImage" } },
		{ typeof(Screen28Manager), new[] { "UI_AL28GoLeftImage", "UI_AR28GoRightImage", "UI28TVImage", "UI28StringImage", "UI28SwingImage",
			"UI28SpoonImage" } },
		{ typeof(Screen29Manager), new[] { "UI_AL29GoLeftImage", "UI_AR29GoRightImage", "UI29TreeImage" } },
		{ typeof(Screen30Manager), new[] { "UI_AL30GoLeftImage", "UI_AR30GoRightImage", "UI30RemoteImage", "NUI30UIManPresss1", "NUI30UIManPresss2",
			"NUI30UIManPresss3", "NUI30UIManPresss4", "NUI30UIManPresss5", "NUI30UIManPresss6" } },
		{ typeof(Screen31Manager), new[] { "UI_AL31GoLeftImage", "UI_AR31GoRightImage", "UI31CoinImage", "UI31ScissorsImage", "UI31DigImage" } },
		{ typeof(Screen32Manager), new[] { "UI_AR32GoRightImage", "UI_AL32GoLeftImage", "UI32GameImage" } },
		{ typeof(Screen33Manager), new[] { "UI_AL33GoLeftImage" } },
		{ typeof(Screen34Manager), new[] { "UI34FlowerImage" } },
		{ typeof(Screen35Manager), new[] { "UI_35CableImage", "UI_35GoWaterImage", "UI_35FishermanImage", "UI_35Idle1Image",
			"UI_35Idle2Image", "UI_AL35OutLeftImage", "UI_AL35OutLeftAfterWinGameImage", "UI_35ConnectCableImage", "UI_35FishImage" } },
		{ typeof(Screen36Manager), new[] { "UI_36TV", "UI_36Phone", "UI_36IdleLeft", "UI_AL36GoOutLeft", "UI_AR36GoOutRight", "UI_36Cable",
			"UI_36Eye", "UI_36Worm", "UI_36Crab", "UI_36Shark", "UI_36FishTank", "DT_36Fish1", "DT_36Fish2", "DT_36Fish3", "UI_36IdleRight" } },
		{ typeof(Screen37Manager), new[] { "UI_37BirdmanImage", "UI_37FishermanImage", "UI_37AntenaImage", "UI_AR37ExitRightImage",
			"UI_37PipeImage", "UI_37CableImage", "UI_37TVImage" } },
		{ typeof(Screen38Manager), new[] { "UI_38FishImage", "UI_38HookImage", "UI_38AnchoreImage", "UI_38ButtonImage", "UI_38DoorImage",
			"UI_38HeroFirstPlaceImage", "UI_38TVOnFloor", "UI_38TopImage", "UI_38LeftButtonImage" } },
		{ typeof(Screen39Manager), new[] { "UI_39GoInCaveImage", "UI_39RightCableImage", "UI_39OutRight", "UI_39IdleRightImage",
			"UI_39GuitarImage", "UI_39LeftCableImage", "UI_39GuitarUpImage", "UI_39Eye" } },
		{ typeof(Screen41Manager), new[] { "UI_41Battery", "UI_41Close", "DT_41BatteryImage" } },
		{ typeof(Screen42Manager), new[] { "UI_42RightHero1Image", "UI_42RightHero2Image", "UI_42RightHero3Image", "UI_42RightBoss1Image",
			"UI_42RightBoss2Image", "UI_42RightBoss3Image", "UI_42LeftHero1Image", "UI_42LeftHero2Image", "UI_42LeftHero3Image",
			"UI_42LeftBoss1Image", "UI_42LeftBoss2Image", "UI_42LeftBoss3Image", "UI_42BoatLeftSeat1Image", "UI_42BoatLeftSeat2Image",
			"UI_42BoatRightSeat1Image", "UI_42BoatRightSeat2Image", "DT_42BoatMoveButton" } },
		{ typeof(Screen43Manager), new[] { "UI_43HeroIdleRight", "UI_43HeroIdleCenter", "UI_43HeroIdleLeft", "UI_43BirdIdleRight",
			"UI_43BirdIdleLeft", "UI_43Elephent", "UI_43ElephentRodeo", "UI_43Horse", "UI_43Lizard", "UI_43HorseDance", "UI_43Key",
			"UI_43Pool", "UI_43Battery" } },
		{ typeof(Screen44Manager), new[] { "UI_44Stick", "UI_AR44ExitRight", "UI_AL44ExitLeft", "UI_CashMachine", "UI_BirdIdle",
			"UI_HeroIdle", "UI_Giraffe", "UI_ArmadiloMoney", "UI_MachineHole", "UI_Elephant", "UI_HeoIdle5", "UI_BirdIdle5", "UI_Paper",
			"UI_Skull", "UI_44ArmadilAndGiraffe", "UI_44LeftArea", "UI_AL44ExitLeftStrong" } },
		{ typeof(Screen45Manager), new[] { "UI_AL45LeftArea", "UI_45Bird", "UI_45HeroRight", "UI_45Cactus1", "UI_45CactusSleep",
			"UI_45CactusBall1", "UI_45CactusBall2", "UI_45Cactus2", "UI_AR45RightArea", "UI_45Boss", "UI_45BossTestFunny",
			"UI_45BossTestStrength", "UI_45BossTestBrain", "UI_AR45OutRight" } },
		{ typeof(Screen46Manager), new[] { "UI_46Elephant", "UI_46Wheel", "UI_46HeroIdle", "UI_46BirdIdle", "UI_46PollUp", "UI_46PollDown",
			"UI_46GoLeft" } },
		{ typeof(Screen47Manager), new[] { "UI_47Giraffe", "UI_47Armadila", "UI_47Ball", "UI_47Bottle", "UI_47MonkeyDriver",
			"UI_47BackFromMonkeyGame", "UI_47BackToMonkeyGame", "UI_47ExitLeft", "UI_47Wheel", "UI_47Door1", "UI_47Door2",
			"UI_47Door3", "UI_47Door4", "UI_47Door5" } },
		{ typeof(Screen48Manager), new[] { "UI_48Hug" } },
		{ typeof(Screen49Manager), new[] { "UI_49Elevator", "UI_49HeroIdle2" } },
	};

	// The name of a screen's root object: its script's name without "Manager".
	public static string ScreenName(Type script)
	{
		// Replace drops every "Manager" in the type name, so Screen5Manager's root is "Screen5"
		// and OpeningScreenManager's is "OpeningScreen".
		return script.Name.Replace("Manager", "");
	}

	// The screen script at a screen index, in ScreensManager's order.
	public static Type ScreenAt(int index)
	{
		// Flattens the arrays of Scenes, in the order the dictionary yields them, into one
		// sequence and takes the element at index. There are 51 scripts in all, so an index below
		// 0 or above 50 makes ElementAt throw ArgumentOutOfRangeException. The flattening is
		// redone on every call.
		return Scenes.Values.SelectMany(screens => screens).ElementAt(index);
	}

	/// <summary>
	/// Creates a named child under parent, adds the given components in order and returns the child
	/// so calls can nest, as in Add(Add(a, "X"), "Y"). With no components it gives a bare object
	/// that has only its Transform.
	/// </summary>
	public static GameObject Add(GameObject parent, string name, params Type[] components)
	{
		GameObject child = new GameObject(name);
		// false keeps the new object's local position, rotation and scale at their defaults under
		// the parent, instead of preserving its world pose.
		child.transform.SetParent(parent.transform, false);
		foreach (Type component in components)
		{
			child.AddComponent(component);
		}
		return child;
	}

	// A screen as its scene holds it: a root named after its script, with a Canvas child holding a BackgroundImage.
	public static GameObject BuildScreen(Type script)
	{
		// The root stays at scene level with no parent, and it gets its script only at the end of
		// this method.
		GameObject screen = new GameObject(ScreenName(script));
		// The Canvas and its BackgroundImage are built for every screen, whatever the script.
		GameObject canvas = Add(screen, "Canvas", typeof(Canvas));
		Add(canvas, "BackgroundImage", typeof(Image));
		string[] marks;
		// Marks has no entry for OpeningScreenManager, IntroMovieScreenManager or Screen40Manager,
		// so those screens get no mark images. Every listed name becomes an Image directly under
		// Canvas.
		if (Marks.TryGetValue(script, out marks))
		{
			foreach (string mark in marks)
			{
				Add(canvas, mark, typeof(Image));
			}
		}
		// At most one branch runs per script; a screen not named here gets only the Canvas built
		// above.
		if (script == typeof(OpeningScreenManager))
		{
			BuildOpeningScreen(screen);
		}
		else if (script == typeof(IntroMovieScreenManager))
		{
			// The five intro parts hang off the screen root, not the Canvas, and carry no
			// components; only the skip button sits under the Canvas.
			foreach (string part in new[] { "FirstPart", "SecondPart", "ThirdPart", "ForthPart", "FifthPart" })
			{
				Add(screen, part);
			}
			Add(canvas, "SkipButton", typeof(Image), typeof(Button));
		}
		else if (script == typeof(Screen5Manager))
		{
			// The fly game's fly circles all along.
			Add(screen, "fly5_baked", typeof(GAFBakedMovieClip)).GetComponent<GAFBakedMovieClip>().setSequence("fly");
		}
		else if (script == typeof(Screen6Manager))
		{
			// The clips that play from the scene's start: the pig eats and drinks, the pineapple lady sips her coffee.
			foreach (string[] clip in new[] { new[] { "pig3d_baked", "eat" }, new[] { "pineApple6b_baked", "lady_idle" } })
			{
				// Each pair gives the clip object's name and the sequence it starts on, and both
				// clips are placed on the screen root.
				GAFBakedMovieClip movie = Add(screen, clip[0], typeof(GAFBakedMovieClip)).GetComponent<GAFBakedMovieClip>();
				// The wrap mode is set before setSequence, so the sequence already starts set to
				// play once.
				movie.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				movie.setSequence(clip[1]);
			}
		}
		else if (script == typeof(Screen35Manager))
		{
			// TVs 0 to 15 are named from 1: the button DT_ns35_TV1Image sends index 0, and
			// DT_ns35_TV16Image sends 15.
			BuildTVButtons(screen, canvas, i => "DT_ns35_TV" + (i + 1) + "Image", 0, 15);
		}
		else if (script == typeof(Screen36Manager))
		{
			// Here the names use the index itself: DT_ns36TV0Image sends 0, up to DT_ns36TV5Image,
			// which sends 5.
			BuildTVButtons(screen, canvas, i => "DT_ns36TV" + i + "Image", 0, 5);
		}
		else if (script == typeof(Screen38Manager))
		{
			// Only indices 2 to 7 get buttons, each named one higher: DT_ns38_TV3Image sends 2 and
			// DT_ns38_TV8Image sends 7.
			BuildTVButtons(screen, canvas, i => "DT_ns38_TV" + (i + 1) + "Image", 2, 7);
		}
		else if (script == typeof(Screen40Manager))
		{
			BuildBirdGame(screen);
		}
		else if (script == typeof(Screen41Manager))
		{
			BuildNumbersGame(canvas);
		}
		else if (script == typeof(Screen47Manager))
		{
			BuildMemoryGame(screen);
		}
		screen.AddComponent(script);
		return screen;
	}

	// The TV games' buttons under a screen's Canvas, which the scene wires to the screen's OnUITVGamePress with the TV's index.
	private static void BuildTVButtons(GameObject screen, GameObject canvas, Func<int, string> name, int first, int last)
	{
		// Both bounds are inclusive, so first 2 and last 7 make six buttons.
		for (int i = first; i <= last; i++)
		{
			// A for-loop variable is a single variable shared by all iterations. Copying it gives
			// each listener its own value; without the copy, every button would send last + 1.
			int index = i;
			// SendMessage calls OnUITVGamePress on every script of the screen root that has the
			// method, passing the index boxed as an object.
			Add(canvas, name(i), typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(() => screen.SendMessage("OnUITVGamePress", index));
		}
	}

	// The bird game (Screen40): the bird, the five level lights, and the five levels with the parts each level finds by name
	// (each with the children its script walks) and an on/off switch that ends the level.
	private static void BuildBirdGame(GameObject screen)
	{
		Add(screen, "BirdGame_birda_baked", typeof(GAFBakedMovieClip), typeof(Rigidbody2D), typeof(Collider2D), typeof(BirdScript)).tag = "bird_game_bird";
		// Row i lists the part names of level i + 1; the kind of each part is read from its name
		// further down.
		string[][] parts =
		{
			new[] { "Level1ElevatorUpDown", "Level1Electrocity", "Level1BirdButton", "Level1BirdSwitch" },
			new[] { "Level2ElevatorUpDown", "Level2ElevatorLeftRight1", "Level2ElevatorLeftRight2", "Level2ElevatorLeftRight3", "Level2ElevatorLeftRight4", "Level2BirdButton", "Level2BirdSwitch", "Level2Electrocity1", "Level2Electrocity2", "Level2Electrocity3", "Level2Gate" },
			new[] { "Level3ElevatorUpDown1", "Level3ElevatorUpDown2", "Level3ElevatorUpDown3", "Level3ElevatorUpDown4", "Level3BirdButton", "Level3BirdSwitch", "Level3Gate" },
			new[] { "Level4ElevatorUpDown", "Level4BirdButton", "Level4BirdSwitch", "Level4Gate", "Level4Electrocity2", "Level4Electrocity4" },
			new[] { "Level5BirdSwitch", "Level5BirdButton1", "Level5BirdButton3", "Level5BirdButton4", "Level5BirdButton5", "Level5ElevatorUpDown", "Level5Gate1", "Level5Gate2", "Level5Gate3", "Level5Electrocity", "Level5Spider" },
		};
		// levels and parts are parallel arrays of five entries, indexed together.
		Type[] levels = { typeof(BirdGameLevel1Script), typeof(BirdGameLevel2Script), typeof(BirdGameLevel3Script), typeof(BirdGameLevel4Script), typeof(BirdGameLevel5Script) };
		for (int i = 0; i < levels.Length; i++)
		{
			// Lights are numbered from 0 (light0 to light4), while levels are numbered from 1
			// (BirdGameLevel1 to BirdGameLevel5).
			Add(screen, "light" + i, typeof(SpriteRenderer));
			GameObject level = Add(screen, "BirdGameLevel" + (i + 1), levels[i]);
			// levelId is zero-based too: BirdGameLevel1 gets 0. The level script added on the line
			// before is reached through BirdGameLevelBase.
			level.GetComponent<BirdGameLevelBase>().levelId = i;
			foreach (string part in parts[i])
			{
				GameObject go = Add(level, part);
				Func<string, GameObject> child = name => Add(go, name, typeof(SpriteRenderer));
				// Names are tested in this order and the first word found decides.
				// Level2ElevatorLeftRight1 is an elevator, Level5BirdButton3 is a button and
				// Level3Gate is a gate. A name with none of the words, such as Level5Spider, gets
				// BirdGameSprider. Elevators and electricity add their tagged SpriteRenderer child
				// before their script.
				if (part.Contains("Elevator")) { child("Platform").tag = "bird_game_elevator"; go.AddComponent<BirdGameElevatorScript>(); }
				else if (part.Contains("Electrocity")) { child("ElectricityLight").tag = "bird_game_electricity"; child("Down"); child("Up"); go.AddComponent<BirdGameElectricityScript>(); }
				else if (part.Contains("Button")) { child("ButtonCircle"); go.AddComponent<BirdGameButtonScript>(); }
				else if (part.Contains("Switch")) { child("BirdSwitchSwitch"); go.AddComponent<BirdGameSwitchScript>(); }
				else if (part.Contains("Gate")) { child("GateUp"); child("GateDown"); go.AddComponent<BirdGameGateScript>(); }
				else go.AddComponent<BirdGameSprider>();
			}
			// The on/off switch is added after all the parts, as the last child of its level.
			Add(level, "Level" + (i + 1) + "OnOffSwitch", typeof(Animator), typeof(BirdOnOffSwitch));
		}
	}

	// The doors memory game (Screen47): its canvas, the timer bar and the four answer cubes, with the images their scripts walk.
	private static void BuildMemoryGame(GameObject screen)
	{
		// A separate canvas on the screen root with its own raycaster, apart from the screen's
		// Canvas that BuildScreen made.
		GameObject canvas = Add(screen, "MemoryGameCanvas", typeof(Canvas), typeof(GraphicRaycaster));
		// The timer script sits on TimerBar, with the bar image as its child.
		Add(Add(canvas, "TimerBar", typeof(Screen47TimerBarScript)), "UpperBarImage", typeof(Image));
		for (int i = 1; i <= 4; i++)
		{
			// Cubes are numbered 1 to 4, and each gets the same eight Image children in a fixed
			// order.
			GameObject cube = Add(canvas, "GameResultCube" + i, typeof(Screen47GameResultCubeScript));
			foreach (string part in new[] { "AnswerCubeImage", "AnswerOverlay", "ResultImage", "AnswerImage1", "AnswerImage2", "AnswerImage3", "AnswerImage4", "AnswerImage5" })
			{
				Add(cube, part, typeof(Image));
			}
		}
	}

	// The numbers game (Screen41): the target text and the 4x4 board of cubes.
	private static void BuildNumbersGame(GameObject canvas)
	{
		Add(canvas, "DT_41TargetText", typeof(Text));
		GameObject board = Add(canvas, "DT_41Cubes");
		// The board holds GRID_SIZE squared cubes named from 1. A GRID_SIZE of 4 gives
		// NumbersGameCube1 to NumbersGameCube16, each an Image with its script and three children.
		for (int i = 1; i <= Screen41Manager.GRID_SIZE * Screen41Manager.GRID_SIZE; i++)
		{
			GameObject cube = Add(board, "NumbersGameCube" + i, typeof(Image), typeof(NumbersGameCubeScript));
			Add(cube, "NumberGameText", typeof(Text));
			Add(cube, "NumberGameFrameImage", typeof(Image));
			Add(cube, "NumberGameArrowImage", typeof(Image));
		}
	}

	// The children that OpeningScreenManager walks.
	private static void BuildOpeningScreen(GameObject screen)
	{
		// OpeningCanvas, ChaptersCanvas, AboutCanvas, SettingsPanel and SettingsCanvas are plain
		// named objects on the screen root; none of them gets a Canvas component here.
		GameObject opening = Add(screen, "OpeningCanvas");
		foreach (string button in new[] { "PlayButton", "ContinueButton", "NewGameButton", "GPGSignIn", "GPGSignAcheivements" })
		{
			Add(opening, button, typeof(Image), typeof(Button));
		}
		// The sound buttons carry only a Button; their icons are child images.
		Add(Add(opening, "SoundOnButton", typeof(Button)), "SoundOnImage", typeof(Image));
		Add(Add(opening, "SoundOffButton", typeof(Button)), "SoundOffImage", typeof(Image));
		Add(opening, "VersionNumberText", typeof(Text));
		GameObject chapters = Add(screen, "ChaptersCanvas");
		Add(chapters, "Chapter2Button", typeof(Image), typeof(Button));
		Add(chapters, "Chapter3Button", typeof(Image), typeof(Button));
		// AboutCanvas is built empty.
		Add(screen, "AboutCanvas");
		// The dev-settings panel: the UI-marks toggle, the buy shortcuts and the screen-jump buttons.
		GameObject panel = Add(screen, "SettingsPanel");
		Add(panel, "GameUIToggle", typeof(Toggle));
		Add(panel, "BuyPart2", typeof(Button));
		Add(panel, "BuyPart3", typeof(Button));
		// Fifteen jump buttons, SettingsButton1 to SettingsButton15, with no listeners attached
		// here.
		for (int i = 1; i <= 15; i++)
		{
			Add(panel, "SettingsButton" + i, typeof(Button));
		}
		// The settings rope (SettingsCanvasScript): the board hangs closed at its top position until the rope is pulled.
		GameObject settings = Add(screen, "SettingsCanvas");
		Add(settings, "SettingsBKPanel", typeof(Image));
		// Adding the Image, a UI Graphic, also gives the board a RectTransform, which the cast on
		// the next line needs. Its anchored position is then set to 710 on y.
		GameObject board = Add(settings, "SettingsImage", typeof(Image));
		((RectTransform)board.transform).anchoredPosition = new Vector2(0f, 710f);
		Add(board, "RopeImage", typeof(Image));
		GameObject buttons = Add(board, "SettingButtonsContainer");
		Add(buttons, "LanguageChangeText", typeof(Text));
		Add(buttons, "LanguageIconImage", typeof(Image));
		Add(buttons, "SettingsGPGText", typeof(Text));
		Add(board, "MoreGamesContainer");
		// SettingsCanvasScript goes on last, after the board and all its children exist.
		settings.AddComponent<SettingsCanvasScript>();
	}

	// The game menu (PauseMenuScript's prefab): its buttons wired to the script, the pause panel, the hints tutorial's
	// images, the waiting image, the click marks and the items panel with its message.
	private static void BuildGameMenu(GameObject root)
	{
		// The script is added first because each button below binds one of its methods as its
		// onClick listener, and that needs the instance.
		PauseMenuScript menu = root.AddComponent<PauseMenuScript>();
		// Makes an Image and Button child under parent, wires its click to the handler, and
		// returns it so a label can be hung under it.
		Func<GameObject, string, UnityEngine.Events.UnityAction, GameObject> button = (parent, name, onClick) =>
		{
			GameObject child = Add(parent, name, typeof(Image), typeof(Button));
			child.GetComponent<Button>().onClick.AddListener(onClick);
			return child;
		};
		button(root, "PausePressImage", menu.OnPuasePressed);
		// Each of these buttons gets its own Text child.
		Add(button(root, "BHintImage", menu.OnBinocularHintPressed), "BHintText", typeof(Text));
		Add(button(root, "PicHintImage", menu.OnPicHintPressed), "PicHintText", typeof(Text));
		Add(button(root, "SelfieImage", menu.OnUISelfieImagePressed), "SelfieText", typeof(Text));
		// Plain images on the root, with no click handling.
		foreach (string image in new[] { "BehideHintsPanel", "HintCircleImage", "HintReminderImage", "BadClickImage", "GoodUICircleImage" })
		{
			Add(root, image, typeof(Image));
		}
		Add(root, "HintReminderText", typeof(Text));
		// The pause panel's three buttons are wired to the same script's sound, menu and continue
		// handlers.
		GameObject pause = Add(root, "PausePanel");
		GameObject sound = button(pause, "SoundButton", menu.OnSoundPressed);
		Add(sound, "SoundImage", typeof(Image));
		Add(sound, "SoundText", typeof(Text));
		Add(button(pause, "MenuButton", menu.OnMenuPressed), "MenuText", typeof(Text));
		Add(button(pause, "ContinueButton", menu.OnContinuePressed), "ContinueText", typeof(Text));
		Add(pause, "ProgressNotSavedText", typeof(Text));
		GameObject waiting = Add(root, "WaitingImagePanel");
		Add(waiting, "WaitingImage", typeof(Image));
		Add(waiting, "LoadingText", typeof(Text));
		// ItemsPanel is built empty; the items message sits beside it and holds two images.
		Add(root, "ItemsPanel");
		GameObject message = Add(root, "ItemsNoPressMessage", typeof(Image));
		Add(message, "ItemsNoPressImage1", typeof(Image));
		Add(message, "ItemsNoPressImage2", typeof(Image));
	}

	// The lights game's canvas (PatternGameControllerScript's note): the board background, the close and restart
	// buttons, and the six level lights, each with its lit picture (unseen until the light is switched on).
	private static void BuildPatternGame(GameObject root)
	{
		Add(root, "GameBK", typeof(Image));
		Add(root, "CloseButton", typeof(Image), typeof(Button));
		Add(root, "RestartButton", typeof(Image), typeof(Button));
		for (int i = 1; i <= 6; i++)
		{
			// Light1 to Light6 each carry LightScript and a LightOnImage child whose white colour
			// has alpha 0, so the image exists but is fully transparent.
			Add(Add(root, "Light" + i, typeof(LightScript)), "LightOnImage", typeof(Image)).GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		}
	}

	// A lights game cube: the cube's picture (tagged "main_cube"), its lit picture and the two lines to its neighbours.
	private static void BuildPatternCube(GameObject root)
	{
		// The tag and the Image go on the prefab root itself, and the three parts become Image
		// children.
		root.tag = "main_cube";
		root.AddComponent<Image>();
		foreach (string part in new[] { "OnImage", "LineRight", "LineDown" })
		{
			Add(root, part, typeof(Image));
		}
	}

	// Scene11's and Scene12's TV sets, each TV with the pictures its script walks. They start before the screens, as the scenes'
	// objects do: Screen35Manager and Screen38Manager switch their TVs off in their Start and later set the TVs' pictures.
	private static void BuildTVs(string scene)
	{
		// Only Scene11 and Scene12 get TVs; any other scene name builds nothing here.
		if (scene == "Scene11")
		{
			// Numbering differs from set to set: TV1Pic to TV16Pic, FloatingTV1 to FloatingTV4,
			// and TVSimonGame0 to TVSimonGame5.
			for (int i = 1; i <= 16; i++)
			{
				BuildTV("TV" + i + "Pic", typeof(Screen35TVScript), "TVNoise", "Solution");
			}
			for (int i = 1; i <= 4; i++)
			{
				BuildTV("FloatingTV" + i, typeof(Screen35FloatingTVScript), "FirstX", "SecondX");
			}
			for (int i = 0; i < 6; i++)
			{
				BuildTV("TVSimonGame" + i, typeof(SimonGameTVScript), "TVSimonGameWhite", "TVSimonGameSolution", "TVSimonGameCircle", "TVSimonGameBK", "TVNoise");
			}
		}
		else if (scene == "Scene12")
		{
			for (int i = 1; i <= 8; i++)
			{
				// Scene12 has TV1Pic to TV8Pic, each with three pictures.
				BuildTV("TV" + i + "Pic", typeof(Screen38TVScript), "TVImage", "TVSolotion", "TVNoise");
			}
		}
	}

	/// <summary>
	/// Each TV is a scene root. It gets its SpriteRenderer and Animator first, then one
	/// SpriteRenderer child for each picture name in the given order, and its script last.
	/// </summary>
	private static void BuildTV(string name, Type script, params string[] pictures)
	{
		GameObject tv = new GameObject(name);
		tv.AddComponent<SpriteRenderer>();
		tv.AddComponent<Animator>();
		foreach (string picture in pictures)
		{
			Add(tv, picture, typeof(SpriteRenderer));
		}
		tv.AddComponent(script);
	}

	// The phone (PhoneGameScript's prefab): the message's four icons, the sheet of 7 x 4 emoticons on the keypad that a click
	// picks from by its position (the keypad 680 x 400, centred), and the send and delete buttons.
	private static void BuildPhone(GameObject root)
	{
		// The root already holds PhoneGameScript at this point: Boot appends this builder with +=
		// to the one registered from Prefabs, which adds the script first.
		PhoneGameScript phone = root.GetComponent<PhoneGameScript>();
		for (int i = 1; i <= 4; i++)
		{
			Add(root, "PhoneIcon" + i, typeof(SpriteRenderer));
		}
		// The emoticon sheet's sprite covers 700 by 400 pixels at 100 pixels per unit, with its
		// pivot at the centre.
		Add(root, "PhoneEmoticons", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0f, 0f, 700f, 400f), new Vector2(0.5f, 0.5f), 100f);
		((RectTransform)Add(root, "PhoneButtonsImage", typeof(Image)).transform).sizeDelta = new Vector2(680f, 400f);
		// The send and X buttons call the phone script's handlers directly.
		Add(root, "PhoneSendButton", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(phone.OnUISendButtonPressed);
		Add(root, "PhoneXButton", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(phone.OnUIXButtonPressed);
	}

	/// <summary>
	/// Runs for every scene loaded after Boot subscribes, in a fixed order: Scene1's popup and
	/// KickStart, then the hint-arrow holders, then the TVs, then the screens.
	/// </summary>
	private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "Scene1")
		{
			// The storage-permission popup Scene1 opens with; ScreensManager removes it once storage is permitted.
			GameObject permission = new GameObject("NeedPermissionCanvas");
			// The popup's script is added before its button, so the button can bind the script's
			// OK handler.
			NeedPermissionCanvasScript permissionScript = permission.AddComponent<NeedPermissionCanvasScript>();
			Add(permission, "PermissionText", typeof(Text));
			GameObject allow = Add(permission, "AllowButton", typeof(Image), typeof(Button));
			Add(allow, "AllowButtonText", typeof(Text));
			allow.GetComponent<Button>().onClick.AddListener(permissionScript.OnUIOkButtonPressed);
			// KickStart is created after the popup, as a root object of its own.
			new GameObject("KickStart").AddComponent<KickStartScript>();
		}
		// The hint arrows that every screen's InitBaseScript looks for: a holder with the arrow as its child.
		foreach (string arrow in new[] { "HintArrowRegular", "HintArrowRounded" })
		{
			// Two holders are built on each load, each a root with an Arrow child that carries
			// HintArrowScript. Loading a scene again builds new ones.
			Add(new GameObject(arrow), "Arrow", typeof(HintArrowScript));
		}
		BuildTVs(scene.name);
		Type[] screens;
		// A scene missing from Scenes builds no screens; a listed scene's screens are built in
		// array order.
		if (Scenes.TryGetValue(scene.name, out screens))
		{
			foreach (Type script in screens)
			{
				BuildScreen(script);
			}
		}
	}

	// Registers the scenes' and prefabs' content and loads Scene1, as the engine starts the game.
	public static void Boot()
	{
		// Each entry becomes a builder that adds the listed scripts to the prefab's root in order,
		// so PatternGameCanvas gets PatternGameScript before PatternGameControllerScript.
		foreach (KeyValuePair<string, Type[]> prefab in Prefabs)
		{
			Type[] components = prefab.Value;
			// Assigning through the indexer replaces any builder already stored under that key.
			EngineHost.Prefabs[prefab.Key] = (root) =>
			{
				foreach (Type component in components)
				{
					root.AddComponent(component);
				}
			};
		}
		// The game menu over the screens, and the children that the popups' scripts walk.
		EngineHost.Prefabs["GameMenuCanvas"] = BuildGameMenu;
		// Plain assignment registers these builders on their own, with no root script.
		EngineHost.Prefabs["PictureHintCanvas"] = (root) => { Add(root, "HintImage", typeof(Image)); Add(root, "LabelText", typeof(Text)); };
		// += keeps the builder from the loop, so FBShareCanvasScript is added before the selfie
		// image.
		EngineHost.Prefabs["FBShareCanvas"] += (root) => Add(root, "SelfiePicImage", typeof(Image));
		EngineHost.Prefabs["PhoneGame"] += BuildPhone;
		EngineHost.Prefabs["PromotionalIAPCanvas"] = (root) => { Add(root, "PromotionalIAPText", typeof(Text)); Add(root, "ContinueButtonText", typeof(Text)); };
		// The loop's builder is kept and called first, so both pattern scripts are on the root
		// before BuildPatternGame adds the board.
		Action<GameObject> patternGameRoot = EngineHost.Prefabs["PatternGame/PatternGameCanvas"];
		EngineHost.Prefabs["PatternGame/PatternGameCanvas"] = (root) => { patternGameRoot(root); BuildPatternGame(root); };
		// The cube prefab gets no script, only the parts that BuildPatternCube makes.
		EngineHost.Prefabs["PatternGame/PatternGameCube"] = BuildPatternCube;
		// The opening/closing curtain stays across scenes and plays each of its sequences once.
		EngineHost.Prefabs["open_close_baked"] = (root) =>
		{
			root.AddComponent<DontDestroyScript>();
			root.AddComponent<GAFBakedMovieClip>().settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
		};
		// Subscribing before LoadScene makes OnSceneLoaded run for Scene1 as well.
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.LoadScene("Scene1");
	}

	// ARG as the receiving method takes it: an object's name for a GameObject, else a number or text.
	private static object ParseArgument(GameObject target, string method, string text)
	{
		// Walks the components of the target and its children, but only a component on the target
		// itself decides, and only through a method of that name with exactly one parameter. The
		// first such component wins. Public and non-public instance methods both count, and
		// overloads of the name make GetMethod throw AmbiguousMatchException.
		foreach (MonoBehaviour behaviour in target.GetComponentsInChildren<MonoBehaviour>())
		{
			System.Reflection.MethodInfo info = behaviour.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (behaviour.gameObject == target && info != null && info.GetParameters().Length == 1)
			{
				Type type = info.GetParameters()[0].ParameterType;
				// For a GameObject parameter the text is an object name passed to GameObject.Find,
				// which gives null when no active object has that name. For other types
				// Convert.ChangeType parses with invariant culture, so "2.5" becomes 2.5f for a
				// float, and "abc" for an int throws FormatException.
				return type == typeof(GameObject) ? GameObject.Find(text) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		// With no matching method the text is passed on unchanged, as a string.
		return text;
	}

	// Runs one typed command; false on quit.
	public static bool Execute(string line)
	{
		// A line splits into at most four words, and the fourth takes the rest of the line, spaces
		// included: "send Hero Say hello there" gives ARG "hello there". Repeated spaces between
		// words create no empty words.
		string[] words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				float seconds;
				// Seconds are parsed with invariant culture, so the decimal point is always "."
				// whatever the machine's settings. wait runs its frames itself and returns without
				// the extra Step.
				if (words.Length < 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
				{
					Console.WriteLine("Usage: wait SECONDS");
					return true;
				}
				EngineHost.Run(seconds);
				return true;
			case "click":
				if (words.Length < 2)
				{
					Console.WriteLine("Usage: click NAME");
					return true;
				}
				// GameObject.Find matches the name among active objects and also accepts a path
				// such as "Screen5/Canvas".
				EngineHost.Click(GameObject.Find(words[1]));
				break;
			case "send":
				if (words.Length < 3)
				{
					Console.WriteLine("Usage: send OBJECT METHOD [ARG]");
					return true;
				}
				// Any method whose name begins with OnBuyPart is refused before the target is
				// looked up.
				if (words[2].StartsWith("OnBuyPart"))
				{
					// The dev panel's chapter switches: the start does not open a chapter that was not bought.
					Console.WriteLine("Not sent: chapters open only through a purchase");
					return true;
				}
				GameObject target = GameObject.Find(words[1]);
				// Without ARG the message carries null. SendMessage reaches only the scripts on
				// the target object, not those on its children.
				target.SendMessage(words[2], words.Length > 3 ? ParseArgument(target, words[2], words[3]) : null);
				break;
			case "key":
				KeyCode key;
				// Enum.TryParse is case-sensitive here, so "Space" works but "space" does not. A
				// numeric string such as "32" also parses.
				if (words.Length < 2 || !Enum.TryParse(words[1], out key))
				{
					Console.WriteLine("Usage: key NAME, of a KeyCode");
					return true;
				}
				EngineHost.PressKey(key);
				break;
			default:
				Console.WriteLine("Commands: click NAME | send OBJECT METHOD [ARG] | key NAME | wait SECONDS | quit");
				return true;
		}
		// Only click, send and key fall through to here, and each is followed by one frame; every
		// other branch returns above.
		EngineHost.Step();
		return true;
	}

	public static void Main()
	{
		Boot();
		// A second of frames runs before the first command is read.
		EngineHost.Run(1f);
		string line;
		// The loop ends at the end of input, when ReadLine returns null, or when Execute returns
		// false on quit.
		while ((line = Console.ReadLine()) != null && Execute(line))
		{
		}
	}
}
