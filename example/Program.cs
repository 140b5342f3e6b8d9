// The start: does the engine's part and no more. It fills each scene with its screens when the scene loads,
// gives the prefabs their root scripts, puts KickStartScript into Scene1, loads Scene1, runs frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GAF.Core;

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

	// The name of a screen's root object: its script's name without "Manager".
	public static string ScreenName(Type script)
	{
		return script.Name.Replace("Manager", "");
	}

	// The screen script at a screen index, in ScreensManager's order.
	public static Type ScreenAt(int index)
	{
		return Scenes.Values.SelectMany(screens => screens).ElementAt(index);
	}

	public static GameObject Add(GameObject parent, string name, params Type[] components)
	{
		GameObject child = new GameObject(name);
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
		GameObject screen = new GameObject(ScreenName(script));
		GameObject canvas = Add(screen, "Canvas", typeof(Canvas));
		Add(canvas, "BackgroundImage", typeof(Image));
		if (script == typeof(OpeningScreenManager))
		{
			BuildOpeningScreen(screen);
		}
		else if (script == typeof(IntroMovieScreenManager))
		{
			foreach (string part in new[] { "FirstPart", "SecondPart", "ThirdPart", "ForthPart", "FifthPart" })
			{
				Add(screen, part);
			}
			Add(canvas, "SkipButton", typeof(Image), typeof(Button));
		}
		else if (script == typeof(Screen2Manager))
		{
			// Screen2's marks, which its binocular hint circles.
			foreach (string mark in new[] { "UIPressRedLightImage", "UIPressWholeTableImage", "UITakeCupImage", "UIPureWaterImage", "UIBigBottleImage" })
			{
				Add(canvas, mark, typeof(Image));
			}
		}
		else if (script == typeof(Screen6Manager))
		{
			// The clips that play from the scene's start: the pig eats and drinks, the pineapple lady sips her coffee.
			foreach (string[] clip in new[] { new[] { "pig3d_baked", "eat" }, new[] { "pineApple6b_baked", "lady_idle" } })
			{
				GAFBakedMovieClip movie = Add(screen, clip[0], typeof(GAFBakedMovieClip)).GetComponent<GAFBakedMovieClip>();
				movie.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
				movie.setSequence(clip[1]);
			}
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

	// The bird game (Screen40): the bird, the five level lights, and the five levels with the parts each level finds by name
	// (each with the children its script walks) and an on/off switch that ends the level.
	private static void BuildBirdGame(GameObject screen)
	{
		Add(screen, "BirdGame_birda_baked", typeof(GAFBakedMovieClip), typeof(Rigidbody2D), typeof(Collider2D), typeof(BirdScript)).tag = "bird_game_bird";
		string[][] parts =
		{
			new[] { "Level1ElevatorUpDown", "Level1Electrocity", "Level1BirdButton", "Level1BirdSwitch" },
			new[] { "Level2ElevatorUpDown", "Level2ElevatorLeftRight1", "Level2ElevatorLeftRight2", "Level2ElevatorLeftRight3", "Level2ElevatorLeftRight4", "Level2BirdButton", "Level2BirdSwitch", "Level2Electrocity1", "Level2Electrocity2", "Level2Electrocity3", "Level2Gate" },
			new[] { "Level3ElevatorUpDown1", "Level3ElevatorUpDown2", "Level3ElevatorUpDown3", "Level3ElevatorUpDown4", "Level3BirdButton", "Level3BirdSwitch", "Level3Gate" },
			new[] { "Level4ElevatorUpDown", "Level4BirdButton", "Level4BirdSwitch", "Level4Gate", "Level4Electrocity2", "Level4Electrocity4" },
			new[] { "Level5BirdSwitch", "Level5BirdButton1", "Level5BirdButton3", "Level5BirdButton4", "Level5BirdButton5", "Level5ElevatorUpDown", "Level5Gate1", "Level5Gate2", "Level5Gate3", "Level5Electrocity", "Level5Spider" },
		};
		Type[] levels = { typeof(BirdGameLevel1Script), typeof(BirdGameLevel2Script), typeof(BirdGameLevel3Script), typeof(BirdGameLevel4Script), typeof(BirdGameLevel5Script) };
		for (int i = 0; i < levels.Length; i++)
		{
			Add(screen, "light" + i, typeof(SpriteRenderer));
			GameObject level = Add(screen, "BirdGameLevel" + (i + 1), levels[i]);
			level.GetComponent<BirdGameLevelBase>().levelId = i;
			foreach (string part in parts[i])
			{
				GameObject go = Add(level, part);
				Func<string, GameObject> child = name => Add(go, name, typeof(SpriteRenderer));
				if (part.Contains("Elevator")) { child("Platform").tag = "bird_game_elevator"; go.AddComponent<BirdGameElevatorScript>(); }
				else if (part.Contains("Electrocity")) { child("ElectricityLight").tag = "bird_game_electricity"; child("Down"); child("Up"); go.AddComponent<BirdGameElectricityScript>(); }
				else if (part.Contains("Button")) { child("ButtonCircle"); go.AddComponent<BirdGameButtonScript>(); }
				else if (part.Contains("Switch")) { child("BirdSwitchSwitch"); go.AddComponent<BirdGameSwitchScript>(); }
				else if (part.Contains("Gate")) { child("GateUp"); child("GateDown"); go.AddComponent<BirdGameGateScript>(); }
				else go.AddComponent<BirdGameSprider>();
			}
			Add(level, "Level" + (i + 1) + "OnOffSwitch", typeof(Animator), typeof(BirdOnOffSwitch));
		}
	}

	// The doors memory game (Screen47): its canvas, the timer bar and the four answer cubes, with the images their scripts walk.
	private static void BuildMemoryGame(GameObject screen)
	{
		GameObject canvas = Add(screen, "MemoryGameCanvas", typeof(Canvas), typeof(GraphicRaycaster));
		Add(Add(canvas, "TimerBar", typeof(Screen47TimerBarScript)), "UpperBarImage", typeof(Image));
		for (int i = 1; i <= 4; i++)
		{
			GameObject cube = Add(canvas, "GameResultCube" + i, typeof(Screen47GameResultCubeScript));
			foreach (string part in new[] { "AnswerCubeImage", "AnswerOverlay", "ResultImage", "AnswerImage1", "AnswerImage2", "AnswerImage3", "AnswerImage4", "AnswerImage5" })
			{
				Add(cube, part, typeof(Image));
			}
		}
	}

	// The numbers game (Screen41): the battery slot, the close mark, the battery, the target text and the 4x4 board of cubes.
	private static void BuildNumbersGame(GameObject canvas)
	{
		Add(canvas, "UI_41Battery", typeof(Image));
		Add(canvas, "UI_41Close", typeof(Image));
		Add(canvas, "DT_41BatteryImage", typeof(Image));
		Add(canvas, "DT_41TargetText", typeof(Text));
		GameObject board = Add(canvas, "DT_41Cubes");
		for (int i = 1; i <= 16; i++)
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
		GameObject opening = Add(screen, "OpeningCanvas");
		foreach (string button in new[] { "PlayButton", "ContinueButton", "NewGameButton", "GPGSignIn", "GPGSignAcheivements" })
		{
			Add(opening, button, typeof(Image), typeof(Button));
		}
		Add(Add(opening, "SoundOnButton", typeof(Button)), "SoundOnImage", typeof(Image));
		Add(Add(opening, "SoundOffButton", typeof(Button)), "SoundOffImage", typeof(Image));
		Add(opening, "VersionNumberText", typeof(Text));
		GameObject chapters = Add(screen, "ChaptersCanvas");
		Add(chapters, "Chapter2Button", typeof(Image), typeof(Button));
		Add(chapters, "Chapter3Button", typeof(Image), typeof(Button));
		Add(screen, "AboutCanvas");
		// The dev-settings panel: the UI-marks toggle, the buy shortcuts and the screen-jump buttons.
		GameObject panel = Add(screen, "SettingsPanel");
		Add(panel, "GameUIToggle", typeof(Toggle));
		Add(panel, "BuyPart2", typeof(Button));
		Add(panel, "BuyPart3", typeof(Button));
		for (int i = 1; i <= 15; i++)
		{
			Add(panel, "SettingsButton" + i, typeof(Button));
		}
		// The settings rope (SettingsCanvasScript): the board hangs closed at its top position until the rope is pulled.
		GameObject settings = Add(screen, "SettingsCanvas");
		Add(settings, "SettingsBKPanel", typeof(Image));
		GameObject board = Add(settings, "SettingsImage", typeof(Image));
		((RectTransform)board.transform).anchoredPosition = new Vector2(0f, 710f);
		Add(board, "RopeImage", typeof(Image));
		GameObject buttons = Add(board, "SettingButtonsContainer");
		Add(buttons, "LanguageChangeText", typeof(Text));
		Add(buttons, "LanguageIconImage", typeof(Image));
		Add(buttons, "SettingsGPGText", typeof(Text));
		Add(board, "MoreGamesContainer");
		settings.AddComponent<SettingsCanvasScript>();
	}

	// The game menu (PauseMenuScript's prefab): its buttons wired to the script, the pause panel, the hints tutorial's
	// images, the waiting image, the click marks and the items panel with its message.
	private static void BuildGameMenu(GameObject root)
	{
		PauseMenuScript menu = root.AddComponent<PauseMenuScript>();
		Func<GameObject, string, UnityEngine.Events.UnityAction, GameObject> button = (parent, name, onClick) =>
		{
			GameObject child = Add(parent, name, typeof(Image), typeof(Button));
			child.GetComponent<Button>().onClick.AddListener(onClick);
			return child;
		};
		button(root, "PausePressImage", menu.OnPuasePressed);
		Add(button(root, "BHintImage", menu.OnBinocularHintPressed), "BHintText", typeof(Text));
		Add(button(root, "PicHintImage", menu.OnPicHintPressed), "PicHintText", typeof(Text));
		Add(button(root, "SelfieImage", menu.OnUISelfieImagePressed), "SelfieText", typeof(Text));
		foreach (string image in new[] { "BehideHintsPanel", "HintCircleImage", "HintReminderImage", "BadClickImage", "GoodUICircleImage" })
		{
			Add(root, image, typeof(Image));
		}
		Add(root, "HintReminderText", typeof(Text));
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
			Add(Add(root, "Light" + i, typeof(LightScript)), "LightOnImage", typeof(Image)).GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		}
	}

	// A lights game cube: the cube's picture (tagged "main_cube"), its lit picture and the two lines to its neighbours.
	private static void BuildPatternCube(GameObject root)
	{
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
		if (scene == "Scene11")
		{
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
				BuildTV("TV" + i + "Pic", typeof(Screen38TVScript), "TVImage", "TVSolotion", "TVNoise");
			}
		}
	}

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
		PhoneGameScript phone = root.GetComponent<PhoneGameScript>();
		for (int i = 1; i <= 4; i++)
		{
			Add(root, "PhoneIcon" + i, typeof(SpriteRenderer));
		}
		Add(root, "PhoneEmoticons", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Sprite.Create(null, new Rect(0f, 0f, 700f, 400f), new Vector2(0.5f, 0.5f), 100f);
		((RectTransform)Add(root, "PhoneButtonsImage", typeof(Image)).transform).sizeDelta = new Vector2(680f, 400f);
		Add(root, "PhoneSendButton", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(phone.OnUISendButtonPressed);
		Add(root, "PhoneXButton", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(phone.OnUIXButtonPressed);
	}

	private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "Scene1")
		{
			// The storage-permission popup Scene1 opens with; ScreensManager removes it once storage is permitted.
			GameObject permission = new GameObject("NeedPermissionCanvas");
			NeedPermissionCanvasScript permissionScript = permission.AddComponent<NeedPermissionCanvasScript>();
			Add(permission, "PermissionText", typeof(Text));
			GameObject allow = Add(permission, "AllowButton", typeof(Image), typeof(Button));
			Add(allow, "AllowButtonText", typeof(Text));
			allow.GetComponent<Button>().onClick.AddListener(permissionScript.OnUIOkButtonPressed);
			new GameObject("KickStart").AddComponent<KickStartScript>();
		}
		// The hint arrows that every screen's InitBaseScript looks for: a holder with the arrow as its child.
		foreach (string arrow in new[] { "HintArrowRegular", "HintArrowRounded" })
		{
			Add(new GameObject(arrow), "Arrow", typeof(HintArrowScript));
		}
		BuildTVs(scene.name);
		Type[] screens;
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
		foreach (KeyValuePair<string, Type[]> prefab in Prefabs)
		{
			Type[] components = prefab.Value;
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
		EngineHost.Prefabs["PictureHintCanvas"] = (root) => { Add(root, "HintImage", typeof(Image)); Add(root, "LabelText", typeof(Text)); };
		EngineHost.Prefabs["FBShareCanvas"] += (root) => Add(root, "SelfiePicImage", typeof(Image));
		EngineHost.Prefabs["PhoneGame"] += BuildPhone;
		EngineHost.Prefabs["PromotionalIAPCanvas"] = (root) => { Add(root, "PromotionalIAPText", typeof(Text)); Add(root, "ContinueButtonText", typeof(Text)); };
		Action<GameObject> patternGameRoot = EngineHost.Prefabs["PatternGame/PatternGameCanvas"];
		EngineHost.Prefabs["PatternGame/PatternGameCanvas"] = (root) => { patternGameRoot(root); BuildPatternGame(root); };
		EngineHost.Prefabs["PatternGame/PatternGameCube"] = BuildPatternCube;
		// The opening/closing curtain stays across scenes and plays each of its sequences once.
		EngineHost.Prefabs["open_close_baked"] = (root) =>
		{
			root.AddComponent<DontDestroyScript>();
			root.AddComponent<GAFBakedMovieClip>().settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
		};
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.LoadScene("Scene1");
	}

	// ARG as the receiving method takes it: an object's name for a GameObject, else a number or text.
	private static object ParseArgument(GameObject target, string method, string text)
	{
		foreach (MonoBehaviour behaviour in target.GetComponentsInChildren<MonoBehaviour>())
		{
			System.Reflection.MethodInfo info = behaviour.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
			if (behaviour.gameObject == target && info != null && info.GetParameters().Length == 1)
			{
				Type type = info.GetParameters()[0].ParameterType;
				return type == typeof(GameObject) ? GameObject.Find(text) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		return text;
	}

	// Runs one typed command; false on quit.
	public static bool Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				EngineHost.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
				return true;
			case "click":
				EngineHost.Click(GameObject.Find(words[1]));
				break;
			case "send":
				if (words[2].StartsWith("OnBuyPart"))
				{
					// The dev panel's chapter switches: the start does not open a chapter that was not bought.
					Console.WriteLine("Not sent: chapters open only through a purchase");
					return true;
				}
				GameObject target = GameObject.Find(words[1]);
				target.SendMessage(words[2], words.Length > 3 ? ParseArgument(target, words[2], words[3]) : null);
				break;
			case "key":
				EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				break;
			default:
				Console.WriteLine("Commands: click NAME | send OBJECT METHOD [ARG] | key NAME | wait SECONDS | quit");
				return true;
		}
		EngineHost.Step();
		return true;
	}

	public static void Main()
	{
		Boot();
		EngineHost.Run(1f);
		string line;
		while ((line = Console.ReadLine()) != null && Execute(line))
		{
		}
	}
}
