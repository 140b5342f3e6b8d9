/*
 * Calls the handler methods of the opening screen, the settings and the popups directly. It then
 * reads back which children of the current screen are active, the popup flags, the screen index
 * and the save on disk. Progress from an earlier run is written with Saved before Boot. Several
 * tests call EngineHost.Reset and Boot again to check that a choice outlives a restart. Opening a
 * page and quitting are checked through the lines they print, captured by Printed.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scene1: the opening screen's jobs through the handlers the scene wires, the intro, and the first-run privacy popup.
public class MainMenuTests : GameTest
{
	public MainMenuTests()
	{
		// Static, so the constructor sets it off again and every test here starts with it off,
		// whatever an earlier test left.
		AppConfigurationScript.DEV_SETTINGS_VISIBLE = false;
	}

	/// <summary>
	/// Both are looked up anew at each use, since a Reset and a new Boot build new objects.
	/// </summary>
	private static OpeningScreenManager Opening { get { return GameObject.Find("OpeningScreen").GetComponent<OpeningScreenManager>(); } }
	private static SettingsCanvasScript Settings { get { return GameObject.Find("SettingsCanvas").GetComponent<SettingsCanvasScript>(); } }

	// Whether the current screen shows its child of that name.
	private static bool Shows(string name)
	{
		// Goes from the screen index to its script and from the script to its root's name, then
		// searches that root including inactive children. A missing name fails the assert instead
		// of reading as hidden, so a misspelt name cannot pass as not shown.
		GameObject found = FindIn(GameObject.Find(GameHost.ScreenName(GameHost.ScreenAt(Screens.currentScreen))), name);
		Assert.True(found != null, name + " is not in the screen");
		// activeInHierarchy, so a child that is on under a canvas that is off counts as not shown.
		return found.activeInHierarchy;
	}

	private static T Popup<T>() where T : Component
	{
		// FindObjectOfType returns only active objects, so a popup that exists but is hidden also
		// fails here.
		T popup = UnityEngine.Object.FindObjectOfType<T>();
		Assert.True(popup != null, typeof(T).Name + " is not shown");
		return popup;
	}

	// Progress saved by an earlier run, before the game starts.
	private static void Saved(Action<PlayerDataVO> progress)
	{
		PlayerDataVO data = new PlayerDataVO();
		// The defaults are a first run. These two flags make a returning player who already
		// agreed, and then the test's own changes apply.
		data.general.isFirstTime = false;
		data.general.privacyPolicyAgreed = true;
		progress(data);
		// The data folder is created before writing, as a fresh test's folder may not exist yet.
		Directory.CreateDirectory(Application.persistentDataPath);
		LocalStorage.SavePlayerData(data.ConvertToXMLStr());
	}

	// The lines the game printed while it ran (the platform's page opening and quitting print what they do).
	private static string[] Printed(Action run)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			run();
		}
		finally
		{
			// Restored in finally, so a run that throws does not leave later output going into the
			// capture.
			Console.SetOut(console);
		}
		// Split into whole lines, which Assert.Contains compares exactly.
		return printed.ToString().Split(Environment.NewLine);
	}

	[Fact]
	public void PrivacyPopupOnTheFirstRunClosesOnAgreeAndIsNotShownAgain()
	{
		Boot();
		// Kept from before the accept, because Unity's == on a destroyed object compares equal to
		// null, and that is how the destroy is checked below.
		PricavyPolicyScript popup = Popup<PricavyPolicyScript>();
		Assert.True(Game.popupsManager.PrivacyPolicyPopupOpen);

		popup.OnUIAcceptButtonPressed();
		EngineHost.Run(1.5f);
		Assert.False(Game.popupsManager.PrivacyPolicyPopupOpen);
		Assert.True(popup == null);
		Assert.True(SavedData().general.privacyPolicyAgreed);

		// Reset and a second Boot read the saved agreement, so the popup stays closed.
		EngineHost.Reset();
		Boot();
		Assert.False(Game.popupsManager.PrivacyPolicyPopupOpen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PlayOnAFirstGameGoesToTheIntro()
	{
		Boot();
		// A first game shows only Play, since Continue and New Game need saved progress.
		Assert.True(Shows("PlayButton"));
		Assert.False(Shows("ContinueButton"));
		Assert.False(Shows("NewGameButton"));

		Opening.OnUIPlayPressed();
		EngineHost.Run(1.5f);
		// Index 1 is the intro movie screen.
		Assert.Equal(1, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void IntroPlaysItsPartsInOrderThenGoesToScene2sFirstScreen()
	{
		Boot();
		Opening.OnUIPlayPressed();
		EngineHost.Run(1.5f);
		IntroMovieScreenManager intro = GameObject.Find("IntroMovieScreen").GetComponent<IntroMovieScreenManager>();
		Assert.True(Shows("FirstPart"));
		Assert.True(Shows("SkipButton"));

		intro.OnAnimation1Finished(); // the first part's animation event
		Assert.True(Shows("SecondPart"));
		Assert.False(Shows("FirstPart"));
		// Part one's end shows part two and plays its animation. Part two's handler, called next,
		// shows part three, and from there parts four and five follow on timers.
		Assert.Equal("IntroMovieAnimation2", intro.GetComponent<Animator>().LastPlayed);
		intro.OnAnimation2Finished();
		Assert.True(Shows("ThirdPart"));
		EngineHost.Run(3.1f);
		Assert.True(Shows("ForthPart"));
		Assert.False(Shows("ThirdPart"));
		EngineHost.Run(3f);
		Assert.True(Shows("FifthPart"));
		EngineHost.Run(3.5f);
		// The intro ends at index 1, and 3 more seconds load Scene2's first screen, index 2.
		Assert.Equal(1, Screens.currentScreen);
		EngineHost.Run(3f);
		Assert.Equal(2, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void IntroSkipGoesStraightToScene2sFirstScreen()
	{
		Boot();
		Opening.OnUIPlayPressed();
		EngineHost.Run(1.5f);

		GameObject.Find("IntroMovieScreen").GetComponent<IntroMovieScreenManager>().OnSkipMovie();
		// The skip button hides at once, before the scene changes.
		Assert.False(Shows("SkipButton"));
		EngineHost.Run(3f);
		Assert.Equal(2, Screens.currentScreen);
		Assert.False(SavedData().MarkFlowWithCheck(1, AnalyticsUtils.FLOW__INTRO_MOVIE__SKIP)); // the skip is marked as seen
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ContinueGoesToTheSavedScreenWithTheStatesItsSavePointRestores()
	{
		// A save at screen 10, with none of the screen states set.
		Saved(data => data.general.lastScreenPlayed = 10);
		Boot();
		Assert.False(Shows("PlayButton"));
		Assert.True(Shows("ContinueButton"));

		Opening.OnUIContinuePressed();
		EngineHost.Run(4f);
		Assert.Equal(10, Screens.currentScreen);
		// These states belong to screens 7 to 9. The save leaves them unset, so screen 10's save
		// point sets them when it restores.
		Assert.True(Game.screen8State.WaterIsOpen);
		Assert.True(Game.screen7State.AlreadyGotScrewDriver);
		Assert.False(Game.screen9State.FirstTimeOnScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void NewGameAsksFirstNoKeepsTheProgressYesStartsOverWithTheIntro()
	{
		Saved(data => data.general.lastScreenPlayed = 5);
		Boot();

		Opening.OnUINewGamePressed();
		EngineHost.Run(1f);
		Assert.True(Game.popupsManager.NewGameQuestionPopupOpen);
		// No closes the question, stays on the menu and keeps the save at screen 5.
		Popup<NewGameQuestionScript>().UIOnNoPressed();
		EngineHost.Run(2f);
		Assert.False(Game.popupsManager.NewGameQuestionPopupOpen);
		Assert.Equal(0, Screens.currentScreen);
		Assert.Equal(5, SavedData().general.lastScreenPlayed);

		Opening.OnUINewGamePressed();
		EngineHost.Run(1f);
		// Yes starts over and goes to the intro, index 1.
		Popup<NewGameQuestionScript>().UIOnYesPressed();
		EngineHost.Run(2f);
		Assert.False(Game.popupsManager.NewGameQuestionPopupOpen);
		Assert.Equal(1, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ChaptersScreenOpensAtChapter2sStartWithChapter3LockedAndChapter2GoesToItsBuyPopup()
	{
		// With a save at screen 8, Continue opens the chapters view on the menu instead of loading
		// the screen. Chapter 2 can be chosen there, and chapter 3 shows the lock sprite.
		Saved(data => data.general.lastScreenPlayed = 8);
		Boot();

		Opening.OnUIContinuePressed();
		EngineHost.Run(1.5f);
		Assert.Equal(0, Screens.currentScreen);
		Assert.True(Shows("ChaptersCanvas"));
		Assert.False(Shows("OpeningCanvas"));
		Assert.True(GameObject.Find("Chapter2Button").GetComponent<Button>().enabled);
		Assert.False(GameObject.Find("Chapter3Button").GetComponent<Button>().enabled);
		Assert.Equal("chapter_lock", GameObject.Find("Chapter3Button").GetComponent<Image>().sprite.name);

		Opening.OnUIChapter1Selected(); // restarting chapter 1 from chapter 2 asks first
		EngineHost.Run(1f);
		Assert.True(Game.popupsManager.NewGameQuestionPopupOpen);
		Popup<NewGameQuestionScript>().UIOnNoPressed();
		EngineHost.Run(1f);
		Assert.True(Shows("ChaptersCanvas"));

		// Chapter 2 loads screen 8. The save has part2Open false, so the buy popup opens there,
		// and Popup asserts that it is present.
		Opening.OnUIChapter2Selected();
		EngineHost.Run(8f);
		Assert.Equal(8, Screens.currentScreen);
		Popup<BuyMoreContentCanvasScript>();
		Assert.False(SavedData().payment.part2Open);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SoundButtonTurnsTheSoundsOffAndOnAndTheChoiceIsSaved()
	{
		Boot();
		Assert.True(Shows("SoundOnButton"));

		// The choice is saved at once, with no Run needed.
		Opening.OnUISoundOnPressed();
		Assert.False(Shows("SoundOnButton"));
		Assert.True(Shows("SoundOffButton"));
		Assert.False(SavedData().general.mSoundsEnabled);

		// After a restart the saved choice shows the off button. Pressing it turns the sounds back
		// on and saves that too.
		EngineHost.Reset();
		Boot();
		Assert.True(Shows("SoundOffButton"));
		Opening.OnUISoundOffPressed();
		Assert.True(Shows("SoundOnButton"));
		Assert.True(SavedData().general.mSoundsEnabled);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AboutShowsBehindTheCurtainAndBackReturnsToTheMenu()
	{
		Boot();

		Opening.OnUIAboutPressed();
		EngineHost.Run(1.2f);
		Assert.True(Shows("AboutCanvas"));
		Assert.False(Shows("OpeningCanvas"));
		Assert.False(Shows("SettingsCanvas"));
		// Behind the curtain, the open movie sequence keeps playing.
		Assert.Equal("open", Screens.mOpeningMovie.currentSequence.name);

		Opening.OnUIBackPressed();
		EngineHost.Run(1.2f);
		Assert.False(Shows("AboutCanvas"));
		Assert.True(Shows("OpeningCanvas"));
		Assert.True(Shows("SettingsCanvas"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SettingsOpenOnTheRopeCloseOnEscapeAndTheChosenLanguageIsLoadedAndKeptOnTheNextBoot()
	{
		// An empty change still writes a returning player's save, so no privacy popup covers the
		// settings.
		Saved(data => { });
		Boot(3.5f);

		Settings.OnRopeClick();
		EngineHost.Run(1f);
		Assert.True(Settings.SettingsAreOpen);
		// The English text before the change.
		Assert.Equal("Sign in", GameObject.Find("SettingsGPGText").GetComponent<Text>().text);

		// One press moves to the next language the settings offer, here Italian, and the settings
		// texts change at once.
		Settings.OnUILanguageChangePressed();
		Assert.Equal("Italiano", GameObject.Find("LanguageChangeText").GetComponent<Text>().text);
		Assert.Equal("Accedi", GameObject.Find("SettingsGPGText").GetComponent<Text>().text);
		EngineHost.PressKey(KeyCode.Escape); // closes the settings, and asks nothing
		EngineHost.Run(1f);
		Assert.False(Settings.SettingsAreOpen);
		Assert.False(Game.popupsManager.RUSureExitPopupOpen);
		// The language is kept in PlayerPrefs under selectedLanguage, apart from the player save.
		// The menu's texts change too.
		Assert.Equal("Italian", PlayerPrefs.GetString("selectedLanguage"));
		Assert.Equal("Gioca", GameObject.Find("PlayButtonText").GetComponent<Text>().text);

		EngineHost.Reset();
		Boot();
		// A restart loads the kept language before the menu's texts are drawn.
		Assert.Equal("Italian", LangScript.getLanguage());
		Assert.Equal("Gioca", GameObject.Find("PlayButtonText").GetComponent<Text>().text);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void EveryLanguageTheSettingsOfferLoadsAndHoldsATextForEachEnglishKey()
	{
		Boot();
		XmlDocument file = new XmlDocument();
		// Reads the language file itself. The children of its English element give the keys that
		// every language must have.
		file.LoadXml(((TextAsset)Resources.Load("Languages/languages_texts", typeof(TextAsset))).text);
		foreach (string language in LangScript.LanguagesReferenceNames)
		{
			LangScript.setLanguage(language);
			Assert.Equal(language, LangScript.getLanguage()); // not the fallback to English
			foreach (XmlElement text in file.DocumentElement["English"])
			{
				string key = text.GetAttribute("name");
				// An empty string from getString counts as a missing text.
				Assert.True(LangScript.getString(key) != "", language + " has no text for " + key);
			}
		}
	}

	[Fact]
	public void LicencePrivacyAndLikeUsOpenTheirPages()
	{
		Boot();

		// Each handler prints OpenURL followed by its address, and the capture reads those lines
		// back.
		string[] printed = Printed(() =>
		{
			Opening.OnUILicenseAgreementButtonPressed();
			Opening.OnUIPrivayPolicyButtonPressed();
			Opening.OnMainLikeUsButtonPressed();
		});
		Assert.Contains("OpenURL: " + AppConfigurationScript.LICENCE_AGREEMENT_URL, printed);
		Assert.Contains("OpenURL: " + AppConfigurationScript.PRIVACY_POLICY_UTL, printed);
		Assert.Contains("OpenURL: " + AppConfigurationScript.FACEBOOK_LIKE_URL, printed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void GooglePlaySignInTurnsAutoSignInOnAndOfflineKeepsTheSignInButton()
	{
		// Auto sign-in is off in the save, so the menu starts with the sign-in button and without
		// achievements.
		Saved(data => data.general.autoSigninGoogle = false);
		Boot();
		Assert.True(Shows("GPGSignIn"));
		Assert.False(Shows("GPGSignAcheivements"));

		// The press turns auto sign-in on and saves it. Offline the sign-in does not complete, so
		// the sign-in button stays and achievements stay hidden.
		Opening.OnMainGPGSignInButtonPressed();
		EngineHost.Run(0.5f);
		Assert.True(SavedData().general.autoSigninGoogle);
		Assert.True(Shows("GPGSignIn"));
		Assert.False(Shows("GPGSignAcheivements"));
		// Called while signed out only to check that it throws nothing.
		Opening.OnMainGPGAcheivementsButtonPressed();
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void EscapeAsksAreYouSureAndQuitsOnYesOnly()
	{
		Saved(data => { });
		Boot();

		// On the menu, Escape opens the are-you-sure popup.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(1f);
		Assert.True(Game.popupsManager.RUSureExitPopupOpen);
		string[] printed = Printed(() =>
		{
			// No closes the popup, and no Quit line is printed.
			Popup<RUSureQuitMessageCanvasScript>().OnUINoButtonPressed();
			EngineHost.Run(1f);
		});
		Assert.False(Game.popupsManager.RUSureExitPopupOpen);
		Assert.DoesNotContain("Quit", printed);

		Opening.OnUIAboutPressed(); // behind the curtain, Escape goes back
		EngineHost.Run(1.2f);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(1.2f);
		Assert.True(Shows("OpeningCanvas"));
		Assert.False(Game.popupsManager.RUSureExitPopupOpen);

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(1f);
		// From the menu again, Escape asks once more, and only Yes prints Quit.
		printed = Printed(() =>
		{
			Popup<RUSureQuitMessageCanvasScript>().OnUIYesButtonPressed();
			EngineHost.Run(1f);
		});
		Assert.Contains("Quit", printed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DevSettingsOpenOnTheFifthPressWhenTheSavedDataAllowsScreenSelectionAndJumpToTheirScreen()
	{
		Boot();
		// With a default save, five presses do not open the panel.
		for (int i = 0; i < 5; i++)
		{
			Opening.OnUIShowSettings();
		}
		Assert.False(Shows("SettingsPanel"));

		EngineHost.Reset();
		Saved(data => data.general.allowScreenSelection = true);
		Boot();
		// With screen selection allowed, the panel opens on the fifth press exactly, not on the
		// fourth.
		for (int i = 0; i < 4; i++)
		{
			Opening.OnUIShowSettings();
		}
		Assert.False(Shows("SettingsPanel"));
		Opening.OnUIShowSettings();
		Assert.True(Shows("SettingsPanel"));
		// SettingsButton1 jumps to index 2, Screen1, once its scene has loaded.
		EngineHost.Click(GameObject.Find("SettingsButton1"));
		EngineHost.Run(4f);
		Assert.Equal(2, Screens.currentScreen);
		Assert.Empty(EngineHost.Exceptions);
	}
}
