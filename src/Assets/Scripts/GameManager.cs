/*
 * Keeps the game's progress in memory as one nested state object per screen, plus a set of popup
 * flags, all held by the GameManager singleton. It also moves player data between a PlayerDataVO
 * and local storage. Each state class sets its start values in field initializers and has a Clear
 * method that resets its flags, and ClearAllStates calls Clear on each screen state field to start
 * over. Initialize must run before SaveData or LoadData, because it creates the PlayerDataVO that
 * both of them use, and it loads stored data straight away. Check3CoinsRateUs combines inventory
 * items with a screen 27 flag so the rating prompt is attempted only once until the states are
 * cleared.
 */
using System;using System.Collections.Generic;using System.IO;using UnityEngine;

/// <summary>
/// All screen state objects, the popup flags and the player data live on this one shared instance,
/// which other scripts reach through the Singleton&lt;GameManager&gt; base.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// Tracks which popups are open as independent flags, and nothing here stops several of them
	/// being true at once. ClearAllStates does not touch this object, so it has to be reset through
	/// its own Clear.
	/// </summary>
	public class PopupsManager
	{
		public bool PausePopupOpen = false;
		public bool RateUsPopupOpen = false;
		public bool HintBuyPopupOpen = false;
		public bool PictureHintPopupOpen = false;
		public bool FBSharePopupOpen = false;
		public bool RUSureExitPopupOpen = false;
		public bool PromotionalIAP = false;
		public bool ToBeContinuesPopupOpen = false;
		public bool PCTmpEndGamePopupOpen = false;
		public bool PrivacyPolicyPopupOpen = false;
		public bool NewGameQuestionPopupOpen = false;

		/// <summary>
		/// Sets every popup flag back to false, which is the same state as a newly constructed
		/// instance.
		/// </summary>
		public void Clear()
		{		
			PausePopupOpen = false;
			RateUsPopupOpen = false;
			HintBuyPopupOpen = false;
			PictureHintPopupOpen = false;
			FBSharePopupOpen = false;
			RUSureExitPopupOpen = false;
			PromotionalIAP = false;
			ToBeContinuesPopupOpen = false;
			PCTmpEndGamePopupOpen = false;
			PrivacyPolicyPopupOpen = false;
			NewGameQuestionPopupOpen = false;


		}
	}

	/// <summary>
	/// Screen 5 progress flags for the machine, the picture and the mini-games. Each Clear call
	/// sets FirstTimeOnScreen to true and every other flag here to false.
	/// </summary>
	public class Screen5State
	{
		public bool PlayedPuzzleGame = false;
		public bool WonPictureGame = false;
		public bool PicIsDown = false;

        public bool FireIsActivatedInMachine = false;
        public bool LoveIsActivatedInMachine = false;
        public bool FireCupIsReadyInMachine = false;
        public bool LoveCupIsReadyInMachine = false;
        public bool FirstTimeOnScreen = false;
        public bool TookPepperFromMachine = false;
        public bool TookPepper2 = false;
          public bool TookWorm = false;
          public bool WonFlyGame = false;
          public bool TookLight = false;
          public bool ClickedOnPicture = false;
          public bool ClickedOnPictureBack = false;

		public void Clear()
		{		
			PlayedPuzzleGame = false;
			WonPictureGame = false;
			PicIsDown = false;

			FireIsActivatedInMachine = false;
			LoveIsActivatedInMachine = false;
			FireCupIsReadyInMachine = false;
			LoveCupIsReadyInMachine = false;
			FirstTimeOnScreen = true;
            TookPepperFromMachine = false;
            TookPepper2 = false;
            TookWorm = false;
            WonFlyGame = false;
            TookLight = false;
            ClickedOnPicture = false;
            ClickedOnPictureBack = false;
		}
	}

	public class Screen6State
	{
		/// <summary>
		/// Starts true and Clear sets it back to true, so it reads true both on a new object and
		/// after a reset.
		/// </summary>
		public bool FirstTimeOnRoom = true;
		public bool TookBirdHead = false;
    	public bool LightWasOpen = false;
    	public bool PutLightBolb  = false;
    	public bool HeadOnFan = false;
    	public bool BirdHeadOnFloor = false;
    	public bool PenIsDown = false;
    	public bool FlyIsOut = false;
    	public bool LeafIsDown = false;
    	public bool CandyIsDown = false;
    	public bool pineapple_in_love = false;
    	public bool UsedFireCupOnPig = false;
    	public bool WormUsedOnBunny = false;
    	public bool UsedFanForFirstTime = false;
		/// <summary>
		/// One of the two flags in this class that start true (the other is FirstTimeOnRoom). Clear
		/// restores it to true rather than false, matching its initializer.
		/// </summary>
		public bool CarrotHoldingPen = true;
		public bool partyIsOn = false;
		public bool TookLeaf = false;
		public bool TookCandy = false;

		public void Clear()
		{		
    		FirstTimeOnRoom = true;
    		TookBirdHead = false;
    		LightWasOpen = false;
    		PutLightBolb  = false;
    		HeadOnFan = false;
    		BirdHeadOnFloor = false;
    		PenIsDown = false;
    		FlyIsOut = false;
    		LeafIsDown = false;
    		CandyIsDown = false;
    		pineapple_in_love = false;
    		UsedFireCupOnPig = false;
    		WormUsedOnBunny = false;
    		UsedFanForFirstTime = false;
    		CarrotHoldingPen = true;
    		partyIsOn = false;
    		TookLeaf = false;
			TookCandy = false;
		}
	}

	public class Screen7State
	{
		public bool FirstTimeOnScreen = true;
		public bool IsLeftDoorOpen = false;
		public bool AlreadyGaveToiletPaper = false;
    	public bool AlreadyGotScrewDriver = false;
    	public bool GotWheel = false;

		public void Clear()
		{		
			FirstTimeOnScreen = true;
			IsLeftDoorOpen = false;
			AlreadyGaveToiletPaper = false;
		    AlreadyGotScrewDriver = false;
		    GotWheel = false;
		}
	}

	/// <summary>
	/// Clear sets the three world flags to false and FirstTimeOnScreen to true, the same values as
	/// the initializers, so a cleared object matches a new one.
	/// </summary>
	public class Screen8State
	{
		public bool FirstTimeOnScreen = true;
    	public bool WaterIsOpen = false;
    	public bool HatchIsOpen = false;
    	public bool InPipe = false;

		public void Clear()
		{		
			WaterIsOpen = false;
	    	HatchIsOpen = false;
	    	InPipe = false;
	    	FirstTimeOnScreen = true;
		}
	}

	public class Screen9State
	{
		public bool FirstTimeOnScreen = true;
		public bool TookToiletPaper = false;
		/// <summary>
		/// Records the side the player came in from. Left is both the start value and what Clear
		/// restores.
		/// </summary>
		public EnterFromEnum EnterFrom = EnterFromEnum.Left;

		public void Clear()
		{		
			TookToiletPaper = false;
	    	FirstTimeOnScreen = true;
	    	EnterFrom = EnterFromEnum.Left;
		}

		/// <summary>
		/// Each screen nests its own EnterFromEnum, so Screen9State.EnterFromEnum.Left and another
		/// screen's Left are distinct types and cannot be assigned to each other without a cast.
		/// </summary>
		public enum EnterFromEnum
		{
			Left,
			Top,
			Right
		}
	}

	public class Screen10State
	{
		public bool FirstTimeOnScreen = true;
		/// <summary>
		/// Needs an explicit initializer because Bottom is the second member, with value 1. Without
		/// it the field would start at Left (0) and differ from what Clear sets.
		/// </summary>
		public EnterFromEnum EnterFrom = EnterFromEnum.Bottom;

		public void Clear()
		{		
	    	FirstTimeOnScreen = true;
	    	EnterFrom = EnterFromEnum.Bottom;
		}

		public enum EnterFromEnum
		{
			Left,
			Bottom,
			Right
		}
	}

	public class Screen11State
	{
		public bool FirstTimeOnScreen = true;
    	public bool WheelInGate = false;
    	public bool AlreadyPlayedOneGameAtLeast = false;

		public void Clear()
		{		
	    	FirstTimeOnScreen = true;
	    	WheelInGate = false;
	    	AlreadyPlayedOneGameAtLeast = false;
		}
	}

	public class Screen12State
	{
		public bool FirstTimeOnScreen = true;
		/// <summary>
		/// Has no initializer, so the field starts at the enum's zero value, Left, which is also
		/// what Clear assigns. Moving another member to the top of EnterFromEnum would change the
		/// start value but not the value Clear sets.
		/// </summary>
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	FirstTimeOnScreen = true;
	    	EnterFrom = EnterFromEnum.Left;
		}

		public enum EnterFromEnum
		{
			Left,
			Top,
			Right
		}
	}

	public class Screen13State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Left;
		}

		public enum EnterFromEnum
		{
			Left,
			TopLeft,
		}
	}


	public class Screen14State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Left;
		}

		public enum EnterFromEnum
		{
			Left,
			BottomLeft,
		}
	}

	public class Screen15State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Left;
		}

		public enum EnterFromEnum
		{
			Left,
			Right,
			Bottom
		}
	}

	public class Screen16State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Left;
		}

		public enum EnterFromEnum
		{
			Left,
			Top,
			Right
		}
	}


	public class Screen19State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Left;
		}

		public enum EnterFromEnum
		{
			Left,
			Bottom,
			Right
		}
	}

	public class Screen20State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Left;
		}

		public enum EnterFromEnum
		{
			Left,
			Right
		}
	}

	public class Screen21State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Left;
		}

		public enum EnterFromEnum
		{
			Left,
			Bottom
		}
	}

	public class Screen22State
	{
		/// <summary>
		/// Starts at Top only because Top is member 0 of this enum; Clear sets Top explicitly.
		/// </summary>
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Top;
		}

		public enum EnterFromEnum
		{
			Top,
			Bottom
		}
	}

	public class Screen23State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Top;
		}

		public enum EnterFromEnum
		{
			Top,
			Bottom
		}
	}

	public class Screen24State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Top;
		}

		public enum EnterFromEnum
		{
			Top,
			Left
		}
	}

	public class Screen25State
	{
		public EnterFromEnum EnterFrom;

		public void Clear()
		{		
	    	EnterFrom = EnterFromEnum.Left;
		}

		public enum EnterFromEnum
		{
			Left,
			Right
		}
	}

	public class Screen26State
	{
		public bool firstTimeOnScreen = true;


		public void Clear()
		{		
			firstTimeOnScreen = true;
		}
	}	

	public class Screen27State
	{
		public bool firstTimeOnScreen = true;
		public bool sawOwlTurned = false;
		/// <summary>
		/// Owl position as one of three states; it starts as Regular and Clear resets it to
		/// Regular.
		/// </summary>
		public OwlStateEnum owlState = OwlStateEnum.Regular;
		/// <summary>
		/// Guard read and set by Check3CoinsRateUs: once it is true, the three-coin rating prompt
		/// is not attempted again until Clear sets it back to false.
		/// </summary>
		public bool showedRateUsOn3Coins = false;

		public enum OwlStateEnum
		{
			Regular,
			Turned,
			OnGround
		}

		public void Clear()
		{		
			sawOwlTurned = false;
			firstTimeOnScreen = true;
			owlState = OwlStateEnum.Regular;
			showedRateUsOn3Coins = false;
		}
	}	

	public class Screen28State
	{
		public bool FirstTimeOnScreen = true;
		public bool tookString = false;
		public bool stringInPlace = false;
		public bool owlOnSwing = false;
		public bool tookSpoon = false;
		public bool tvWasOn = false;
		public EnterFromEnum EnterFrom = EnterFromEnum.Right;

		public enum EnterFromEnum
		{
			Left,
			Right,
		}

		public void Clear()
		{		
			FirstTimeOnScreen = true;
			tookString = false;
			stringInPlace = false;
			owlOnSwing = false;
			tookSpoon = false;
			tvWasOn = false;
			EnterFrom = EnterFromEnum.Right;
		}
	}

	/// <summary>
	/// Combines entry side with mini-game progress. Clear resets the tree game to level 0 and not
	/// won, and sets entry back to Right, which needs its initializer because Right is member 1.
	/// </summary>
	public class Screen29State 
	{
		public bool FirstTimeOnScreen = true;
		public EnterFromEnum EnterFrom = EnterFromEnum.Right;

		public int treeGameLevel = 0;
		public bool wonTreeGame = false;

		public enum EnterFromEnum
		{
			Left,
			Right,
		}

		public void Clear()
		{		
			FirstTimeOnScreen = true;
			treeGameLevel = 0;
			wonTreeGame = false;
			EnterFrom = EnterFromEnum.Right;
		}

	}

	public class Screen30State 
	{
		public bool FirstTimeOnScreen = true;
		public EnterFromEnum EnterFrom = EnterFromEnum.Right;

		public bool tookRemote = false;
		public bool remoteOnFloor = false;

		public enum EnterFromEnum
		{
			Left,
			Right,
		}

		public void Clear()
		{		
			FirstTimeOnScreen = true;
			EnterFrom = EnterFromEnum.Right;
			tookRemote = false;
			remoteOnFloor = false;
		}
	}

	public class Screen31State 
	{
		public EnterFromEnum EnterFrom = EnterFromEnum.Right;

		public bool tookCoin = false;
		public bool tookCoin2 = false;
		public bool tookScissors = false;

		public enum EnterFromEnum
		{
			Left,
			Right,
		}

		public void Clear()
		{		
			EnterFrom = EnterFromEnum.Right;
			tookCoin = false;
			tookCoin2 = false;
			tookScissors = false;
		}
	}

	public class Screen32State 
	{
		public bool firstTimeOnScreen = true;
		public bool bossHaveCoins = false;

		public void Clear()
		{		
			firstTimeOnScreen = true;
			bossHaveCoins = false;
		}
	}

	public class Screen35State 
	{
		public bool firstTimeOnScreen = true;
		public EnterFromEnum enterFrom;

		public bool tookCable = false;
		public bool cableIsConnected = false;

		public bool fishermanIsStuck = false;
		public int fishTVCount = 1;
		public bool wonTVGame = false;

		public enum EnterFromEnum
		{
			Top,
			Left,
			Bottom,
		}

		public void Clear()
		{		
			enterFrom = EnterFromEnum.Top;
			firstTimeOnScreen = true;
			tookCable = false;
			cableIsConnected = false;
			fishermanIsStuck = false;
			fishTVCount = 1;
			wonTVGame = false;
		}
	}

	public class Screen36State 
	{
		public bool firstTimeOnScreen = true;
		public EnterFromEnum enterFrom = EnterFromEnum.Right;

		public int numOfFishInTank = 1;
		public bool cableIsConnected = false;
		public bool wonSimonGame = false;
		/// <summary>
		/// Three-element array that starts as {1,1,1}. Clear assigns a new array instead of
		/// overwriting the elements, so any code that kept a reference to the previous array still
		/// sees the old values after a reset.
		/// </summary>
		public int[] fishTankIndex = {1,1,1};
		public bool tookEye = false;
		public bool tookWorm = false;
		public bool sharkReplacedTV = false;
		public bool eyeOnFloor = false;
		public bool crabEyeFellDown = false;
		public bool cassetteInVCR = false;

		public enum EnterFromEnum
		{
			Left,
			Right,
		}

		public void Clear()
		{		
			enterFrom = EnterFromEnum.Right;
			firstTimeOnScreen = true;
			cableIsConnected = false;
			wonSimonGame = false;
			tookEye = false;
			tookWorm = false;
			sharkReplacedTV = false;
			eyeOnFloor = false;
			crabEyeFellDown = false;
			cassetteInVCR = false;
			numOfFishInTank = 1;
			fishTankIndex = new int[]{1,1,1};
		}
	}

	public class Screen37State 
	{
		public bool firstTimeOnScreen = true;
		public EnterFromEnum enterFrom;

		public bool cableIsConnected = false;
		/// <summary>
		/// Starts at -1 rather than 0, and Clear restores -1, so code that uses it directly as an
		/// array index would throw until it is set to a real position.
		/// </summary>
		public int antennaIndex = -1;
		/// <summary>
		/// Starts true, unlike most flags here, and Clear keeps that start value.
		/// </summary>
		public bool fishermanInWater = true;
		public bool tookMask = false;
		public bool usedHoleWithEye = false;

		public enum EnterFromEnum
		{
			Right,
			EyePipe,
		}

		public void Clear()
		{		
			enterFrom = EnterFromEnum.Right;
			firstTimeOnScreen = true;
			cableIsConnected = false;
			antennaIndex = -1;
			fishermanInWater = true;
			tookMask = false;
			usedHoleWithEye = false;
		}
	}

	public class Screen38State 
	{
		public bool firstTimeOnScreen = true;
		public EnterFromEnum enterFrom;

		public bool tookTape = false;
		public bool anchorHooked = false;
		public bool fishOnHook = false;
		public bool fishGone = false;
		public bool wonTVGame = false;
		public bool anchorHooked_ForHints = false;
		/// <summary>
		/// Where the TV is, as one of three states; it starts as Floating and Clear resets it to
		/// Floating.
		/// </summary>
		public TVStateEnum TVState = TVStateEnum.Floating;

		public enum EnterFromEnum
		{
			Top,
			Cave,
		}

		public enum TVStateEnum
		{
			Floating,
			OnFloor,
			OnButton
		}

		public void Clear()
		{		
			enterFrom = EnterFromEnum.Top;
			firstTimeOnScreen = true;
			tookTape = false;
			anchorHooked = false;
			fishOnHook = false;
			fishGone = false;
			wonTVGame = false;
			anchorHooked_ForHints = false;
			TVState = TVStateEnum.Floating;
		}
	}

	public class Screen39State 
	{
		public bool firstTimeOnScreen = true;

		public bool tookGuitar = false;
		public bool leftLightIsOn = false;
		public bool needToShowEyeEntrence = false;
		public bool allLightsAreOn = false;
		public bool cableOnGuitar = false;
		public bool guitarIsUp = false;

		public void Clear()
		{		
			firstTimeOnScreen = true;
			tookGuitar = false;
			leftLightIsOn = false;
			needToShowEyeEntrence = false;
			allLightsAreOn = false;
			cableOnGuitar = false;
			guitarIsUp = false;
		}
	}

	public class Screen40State
	{
		public bool firstTimeOnScreen = true;

		public bool birdGameWon = false;
		public int currentLevel = 0;

		public void Clear()
		{		
			firstTimeOnScreen = true;
			birdGameWon = false;
			currentLevel = 0;
		}
	}

	public class Screen41State
	{
		/// <summary>
		/// Level counter for the numbers game; Clear sets it back to 0 together with the won flag
		/// and the battery flag.
		/// </summary>
		public int currenLevel = 0;
		public bool numbersGameWon = false;
		public bool baterryIsIn = false;

		public void Clear()
		{		
			currenLevel = 0;
			numbersGameWon = false;
			baterryIsIn = false;
		}
	}

	public class Screen43State
	{
		public EnterFromEnum enterFrom;
		public bool horseIsClosed = false;
		public bool elephantGotHit = false;
		public bool batteryOnFloor = false;
		public bool poolDoorOpen = false;
		public bool keyIsOut = false;
		public bool heroRodeoAtLeastOnce = false;
		public enum EnterFromEnum
		{
			Right,
			NumbersGame,
		}

		public void Clear()
		{		
			enterFrom = EnterFromEnum.Right;
			horseIsClosed = false;
			elephantGotHit = false;
			batteryOnFloor = false;
			poolDoorOpen = false;
			keyIsOut = false;
			heroRodeoAtLeastOnce = false;
		}
	}

	public class Screen44State
	{
		public EnterFromEnum enterFrom;
		public bool firstTimeOnScreen = true;
		public bool isBirdBlown = false;
		/// <summary>
		/// stickOnFloor and ballInSkull start true, and Clear restores both to true.
		/// </summary>
		public bool stickOnFloor = true;
		public bool coverOnFloor = false;
		public bool elephantOnScreen = false;
		public bool areGuysFighting = false;
		public bool caringElephant = false;
		public bool flowerisOut = false;
		public int armadilLayer = 0;
		public int giraffelLayer = 0;
		public bool pipeIsOut = false;
		public bool pipeIsConnected = false;
		public bool ballInSkull = true;
		public bool cashMachineCodeOk = false;
		public bool pipeWasInMouthAtLeastOnce = false;


		public enum EnterFromEnum
		{
			/// <summary>
			/// RightTraffic1 is member 0, so an enterFrom field with no initializer starts here,
			/// which matches what Clear sets.
			/// </summary>
			RightTraffic1,
			RightTraffic2,
			RightLimo,
			Left,
			BirdGame,
		}

		public void Clear()
		{		
			enterFrom = EnterFromEnum.RightTraffic1;
			isBirdBlown = false;
			firstTimeOnScreen = true;
			stickOnFloor = true;
			coverOnFloor = false;
			elephantOnScreen = false;
			areGuysFighting = false;
			caringElephant = false;
			flowerisOut = false;
			pipeIsOut = false;
			pipeIsConnected = false;
			ballInSkull = true;
			cashMachineCodeOk = false;
			pipeWasInMouthAtLeastOnce = false;
		}
	}

	public class Screen45State
	{
		public EnterFromEnum enterFrom;
		public bool firstTimeOnScreen = true;
		public bool cactusDrunk = false;
		public bool cactus1Sleeping = false;
		public bool tookCactusFromCactus = false;
		public bool cactusBall1OnFloor = false;
		public bool cactusBall2OnFloor = false;
		public bool cactus2HasFallen = false;
		public bool solvedBossFunnyTest = false;
		public bool solvedBossStrengthTest = false;
		public bool solvedBossBrainTest = false;
		public bool talkedWithBosAboutStrongRiddle = false;


		public enum EnterFromEnum
		{
			Right,
			RightWithBirdInflated,
			BrainTest
		}

		public void Clear()
		{		
			enterFrom = EnterFromEnum.Right;
			firstTimeOnScreen = true;
			cactusDrunk = false;
			cactus1Sleeping = false;
			tookCactusFromCactus = false;
			cactusBall1OnFloor = false;
			cactusBall2OnFloor = false;
			cactus2HasFallen = false;
			solvedBossFunnyTest = false;
			solvedBossStrengthTest = false;
			solvedBossBrainTest = false;
			talkedWithBosAboutStrongRiddle = false;
		}
	}

	public class Screen46State
	{
		/// <summary>
		/// elephentInScreen and birdOnPole start true, and Clear restores both.
		/// </summary>
		public bool elephentInScreen = true;
		public bool stickInPool = false;
		public bool birdOnPole = true;
		public bool tookWheel = false;

		public void Clear()
		{		
			elephentInScreen = true;
			stickInPool = false;
			birdOnPole = true;
			tookWheel = false;
		}
	}

	public class Screen47State
	{
		public bool ballOnCar = true;
		public bool tookBottle = false;
		/// <summary>
		/// ballOnCar and firstTalkWithGiraffe start true; Clear restores them while the won and
		/// taken flags go back to false.
		/// </summary>
		public bool firstTalkWithGiraffe = true;
		public bool wonMemoryGame = false;
		public bool monkeyBalloonHasBalloon = false;
		public bool monkeyGotMoney = false;
		public bool wonMonkeyGame = false;
		public bool tookWheel = false;

		public void Clear()
		{		
			ballOnCar = true;
			tookBottle = false;
			firstTalkWithGiraffe = true;
			wonMemoryGame = false;
			monkeyBalloonHasBalloon = false;
			monkeyGotMoney = false;
			wonMonkeyGame = false;
			tookWheel = false;
		}

	}


	/// <summary>
	/// Created only in Initialize. Until then playerData returns null, SaveData would throw on the
	/// null reference, and so would LoadData once it finds stored text.
	/// </summary>
	private PlayerDataVO mPlayerData;

	/// <summary>
	/// These objects are created along with the GameManager and are never reassigned in this class.
	/// Resets go through each object's Clear, so references that other scripts hold stay valid.
	/// </summary>
	public PopupsManager popupsManager = new PopupsManager();
	public Screen5State screen5State = new Screen5State();
	public Screen6State screen6State = new Screen6State();
	public Screen7State screen7State = new Screen7State();
	public Screen8State screen8State = new Screen8State();
	public Screen9State screen9State = new Screen9State();
	public Screen10State screen10State = new Screen10State();
	public Screen11State screen11State = new Screen11State();
	public Screen12State screen12State = new Screen12State();
	public Screen13State screen13State = new Screen13State();
	public Screen14State screen14State = new Screen14State();
	public Screen15State screen15State = new Screen15State();
	public Screen16State screen16State = new Screen16State();
	public Screen19State screen19State = new Screen19State();
	public Screen20State screen20State = new Screen20State();
	public Screen21State screen21State = new Screen21State();
	public Screen22State screen22State = new Screen22State();
	public Screen23State screen23State = new Screen23State();
	public Screen24State screen24State = new Screen24State();
	public Screen25State screen25State = new Screen25State();
	public Screen26State screen26State = new Screen26State();
	public Screen27State screen27State = new Screen27State();
	public Screen28State screen28State = new Screen28State();
	public Screen29State screen29State = new Screen29State();
	public Screen30State screen30State = new Screen30State();
	public Screen31State screen31State = new Screen31State();
	public Screen32State screen32State = new Screen32State();
	public Screen35State screen35State = new Screen35State();
	public Screen36State screen36State = new Screen36State();
	public Screen37State screen37State = new Screen37State();
	public Screen38State screen38State = new Screen38State();
	public Screen39State screen39State = new Screen39State();
	public Screen40State screen40State = new Screen40State();
	public Screen41State screen41State = new Screen41State();
	public Screen43State screen43State = new Screen43State();
	public Screen44State screen44State = new Screen44State();
	public Screen45State screen45State = new Screen45State();
	public Screen46State screen46State = new Screen46State();
	public Screen47State screen47State = new Screen47State();

	/// <summary>
	/// Public timer value that this class only declares; ClearAllStates does not reset it.
	/// </summary>
	public float screenTimeCounter = 0;

    /// <summary>
    /// Protected, so code outside this class and its subclasses cannot call new GameManager().
    /// </summary>
    protected GameManager()  
    {
    }

	/// <summary>
	/// Resets progress for a new game by calling Clear on each screen state. popupsManager,
	/// screenTimeCounter and the player data are left as they are, and nothing is saved.
	/// </summary>
	public void ClearAllStates()
	{
		screen5State.Clear();
		screen6State.Clear();
		screen7State.Clear();
		screen8State.Clear();
		screen9State.Clear();
		screen10State.Clear();
		screen11State.Clear();
		screen12State.Clear();
		screen13State.Clear();
		screen14State.Clear();
		screen15State.Clear();
		screen16State.Clear();
		screen19State.Clear();
		screen20State.Clear();
		screen21State.Clear();
		screen22State.Clear();
		screen23State.Clear();
		screen24State.Clear();
		screen25State.Clear();
		screen26State.Clear();
		screen27State.Clear();
		screen28State.Clear();
		screen29State.Clear();
		screen30State.Clear();
		screen31State.Clear();
		screen32State.Clear();
		screen35State.Clear();
		screen36State.Clear();
		screen37State.Clear();
		screen38State.Clear();
		screen39State.Clear();
		screen40State.Clear();
		screen41State.Clear();
		screen43State.Clear();
		screen44State.Clear();
		screen45State.Clear();
		screen46State.Clear();
		screen47State.Clear();
	}

    /// <summary>
    /// Order matters: the PlayerDataVO must exist before LoadData fills it. Calling Initialize
    /// again replaces it with a fresh object and reloads, which drops any unsaved changes.
    /// </summary>
    public void Initialize()
    {
		mPlayerData = new PlayerDataVO();
		LoadData();
		// Keeps the device display from dimming or sleeping while the game runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// Read-only access to the player data. It returns null before Initialize; afterwards it
	/// returns the same object that SaveData serializes.
	/// </summary>
	public PlayerDataVO playerData
	{
		get { return mPlayerData; }
	}

	/// <summary>
	/// Serializes only the PlayerDataVO; none of the screen state objects are part of what is
	/// written here.
	/// </summary>
	public void SaveData()
	{
		Debug.Log("Saving data");
		string playerData = mPlayerData.ConvertToXMLStr();
		// The stored format is whatever ConvertToXMLStr produces, and LoadData passes that same
		// text back to LoadFromString, so the two methods must stay in step.
		LocalStorage.SavePlayerData(playerData);
	}

	/// <summary>
	/// Reads the stored string and fills the existing PlayerDataVO in place. An empty string leaves
	/// the fresh defaults and raises no event; any non-empty text is loaded and then
	/// event_dataIsLoaded is triggered with null data.
	/// </summary>
	public void LoadData()
	{
		Debug.Log("Loading data");
		string playerData = LocalStorage.LoadPlayerData();
		
		if(playerData.Length > 0)
		{
			mPlayerData.LoadFromString(playerData);
			// Raised after LoadFromString so that listeners see the values that were just loaded.
			EventManagerScript.Instance.TriggerEvent("event_dataIsLoaded", null);
		}
	}

	/// <summary>
	/// Tries the rating prompt once, when the player holds all three coins. The flag is set after
	/// the call whether or not the dialog actually appears, and because the flag lives in
	/// screen27State, ClearAllStates makes the check possible again. For example, holding both S31
	/// coins but not S27_Coin does nothing, and the next call checks again.
	/// </summary>
	public void Check3CoinsRateUs()
	{
		if(!screen27State.showedRateUsOn3Coins)
		{
			// All three HaveItem checks must pass, and && stops at the first missing coin.
			if(ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S27_Coin) && ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Coin) && ItemsManager.Instance.HaveItem(ItemsManager.GAME_ITEMS.S31_Coin2))
			{
				RateUsCanvasScript.ShowRateUsDialogIfNeeded();
				screen27State.showedRateUsOn3Coins = true;
			}
		}
	}
}
