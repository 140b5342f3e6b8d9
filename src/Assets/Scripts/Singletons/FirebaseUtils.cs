/*
 * Connects the game to Firebase: Initialize signs the user in anonymously when needed, writes the
 * user's record under users/<uid>, reconciles chapter purchases, fetches remote config into
 * GameManager's player data and starts a server check of the install. Initialize must run first,
 * since the other methods dereference the auth object and database root it stores. Push messages
 * grant chapter discounts or hint counts, and a registration token that arrives with no user is
 * held in two fields until SetRemoteUserDetails writes it. The SetRemoteDB methods write purchase
 * and progress flags, mostly with a server timestamp, and mirror some as analytics user
 * properties.
 */
using Firebase;
using Firebase.Analytics;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using Firebase.Unity.Editor;
using SimpleJSON;
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

public class FirebaseUtils : Singleton<FirebaseUtils>
{ 
    FirebaseAuth mFBauth;
    DatabaseReference mDatabaseRef;

    /// <summary>
    /// Set when a token arrives with no signed-in user; SetRemoteUserDetails clears it after
    /// writing mDeviceIdToken under deviceId.
    /// </summary>
    bool mTokenNeedToBeSentToServer;
    string mDeviceIdToken;

    /// <summary>
    /// Being protected, the constructor cannot be called from outside the class hierarchy.
    /// </summary>
    protected FirebaseUtils()
    {
    }

    /// <summary>
    /// Root node; every per-user write goes to users/&lt;uid&gt;/..., keyed by the Firebase auth
    /// user id.
    /// </summary>
    const string USERS_PATH = "users";

    /// <summary>
    /// Shape of the record SetRemoteUserDetails writes to users/&lt;uid&gt; through JsonUtility;
    /// uid holds the device's unique identifier, not the auth id that serves as the node key.
    /// </summary>
    private class UserData
    {
        [SerializeField]
        public string uid;
        [SerializeField]
        public string platform;
        [SerializeField]
        public string version;
        [SerializeField]
        public string language;
        [SerializeField]      
        public string systemVersion;
        [SerializeField]
        public System.Object registerDate;
        [SerializeField]
        public int ABNumber = 0;     
        [SerializeField]
        public string installerName = string.Empty;
    }

    public void Initialize(string systemLanguage, bool isFirstTime)
    {
        // Gives the default app its database URL for runs inside the Unity editor.
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, Constants.FIREBASE_DATABASE_URL);
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;

        mFBauth = FirebaseAuth.DefaultInstance;
        mDatabaseRef = FirebaseDatabase.DefaultInstance.RootReference;

        // Two paths: a fresh anonymous sign-in always writes the full user record, while an
        // existing session rewrites it only when isFirstTime is true; both then stamp lastUseTime
        // and reconcile chapter purchases.
        if (mFBauth.CurrentUser == null)
        {
            Debug.Log("No current user, signing in");
            mFBauth.SignInAnonymouslyAsync().ContinueWith(task => {
                // A canceled or failed sign-in logs an error and skips every remote write and the
                // install check; the remote config fetch below still starts.
                if (task.IsCanceled)
                {
                    Debug.LogError("SignInAnonymouslyAsync was canceled.");
                    return;
                }
                if (task.IsFaulted)
                {
                    Debug.LogError("SignInAnonymouslyAsync encountered an error: " + task.Exception);
                    return;
                }

                Debug.Log("User signed in successfully: " + mFBauth.CurrentUser.DisplayName + " , id: " + mFBauth.CurrentUser.UserId);
                SetRemoteUserDetails(systemLanguage);
                SetRemoteUserLastsUpdateTime();
                CheckIfPart2OrPart3NeedToBeUpdatedInDatabse();
                // Forces a fresh ID token, saves it and only then starts the install check, which
                // exits unless a saved token exists; if the token request fails or is canceled,
                // nothing is saved and the check never starts.
                mFBauth.CurrentUser.TokenAsync(true).ContinueWith(task2 => 
                {
                     if (task2.IsCanceled)
                     {
                          return;
                     }
                     if (task2.IsFaulted)
                     {
                          return;
                     }
                     Debug.Log("Got FB id token");
                     // Kept in saved player data so later launches on the already-signed-in path
                     // can run the install check.
                     Singleton<GameManager>.Instance.playerData.general.FBUserIdToken = task2.Result;
                     Singleton<GameManager>.Instance.SaveData();
                     StartCoroutine(CheckIfVersionIsStolen());
                } );
            });
        }
        else
        {
            Debug.Log("User already signed in: " + mFBauth.CurrentUser.DisplayName + " , id: " + mFBauth.CurrentUser.UserId);
            if (isFirstTime)
            {
                SetRemoteUserDetails(systemLanguage);
            }
            SetRemoteUserLastsUpdateTime();
            CheckIfPart2OrPart3NeedToBeUpdatedInDatabse();
            // Here the check depends on a token saved in an earlier session; with none stored it
            // does nothing.
            StartCoroutine(CheckIfVersionIsStolen());
        }

        // Runs whatever the sign-in outcome; a zero cache expiration means cached values are not
        // reused, and FetchComplete handles the finished task.
        FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero).ContinueWith(FetchComplete);   
    }

    /// <summary>
    /// Applies values only when the fetch succeeded and ActivateFetched returned true, then saves
    /// player data once and raises event__serverTransactionFinished; a failed fetch changes nothing
    /// and raises no event.
    /// </summary>
    void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCompleted && FirebaseRemoteConfig.Info.LastFetchStatus == LastFetchStatus.Success)
        {
            Debug.Log("Fetch completed successfully on: " + FirebaseRemoteConfig.Info.FetchTime.ToLocalTime());
            if (FirebaseRemoteConfig.ActivateFetched())
            {             
                ConfigValue val = FirebaseRemoteConfig.GetValue("blockUser");
                // Pattern repeated for each key: a StaticValue source means neither the server nor
                // in-app defaults supplied the key, and an empty string is skipped too, so the
                // stored setting keeps its current value.
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    Singleton<GameManager>.Instance.playerData.blockUser.blockUser = val.BooleanValue;
                }

                val = FirebaseRemoteConfig.GetValue("blockMessage");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    Singleton<GameManager>.Instance.playerData.blockUser.blockMessage = val.StringValue;
                }

                val = FirebaseRemoteConfig.GetValue("showSelfieCamera");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    Singleton<GameManager>.Instance.playerData.configuration.showSelfieCamera = val.BooleanValue;
                }

                val = FirebaseRemoteConfig.GetValue("allowGOW");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                   Singleton<GameManager>.Instance.playerData.configuration.allowGOW = val.BooleanValue;
                }

                val = FirebaseRemoteConfig.GetValue("screenSelection");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                   Singleton<GameManager>.Instance.playerData.general.allowScreenSelection = val.BooleanValue;
                }

                val = FirebaseRemoteConfig.GetValue("disableIOS11Review");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                   Singleton<GameManager>.Instance.playerData.rateUs.disableIOS11Review = val.BooleanValue;
                }

                val = FirebaseRemoteConfig.GetValue("fbAnalyticsEnabled");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    Singleton<GameManager>.Instance.playerData.configuration.fbAnalyticsEnabled = val.BooleanValue;
                }
                
                val = FirebaseRemoteConfig.GetValue("fbAnalyticsEnabledDelay");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    Singleton<GameManager>.Instance.playerData.configuration.fbAnalyticsEnabledDelay = (float)val.DoubleValue;
                }

                val = FirebaseRemoteConfig.GetValue("simonGameNumOfLevels");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    // The cast truncates toward zero, so a remote 7.9 gives 7 levels.
                    Singleton<GameManager>.Instance.playerData.configuration.simonGameNumOfLevels = (int)val.DoubleValue;
                }

                val = FirebaseRemoteConfig.GetValue("focusTimeSec");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    // The cast is unchecked, so values outside int range wrap; 4294967297 becomes
                    // 1.
                    Singleton<GameManager>.Instance.playerData.configuration.focusTimeSec = (int)val.LongValue;
                }

                val = FirebaseRemoteConfig.GetValue("showInterstitials");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    Singleton<GameManager>.Instance.playerData.configuration.showInterstitials = val.BooleanValue;
                }

                val = FirebaseRemoteConfig.GetValue("interstitialsMap");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    Singleton<GameManager>.Instance.playerData.configuration.interstitialsMap = (int)val.LongValue;
                }

                val = FirebaseRemoteConfig.GetValue("desertMemoryGameDelay");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    Singleton<GameManager>.Instance.playerData.configuration.desertMemoryGameDelay = (float)val.DoubleValue;
                }

                val = FirebaseRemoteConfig.GetValue("allowKochava");
                if (val.Source != ValueSource.StaticValue && !string.IsNullOrEmpty(val.StringValue))
                {
                    Singleton<GameManager>.Instance.playerData.configuration.allowKochava = val.BooleanValue;
                }               

                Singleton<GameManager>.Instance.SaveData();

                Singleton<EventManagerScript>.Instance.TriggerEvent("event__serverTransactionFinished", null);                
            }
        }
    }

    /// <summary>
    /// Only exact key/value matches act; any other data pair is ignored.
    /// </summary>
    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        UnityEngine.Debug.Log("Received a new message");
        if (e.Message.Data.Count > 0)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, string> entry in e.Message.Data)
            {
                if (entry.Key.Equals("ch2") && entry.Value.Equals("prc"))
                {
                    Debug.Log("Got discount for chapter 2");                    
                    // A discount is marked only if not already marked, chapter 2 is not yet open
                    // and part 1 is finished; otherwise the entry is ignored and the scan
                    // continues.
                    if (!Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter2 && !Singleton<GameManager>.Instance.playerData.payment.part2Open && 
                         Singleton<GameManager>.Instance.playerData.general.playerFinishedPart1)
                    {
                        Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter2 = true;
                        Singleton<EventManagerScript>.Instance.TriggerEvent("event_chapter2Discount", null);
                        // Ends the scan, so entries enumerated after an applied discount, such as
                        // a hint grant, are not processed for this message.
                        break;
                    }                  
                }
                else if (entry.Key.Equals("ch3") && entry.Value.Equals("prc"))
                {
                    Debug.Log("Got discount for chapter 3");
                    // Same rule for chapter 3, gated on part 3 not being open and part 2 being
                    // finished.
                    if (!Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter3 && !Singleton<GameManager>.Instance.playerData.payment.part3Open &&
                          Singleton<GameManager>.Instance.playerData.general.playerFinishedPart2)
                    {
                        Singleton<GameManager>.Instance.playerData.payment.markDiscountOnChapter3 = true;
                        Singleton<EventManagerScript>.Instance.TriggerEvent("event_chapter3Discount", null);
                        break;
                    }
                }
                else if (entry.Key.Equals("hnt") && entry.Value.Equals("add_b"))
                {
                    // Hint grants save at once and do not stop the scan, so a message holding both
                    // a hint entry and a discount entry applies both when the hint is enumerated
                    // first.
                    Debug.Log("Got free b hint");
                    Singleton<GameManager>.Instance.playerData.payment.bHintCount++;
                    Singleton<GameManager>.Instance.SaveData();
                }
                else if (entry.Key.Equals("hnt") && entry.Value.Equals("add_p"))
                {
                    Debug.Log("Got free pic hint");
                    Singleton<GameManager>.Instance.playerData.payment.picHintCount += 1;
                    Singleton<GameManager>.Instance.SaveData();
                }
                else if (entry.Key.Equals("hnt") && entry.Value.Equals("add_bp"))
                {
                    Debug.Log("Got free pic and b hint");
                    Singleton<GameManager>.Instance.playerData.payment.bHintCount++;
                    Singleton<GameManager>.Instance.playerData.payment.picHintCount += 1;
                    Singleton<GameManager>.Instance.SaveData();
                }
            }
        }
    }

    /// <summary>
    /// With a signed-in user the token goes straight to users/&lt;uid&gt;/deviceId; otherwise it is
    /// held until SetRemoteUserDetails runs with a user.
    /// </summary>
    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        UnityEngine.Debug.Log("Received Registration Token: " + token.Token);
        if (mFBauth.CurrentUser != null)
        {
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("deviceId").SetValueAsync(token.Token);
        }
        else
        {
            mTokenNeedToBeSentToServer = true;
            mDeviceIdToken = token.Token;
        }
    }

    /// <summary>
    /// Builds a UserData record and replaces the whole users/&lt;uid&gt; node with it; with no
    /// signed-in user it does nothing, and any held token stays unsent.
    /// </summary>
    public void SetRemoteUserDetails(string systemLanguage)
    {
        if (mFBauth.CurrentUser != null)
        {

            string systemVersion = string.Empty;
       
            // The platform is fixed to "Android" and systemVersion stays empty; the installer name
            // comes from PlatformUtils.
            string platfotmName = "Android";
            string installerName =  PlatformUtils.getAndroidInstallerName();
            
            UserData userData = new UserData()
            {
                uid = SystemInfo.deviceUniqueIdentifier,
                platform = platfotmName,
                version = Application.version,
                language = systemLanguage,
                systemVersion = systemVersion,
                registerDate = ServerValue.Timestamp,
                ABNumber = Singleton<GameManager>.Instance.playerData.general.ABNumber,
                installerName = installerName
            };

            string json = JsonUtility.ToJson(userData);
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).SetRawJsonValueAsync(json);

            // The raw JSON write replaces every child of the user node, so the held device token
            // is written after it; the flag is cleared first so the token is sent once.
            if (mTokenNeedToBeSentToServer)
            {
                mTokenNeedToBeSentToServer = false;
                mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("deviceId").SetValueAsync(mDeviceIdToken);
            }
        }
    }

    public void SetRemoteUserLastsUpdateTime()
    {
        if (mFBauth.CurrentUser != null)
        {
            // ServerValue.Timestamp makes the database store its own clock time instead of the
            // device's.
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("lastUseTime").SetValueAsync(ServerValue.Timestamp);
        }
    }


    public void SetRemoteDBUserEmail(string emailAddress)
    {
        if (mFBauth.CurrentUser != null)
        {
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("emailAfterChapter3").SetValueAsync(emailAddress);
        }
    }

    public void SetRemoteDBUserBoughtHintPack()
    {
        if (mFBauth.CurrentUser != null)
        {
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("hints").Child("boughtHintPack").SetValueAsync(true);
        }
    }

    /// <summary>
    /// Writes the purchase flag and a server-time stamp under chapter2; with a discount,
    /// usedDiscount also gets a server timestamp, not a boolean. The analytics user property
    /// boughtChapter2 is set to the string "true".
    /// </summary>
    public void SetRemoteDBUserBoughtChapter2(bool boughtWithDiscount = false)
    {
        if (mFBauth.CurrentUser != null)
        {
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter2").Child("boughtChapter2").SetValueAsync(true);
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter2").Child("boughtChapter2TS").SetValueAsync(ServerValue.Timestamp);
            if (boughtWithDiscount)
            {
                mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter2").Child("usedDiscount").SetValueAsync(ServerValue.Timestamp);
            }

            FirebaseAnalytics.SetUserProperty("boughtChapter2", "true");
        }
    }

    /// <summary>
    /// Same layout as chapter 2, under chapter3 with the boughtChapter3 keys.
    /// </summary>
    public void SetRemoteDBUserBoughtChapter3(bool boughtWithDiscount = false)
    {
        if (mFBauth.CurrentUser != null)
        {
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter3").Child("boughtChapter3").SetValueAsync(true);
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter3").Child("boughtChapter3TS").SetValueAsync(ServerValue.Timestamp);
            if (boughtWithDiscount)
            {
                mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter3").Child("usedDiscount").SetValueAsync(ServerValue.Timestamp);
            }

            FirebaseAnalytics.SetUserProperty("boughtChapter3", "true");
        }
    }

    /// <summary>
    /// Reconciles in one direction only: reads users/&lt;uid&gt; and, when local data shows a
    /// chapter open but the database lacks its bought flag, writes that flag and the analytics
    /// property. It never clears database flags and writes no purchase timestamp.
    /// </summary>
    public void CheckIfPart2OrPart3NeedToBeUpdatedInDatabse()
    {
        if (mFBauth.CurrentUser != null)
        {
            FirebaseDatabase.DefaultInstance
          .GetReference("users/" + mFBauth.CurrentUser.UserId).GetValueAsync().ContinueWith(task =>
          {
              if (task.IsFaulted)
              {
                  Debug.Log("Error getting user data from fb database");                  
              }
              else if (task.IsCompleted)
              {
                  DataSnapshot snapshot = task.Result;
                  Debug.Log("Gotdata from fb database");

                  JSONNode jsonData = JSON.Parse(snapshot.GetRawJsonValue());


                  bool boughtChapter2 = false;
                  string chapter2RawData = jsonData["chapter2"].Value;
                  // A chapter counts as bought only when both the chapter node's Value and its
                  // bought field's Value are non-empty strings; in every other case boughtChapter2
                  // stays false and the local flag decides.
                  if (!string.IsNullOrEmpty(chapter2RawData) )
                  {
                      JSONNode chapter2Data = jsonData["chapter2"].AsObject;
                      string value = chapter2Data["boughtChapter2"].Value;
                      if (!string.IsNullOrEmpty(value))
                      {
                          boughtChapter2 = true;
                      }
                  }
                  // Example: part2Open is true locally and no bought field was found, so
                  // chapter2/boughtChapter2 is set to true; if part2Open is false nothing is
                  // written.
                  if (!boughtChapter2 && Singleton<GameManager>.Instance.playerData.payment.part2Open)
                  {
                      Debug.Log("Chapter 2 bought, but not marked in db - marking");
                      mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter2").Child("boughtChapter2").SetValueAsync(true);
                      FirebaseAnalytics.SetUserProperty("boughtChapter2", "true");
                  }

                  bool boughtChapter3 = false;
                  string chapter3RawData = jsonData["chapter3"].Value;
                  if (!string.IsNullOrEmpty(chapter3RawData))
                  {
                      JSONNode chapter3Data = jsonData["chapter3"].AsObject;
                      string value = chapter3Data["boughtChapter3"].Value;
                      if (!string.IsNullOrEmpty(value))
                      {
                          boughtChapter3 = true;
                      }
                  }
                  if (!boughtChapter3 && Singleton<GameManager>.Instance.playerData.payment.part3Open)
                  {
                      Debug.Log("Chapter 3 bought, but not marked in db - marking");
                      mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter3").Child("boughtChapter3").SetValueAsync(true);
                      FirebaseAnalytics.SetUserProperty("boughtChapter3", "true");
                  }
              }
          });
        }
    }

    /// <summary>
    /// Marks chapter 1 finished with a flag and a server timestamp and mirrors it as an analytics
    /// property; the chapter 2 method below uses the same layout.
    /// </summary>
    public void SetRemoteDBUserFinishedChapter1()
    {
        if (mFBauth.CurrentUser != null)
        {
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter1").Child("finishedChapter1").SetValueAsync(true);
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter1").Child("finishedChapter1TS").SetValueAsync(ServerValue.Timestamp);

            FirebaseAnalytics.SetUserProperty("finishedChapter1", "true");
        }
    }

    public void SetRemoteDBUserFinishedChapter2()
    {
        if (mFBauth.CurrentUser != null)
        {
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter2").Child("finishedChapter2").SetValueAsync(true);
            mDatabaseRef.Child(USERS_PATH).Child(mFBauth.CurrentUser.UserId).Child("chapter2").Child("finishedChapter2TS").SetValueAsync(ServerValue.Timestamp);

            FirebaseAnalytics.SetUserProperty("finishedChapter2", "true");
        }
    }

    /// <summary>
    /// Returns the auth user id, or an empty string when nobody is signed in.
    /// </summary>
    public string GetFBId()
    {
        string id = string.Empty;
        if (mFBauth.CurrentUser != null)
        {
            id = mFBauth.CurrentUser.UserId;
        }
        return id;
    }

    /// <summary>
    /// Coroutine that sends the saved ID token and the Android installer name to the checkThief
    /// function, then sets userIsAThief and saves only when the reply body equals the current user
    /// id. Any other reply or an error leaves the flag as it is, so it is never cleared here.
    /// </summary>
    IEnumerator CheckIfVersionIsStolen()
    {
        if (mFBauth.CurrentUser != null)
        {
            if (!string.IsNullOrEmpty(Singleton<GameManager>.Instance.playerData.general.FBUserIdToken))
            {
                Debug.Log("CheckIfVersionIsStolen...");
                string packageInstaller = PlatformUtils.getAndroidInstallerName();
                string url = AppConfigurationScript.FirebaseFunctionsBaseURL + "checkThief?idToken=" +
                    Singleton<GameManager>.Instance.playerData.general.FBUserIdToken + "&pi=" + packageInstaller;
                WWW www = new WWW(url);
                // Yielding the WWW object suspends the coroutine until the request finishes; the
                // loop checks isDone again on each resume.
                while (!www.isDone)
                {
                    yield return www;
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("Ok! " + www.text);
                    if (www.text == mFBauth.CurrentUser.UserId)
                    {
                        Singleton<GameManager>.Instance.playerData.general.userIsAThief = true;
                        Singleton<GameManager>.Instance.SaveData();
                    }
                }
                else
                {
                    // The error is only logged, and the coroutine ends without retrying.
                    Debug.Log("Error: " + www.error);
                }
            }
        }
    }
}
