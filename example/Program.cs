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
		screen.AddComponent(script);
		return screen;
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
	}

	private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "Scene1")
		{
			new GameObject("KickStart").AddComponent<KickStartScript>();
		}
		// The hint arrows that every screen's InitBaseScript looks for: a holder with the arrow as its child.
		foreach (string arrow in new[] { "HintArrowRegular", "HintArrowRounded" })
		{
			Add(new GameObject(arrow), "Arrow", typeof(HintArrowScript));
		}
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
