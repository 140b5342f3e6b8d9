/*
 * Holds a player's saved state as six nested groups of public fields, and converts it to and from
 * an encrypted XML string. The constructor gives each group its defaults. LoadFromString decrypts
 * and parses a string, then overwrites fields from the matching elements; newer elements are read
 * only when the stored dbVersion is high enough. ConvertToXMLStr writes every field under the
 * current version and encrypts the result with the same key. MarkFlowWithCheck records one-time
 * events in a flat bool array owned by General, indexed by screen and event.
 */
using UnityEngine;
using System;
using System.Xml;

public class PlayerDataVO
{
	#region Enum & Structs
		
	//================================
	public class General
	{
		/// <summary>
		/// Sizes the flag array from the outer static constants, 75 * 40 = 3000 slots, all starting
		/// false. It also draws ABNumber with Unity's integer Random.Range, whose upper bound is
		/// exclusive, so the value is 1, 2, 3 or 4.
		/// </summary>
		public General()
		{
			firstTimeFlowEncounterMark = new bool[MAX_LEVELS * ELEMENTS_PER_LEVEL];
			for (int k = 0; k < firstTimeFlowEncounterMark.Length; k++)
			{
				firstTimeFlowEncounterMark[k] = false;
			}
			// A fresh value is drawn only for a new object; a successful load replaces it with the
			// stored number.
			ABNumber = UnityEngine.Random.Range(1, 5);
		    // Stays empty until LoadFromString reads a save of dbVersion 2 or later, which assigns
		    // the stored element text.
		    AdvertisingId = string.Empty;
		}

	    public bool isFirstTime = true;
	    public bool mSoundsEnabled = true;
	    public int ABNumber;
        public int lastScreenPlayed = 0;
	    public float totalGameTimePlayed = 0;
        public bool fbMinTimeEventSent = false;
	    public float soundsVolume = 1;
	    public float musicVolume = 1;
		/// <summary>
		/// Flat layout with ELEMENTS_PER_LEVEL slots per screen: the slot for (screen, event) is
		/// screen * 40 + event, so screen 3, event 7 is slot 127.
		/// </summary>
		public bool[] firstTimeFlowEncounterMark;
	    public bool usedSettingsRope = false;
	    public int numOfRewardedVideoWatched = 0;
	    public bool privacyPolicyAgreed = false;
	    public bool playerFinishedPart1 = false;
	    public bool playerFinishedPart2 = false;
	    public bool musicEnabled = true;
	    public bool autoSigninGoogle = true;
	    public bool userIsAThief = false;
	    public string FBUserIdToken = string.Empty;
	    public string AdvertisingId;
	    public bool hintTutorialShowed = false;
        public bool allowScreenSelection = false;

        /// <summary>
        /// Reads and writes the same storage as mSoundsEnabled, which is the name used for the
        /// saved element.
        /// </summary>
        public bool soundsEnabled
	    {
	        get { return mSoundsEnabled; }
	        set { mSoundsEnabled = value; }
	    }
	}

	public class Payment
	{
		public bool part2Open = false;
		public bool part3Open = false;
		/// <summary>
		/// Both hint counters start at 1 for a new player and are read from every save version.
		/// </summary>
		public int bHintCount = 1;
		public int picHintCount = 1;
		public bool markDiscountOnChapter2 = false;
		public bool markDiscountOnChapter3 = false;
	}

	//================================
	public class RateUs
	{	
		public bool doNotShowAgain = false;
	    /// <summary>
	    /// Defaults to false; it is read only from saves of dbVersion 3 or later.
	    /// </summary>
	    public bool disableIOS11Review;
	}
	public class BlockUser
	{	
		public bool blockUser = false;
		public string blockMessage = "";
	}
	//================================
	public class Configuration
	{	
	    /// <summary>
	    /// Values are powers of two so they can be combined as bits in the int field
	    /// interstitialsMap.
	    /// </summary>
	    [Flags]
	    public enum InterstitialsMapEnum
	    {
	        None = 0,
	        FocusScreen = 1,
	        BossScreen = 2,
	        RiddleScreen = 4
	    }

		public bool showSelfieCamera = false;
		public bool allowGOW = true;
	    public bool allowKochava = true;
        public bool showAmazonShop = false;
	    public bool showInterstitials = true;
	    /// <summary>
	    /// 255 sets all of the low eight bits, so every screen bit in InterstitialsMapEnum is on;
	    /// for example, 255 &amp; 2 = 2, which marks BossScreen as set. The value is read only from
	    /// saves of dbVersion 10 or later.
	    /// </summary>
	    public int interstitialsMap = 255;
        public bool fbAnalyticsEnabled = true;
		public float fbAnalyticsEnabledDelay = 3;
	    public int simonGameNumOfLevels = 8;
	    public int focusTimeSec = 60;
        public float desertMemoryGameDelay = 5;
	}

	/// <summary>
	/// Checkpoint flags for two screens; LoadFromString reads this group only from saves of
	/// dbVersion 8 or later.
	/// </summary>
	public class SavingPointsInfo
	{
	    public bool screen35CableIsConnected = false;
	    public bool screen35WonMemoryGame = false;
	    public bool screen35TookCable = false;

	    public bool screen36CableIsConnected = false;
        public bool screen36WonSimonGame = false;
    }

	#endregion

	#region public varaibles
    //================================
    public General general;
	public Payment payment;
	public RateUs rateUs;
	public BlockUser blockUser;
    public Configuration configuration;
	public SavingPointsInfo savingPointInfo;
	#endregion

	#region private variables
	/// <summary>
	/// Together these size and index General.firstTimeFlowEncounterMark and bound
	/// MarkFlowWithCheck. They are static, so they are initialised before any General constructor
	/// reads them.
	/// </summary>
	private static int ELEMENTS_PER_LEVEL  = 40;
	private static int MAX_LEVELS = 75;
	#endregion

	//================================
    public PlayerDataVO()
    {
		// Every group is created here, so every field holds a default before LoadFromString
		// overwrites only the elements that the save version provides.
		general = new General();
		payment = new Payment();
		rateUs = new RateUs();
		blockUser = new BlockUser(); 
        configuration = new Configuration();
		savingPointInfo = new SavingPointsInfo();
    }

	//================================ 
    public void LoadFromString(string XMLStrEnc)
    {
		// Any exception from decrypting, parsing or looking up an element lands in the catch below
		// and is not rethrown. Fields assigned before the failure keep their loaded values, and
		// the rest keep whatever they held before the call.
		try 
		{	
			// decode
			string XMLStr = SimpleAES.DecryptStringAES(XMLStrEnc, AppConfigurationScript.SCREEN_SIZE_MAX);

			// LoadXml throws if the decrypted text is not well-formed XML; that case also ends in
			// the catch.
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(XMLStr);

		    // Starts at 1 and is passed to the helper as the current value. The version read here
		    // decides which of the later elements are looked up.
		    int dbVersion = 1;
			// Lookup pattern used throughout: if the group element is missing, the indexer returns
			// null and the next indexer throws NullReferenceException. If only the child element
			// is missing, null is passed to the helper.
			GeneralUtilsScript.setIntlValue(((XmlElement)xmlDoc["root"]["general"])["dbVersion"], out dbVersion, dbVersion);
			GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["isFirstTime"], out general.isFirstTime, general.isFirstTime);
			GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["mSoundsEnabled"], out general.mSoundsEnabled, general.mSoundsEnabled);
			GeneralUtilsScript.setIntlValue(((XmlElement)xmlDoc["root"]["general"])["lastScreenPlayed"], out general.lastScreenPlayed, general.lastScreenPlayed);
			GeneralUtilsScript.setFloatValue(((XmlElement)xmlDoc["root"]["general"])["totalGameTimePlayed"], out general.totalGameTimePlayed, general.totalGameTimePlayed);
            GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["fbMinTimeEventSent"], out general.fbMinTimeEventSent, general.fbMinTimeEventSent);

			GeneralUtilsScript.setIntlValue(((XmlElement)xmlDoc["root"]["general"])["ABNumber"], out general.ABNumber, general.ABNumber);
			
			// InnerText is read directly, so a missing element throws here. The whole array is
			// replaced, and its length comes from the stored string rather than from MAX_LEVELS *
			// ELEMENTS_PER_LEVEL.
			general.firstTimeFlowEncounterMark = GeneralUtilsScript.stringIntoBoolArray(((XmlElement)xmlDoc["root"]["general"])["firstTimeFlowEncounterMark"].InnerText);
			
			GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["usedSettingsRope"], out general.usedSettingsRope, general.usedSettingsRope);
			GeneralUtilsScript.setIntlValue(((XmlElement)xmlDoc["root"]["general"])["numOfRewardedVideoWatched"], out general.numOfRewardedVideoWatched, general.numOfRewardedVideoWatched);
			GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["privacyPolicyAgreed"], out general.privacyPolicyAgreed, general.privacyPolicyAgreed);
            // Version gates: a save of dbVersion 3 enters this block and the allowScreenSelection
            // block, but skips those for 5, 7, 9 and 11, so those fields keep their defaults.
            if (dbVersion >= 2)
            {
                // Read through InnerText without a helper, so a version-2 save that lacks this
                // element throws into the catch.
                general.AdvertisingId = ((XmlElement)xmlDoc["root"]["general"])["AdvertisingId"].InnerText;
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["playerFinishedPart1"], out general.playerFinishedPart1, general.playerFinishedPart1);
            }
		    // The gates do not need to be in ascending order, because each block reads different
		    // elements.
		    if (dbVersion >= 5)
		    {
		        GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["playerFinishedPart2"], out general.playerFinishedPart2, general.playerFinishedPart2);
		    }
            if (dbVersion >= 3)
            {
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["allowScreenSelection"], out general.allowScreenSelection, general.allowScreenSelection);
            }

			if (dbVersion >= 7)
            {
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["autoSigninGoogle"], out general.autoSigninGoogle, general.autoSigninGoogle);
            }

            if (dbVersion >= 9)
            {
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["userIsAThief"], out general.userIsAThief, general.userIsAThief);
			    // Like AdvertisingId, this is read directly, so a missing element aborts the rest
			    // of the load.
			    general.FBUserIdToken = ((XmlElement)xmlDoc["root"]["general"])["FBUserIdToken"].InnerText;
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["hintTutorialShowed"], out general.hintTutorialShowed, general.hintTutorialShowed);
            }
		    // Audio settings only come from version-11 saves; older saves keep both volumes at 1
		    // and music enabled.
		    if (dbVersion >= 11)
		    {
		        GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["general"])["musicEnabled"], out general.musicEnabled, general.musicEnabled);
		        GeneralUtilsScript.setFloatValue(((XmlElement)xmlDoc["root"]["general"])["soundsVolume"], out general.soundsVolume, general.soundsVolume);
		        GeneralUtilsScript.setFloatValue(((XmlElement)xmlDoc["root"]["general"])["musicVolume"], out general.musicVolume, general.musicVolume);
		    }

			// The payment group is read for every version, so a save without a payment element
			// throws on this line.
			GeneralUtilsScript.setIntlValue(((XmlElement)xmlDoc["root"]["payment"])["bHintCount"], out payment.bHintCount, payment.bHintCount);
			GeneralUtilsScript.setIntlValue(((XmlElement)xmlDoc["root"]["payment"])["picHintCount"], out payment.picHintCount, payment.picHintCount);

			// part2Open is read for every version, while part3Open is read only from version 5,
			// matching the later addition to Payment.
			GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["payment"])["part2Open"], out payment.part2Open, payment.part2Open);
		    if (dbVersion >= 5)
		    {
		        GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["payment"])["part3Open"], out payment.part3Open, payment.part3Open);
		    }
			
			//payment

			GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["rateus"])["doNotShowAgain"], out rateUs.doNotShowAgain, rateUs.doNotShowAgain);
			if (dbVersion >= 3)
			{
			    GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["rateus"])["disableIOS11Review"], out rateUs.disableIOS11Review, rateUs.disableIOS11Review);
			}
			// blockMessage on the next line is read directly, so a save without it throws into the
			// catch.
			GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["block"])["blockUser"], out blockUser.blockUser, blockUser.blockUser);
			blockUser.blockMessage = ((XmlElement)xmlDoc["root"]["block"])["blockMessage"].InnerText;

			GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["configuration"])["showSelfieCamera"], out configuration.showSelfieCamera, configuration.showSelfieCamera);
		    if (dbVersion >= 2)
		    {
		        GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["configuration"])["allowGOW"], out configuration.allowGOW, configuration.allowGOW);
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["configuration"])["showAmazonShop"], out configuration.showAmazonShop, configuration.showAmazonShop);
            }
		    if (dbVersion >= 6)
		    {
		        GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["configuration"])["allowKochava"], out configuration.allowKochava, configuration.allowKochava);
		    }
		    // For example, a version-4 save reads these six configuration values but leaves
		    // allowKochava (version 6) and interstitialsMap (version 10) at their defaults of true
		    // and 255.
		    if (dbVersion >= 4)
		    {
		        GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["configuration"])["fbAnalyticsEnabled"],
		            out configuration.fbAnalyticsEnabled, configuration.fbAnalyticsEnabled);
		        GeneralUtilsScript.setFloatValue(
		            ((XmlElement)xmlDoc["root"]["configuration"])["fbAnalyticsEnabledDelay"],
		            out configuration.fbAnalyticsEnabledDelay, configuration.fbAnalyticsEnabledDelay);
		        GeneralUtilsScript.setIntlValue(((XmlElement)xmlDoc["root"]["configuration"])["simonGameNumOfLevels"],
		            out configuration.simonGameNumOfLevels, configuration.simonGameNumOfLevels);
		        GeneralUtilsScript.setIntlValue(((XmlElement)xmlDoc["root"]["configuration"])["focusTimeSec"],
		            out configuration.focusTimeSec, configuration.focusTimeSec);
		        GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["configuration"])["showInterstitials"],
		            out configuration.showInterstitials, configuration.showInterstitials);
		        GeneralUtilsScript.setFloatValue(
		            ((XmlElement)xmlDoc["root"]["configuration"])["desertMemoryGameDelay"],
		            out configuration.desertMemoryGameDelay, configuration.desertMemoryGameDelay);
		    }

            if (dbVersion >= 10)
            {
                GeneralUtilsScript.setIntlValue(((XmlElement)xmlDoc["root"]["configuration"])["interstitialsMap"], out configuration.interstitialsMap, configuration.interstitialsMap);
            }
			
			//configuration
            if (dbVersion >= 8)
            {
                // Reads the five checkpoint flags under savingPointInfo. The same element names
                // are written at the end of ConvertToXMLStr.
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["savingPointInfo"])["screen35CableIsConnected"], out savingPointInfo.screen35CableIsConnected, savingPointInfo.screen35CableIsConnected);
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["savingPointInfo"])["screen35TookCable"], out savingPointInfo.screen35TookCable, savingPointInfo.screen35TookCable);
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["savingPointInfo"])["screen35WonMemoryGame"], out savingPointInfo.screen35WonMemoryGame, savingPointInfo.screen35WonMemoryGame);

                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["savingPointInfo"])["screen36CableIsConnected"], out savingPointInfo.screen36CableIsConnected, savingPointInfo.screen36CableIsConnected);
                GeneralUtilsScript.setBoolValue(((XmlElement)xmlDoc["root"]["savingPointInfo"])["screen36WonSimonGame"], out savingPointInfo.screen36WonSimonGame, savingPointInfo.screen36WonSimonGame);
            }
		    //savingPointsInfo
		    
			
			Debug.Log("Data loaded");
		} 
		catch (Exception err)
		{
			// The loaded state may be partial here, as explained at the try.
			Debug.LogWarning("Error loading data, using default data ("+err.Message+")");
		}
    }

	//=========================== 
    public string ConvertToXMLStr()
    {
        // Builds a root element with six group elements and writes every field whatever the
        // version. The element names must stay identical to those LoadFromString looks up, because
        // loading finds them by name, not by position.
        XmlDocument xmlDoc = new XmlDocument();
        XmlElement root = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("root"));
        XmlElement generalElement = xmlDoc.CreateElement("general");
		XmlElement paymentElement = xmlDoc.CreateElement("payment");
        XmlElement rateUsElement = xmlDoc.CreateElement("rateus");
        XmlElement block = xmlDoc.CreateElement("block");
        XmlElement config = xmlDoc.CreateElement("configuration");
	    XmlElement savingInfo = xmlDoc.CreateElement("savingPointInfo");

		//GENERAL
	    root.AppendChild(generalElement);
		XmlNode outNode = xmlDoc.CreateNode(XmlNodeType.Element, "dbVersion", string.Empty);
		// Stamps the current DBVersion so a later load opens the matching gates. A new field
		// should be written here, read in LoadFromString behind a check on a new version number,
		// and DBVersion raised to that number.
		outNode.InnerText = AppConfigurationScript.DBVersion.ToString();
		generalElement.AppendChild(outNode);

        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "isFirstTime", string.Empty);
        // bool.ToString produces "True" or "False", which is the text the load helpers receive
        // back.
        outNode.InnerText = general.isFirstTime.ToString();
        generalElement.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "mSoundsEnabled", string.Empty);
        outNode.InnerText = general.mSoundsEnabled.ToString();
        generalElement.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "lastScreenPlayed", string.Empty);
		outNode.InnerText = general.lastScreenPlayed.ToString();
        generalElement.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "totalGameTimePlayed", string.Empty);
		outNode.InnerText = general.totalGameTimePlayed.ToString();
        generalElement.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "fbMinTimeEventSent", string.Empty);
        outNode.InnerText = general.fbMinTimeEventSent.ToString();
        generalElement.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "firstTimeFlowEncounterMark", string.Empty);
		// Converts the flag array to text with the helper whose counterpart, stringIntoBoolArray,
		// rebuilds it on load.
		outNode.InnerText = GeneralUtilsScript.boolArrayIntoString(general.firstTimeFlowEncounterMark);
		generalElement.AppendChild(outNode);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "ABNumber", string.Empty);
		outNode.InnerText = general.ABNumber.ToString();
		generalElement.AppendChild(outNode);

		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "usedSettingsRope", string.Empty);
		outNode.InnerText = general.usedSettingsRope.ToString();
		generalElement.AppendChild(outNode);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "numOfRewardedVideoWatched", string.Empty);
		outNode.InnerText = general.numOfRewardedVideoWatched.ToString();
		generalElement.AppendChild(outNode);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "privacyPolicyAgreed", string.Empty);
		outNode.InnerText = general.privacyPolicyAgreed.ToString();
		generalElement.AppendChild(outNode);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "AdvertisingId", string.Empty);
		// Setting InnerText escapes XML markup characters, so arbitrary identifier or message text
		// stays a single text node.
		outNode.InnerText = general.AdvertisingId;
		generalElement.AppendChild(outNode);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "playerFinishedPart1", string.Empty);
		outNode.InnerText = general.playerFinishedPart1.ToString();
		generalElement.AppendChild(outNode);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "playerFinishedPart2", string.Empty);
		outNode.InnerText = general.playerFinishedPart2.ToString();
		generalElement.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "allowScreenSelection", string.Empty);
        outNode.InnerText = general.allowScreenSelection.ToString();
        generalElement.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "autoSigninGoogle", string.Empty);
	    outNode.InnerText = general.autoSigninGoogle.ToString();
	    generalElement.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "userIsAThief", string.Empty);
	    outNode.InnerText = general.userIsAThief.ToString();
	    generalElement.AppendChild(outNode);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "FBUserIdToken", string.Empty);
	    outNode.InnerText = general.FBUserIdToken;
	    generalElement.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "hintTutorialShowed", string.Empty);
	    outNode.InnerText = general.hintTutorialShowed.ToString();
	    generalElement.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "musicEnabled", string.Empty);
	    outNode.InnerText = general.musicEnabled.ToString();
	    generalElement.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "musicVolume", string.Empty);
	    outNode.InnerText = general.musicVolume.ToString();
	    generalElement.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "soundsVolume", string.Empty);
	    outNode.InnerText = general.soundsVolume.ToString();
        generalElement.AppendChild(outNode);
	   
	    //PAYMENT
	    root.AppendChild(paymentElement);
		// Every payment field is written, including part3Open, even though loading reads it only
		// from version 5.
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "bHintCount", string.Empty);
		outNode.InnerText = payment.bHintCount.ToString();
		paymentElement.AppendChild(outNode);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "picHintCount", string.Empty);
		outNode.InnerText = payment.picHintCount.ToString();
		paymentElement.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "part2Open", string.Empty);
	    outNode.InnerText = payment.part2Open.ToString();
	    paymentElement.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "part3Open", string.Empty);
	    outNode.InnerText = payment.part3Open.ToString();
	    paymentElement.AppendChild(outNode);
		
		//RATE & WIN
		
	    root.AppendChild(rateUsElement);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "doNotShowAgain", string.Empty);
		outNode.InnerText = rateUs.doNotShowAgain.ToString();
		rateUsElement.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "disableIOS11Review", string.Empty);
	    outNode.InnerText = rateUs.disableIOS11Review.ToString();
	    rateUsElement.AppendChild(outNode);
		
		//BLOCK USER

	    root.AppendChild(block);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "blockUser", string.Empty);
		outNode.InnerText = blockUser.blockUser.ToString();
		block.AppendChild(outNode);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "blockMessage", string.Empty);
		outNode.InnerText = blockUser.blockMessage;
		block.AppendChild(outNode);

		//CONFIGURATION

	    root.AppendChild(config);
		outNode = xmlDoc.CreateNode(XmlNodeType.Element, "showSelfieCamera", string.Empty);
		outNode.InnerText = configuration.showSelfieCamera.ToString();
		config.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "allowGOW", string.Empty);
	    outNode.InnerText = configuration.allowGOW.ToString();
	    config.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "allowKochava", string.Empty);
	    outNode.InnerText = configuration.allowKochava.ToString();
	    config.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "showAmazonShop", string.Empty);
        outNode.InnerText = configuration.showAmazonShop.ToString();
        config.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "fbAnalyticsEnabled", string.Empty);
	    outNode.InnerText = configuration.fbAnalyticsEnabled.ToString();
	    config.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "fbAnalyticsEnabledDelay", string.Empty);
	    outNode.InnerText = configuration.fbAnalyticsEnabledDelay.ToString();
	    config.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "simonGameNumOfLevels", string.Empty);
	    outNode.InnerText = configuration.simonGameNumOfLevels.ToString();
	    config.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "focusTimeSec", string.Empty);
	    outNode.InnerText = configuration.focusTimeSec.ToString();
	    config.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "showInterstitials", string.Empty);
	    outNode.InnerText = configuration.showInterstitials.ToString();
	    config.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "interstitialsMap", string.Empty);
	    // Written as a plain decimal int, for example "255", which setIntlValue parses back on
	    // load.
	    outNode.InnerText = configuration.interstitialsMap.ToString();
	    config.AppendChild(outNode);
	    outNode = xmlDoc.CreateNode(XmlNodeType.Element, "desertMemoryGameDelay", string.Empty);
	    outNode.InnerText = configuration.desertMemoryGameDelay.ToString();
	    config.AppendChild(outNode);

		//SAVING POINTS INFO
		root.AppendChild(savingInfo);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "screen35CableIsConnected", string.Empty);
        outNode.InnerText = savingPointInfo.screen35CableIsConnected.ToString();
        savingInfo.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "screen35TookCable", string.Empty);
        outNode.InnerText = savingPointInfo.screen35TookCable.ToString();
        savingInfo.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "screen35WonMemoryGame", string.Empty);
        outNode.InnerText = savingPointInfo.screen35WonMemoryGame.ToString();
        savingInfo.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "screen36CableIsConnected", string.Empty);
        outNode.InnerText = savingPointInfo.screen36CableIsConnected.ToString();
        savingInfo.AppendChild(outNode);
        outNode = xmlDoc.CreateNode(XmlNodeType.Element, "screen36WonSimonGame", string.Empty);
        outNode.InnerText = savingPointInfo.screen36WonSimonGame.ToString();
        savingInfo.AppendChild(outNode);

		// OuterXml serialises the whole tree as one string with no XML declaration, since none was
		// added.
		string inputText = xmlDoc.OuterXml;
		// Uses the same key constant as the decryption in LoadFromString. Changing either call
		// alone would make existing saves fail to load.
		string encText = SimpleAES.EncryptStringAES(inputText, AppConfigurationScript.SCREEN_SIZE_MAX);
        
		return encText;
    }

	//==============================  
	
	public bool MarkFlowWithCheck(int screenIndex, int eventId)
	{
		// Returns true only when this call is the one that first marks the pair; repeat calls and
		// invalid indices return false.
		bool isAddedToLog = false;

		// For example, screen 2, event 5 maps to slot 2 * 40 + 5 = 85. Screen 74, event 39 gives
		// slot 2999, the last of the 3000 slots the constructor allocates.
		if (eventId < ELEMENTS_PER_LEVEL && screenIndex > -1 && screenIndex < MAX_LEVELS)
		{
			// The flag changes only in memory; it persists only when ConvertToXMLStr is later
			// called and its result stored.
			if (!general.firstTimeFlowEncounterMark[screenIndex*ELEMENTS_PER_LEVEL+eventId])
			{
				general.firstTimeFlowEncounterMark[screenIndex*ELEMENTS_PER_LEVEL+eventId] = true;
				isAddedToLog = true;
			}
		}
		else
		{
			// An out-of-range pair is logged locally and also sent as an error report through the
			// AnalyticsUtils singleton.
			string msg = "eventId "+eventId+" for screen "+screenIndex+" is not legal";
			Debug.LogWarning(msg);
			
			Singleton<AnalyticsUtils>.Instance.SendErrorReport(msg);
		}
		
		return isAddedToLog;
	}

    public bool HaveUserBoughtAnyChapter()
    {
        // Reads the payment group of the GameManager singleton's playerData rather than this
        // object's own payment field. It is true if either part2Open or part3Open is set there.
        return Singleton<GameManager>.Instance.playerData.payment.part2Open || Singleton<GameManager>.Instance.playerData.payment.part3Open;
    }
}
