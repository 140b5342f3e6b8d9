/*
 * Shows a full-screen notice that the game needs file system access, with its message and button
 * text picked from a built-in table keyed by the device's system language. Closing it, by the OK
 * button or the Escape key, destroys the notice and starts the Android write-storage permission
 * request. If permission is granted, the screens manager is initialized. If it is denied, the
 * application quits.
 */
using UnityEngine;

public class NeedPermissionCanvasScript : MonoBehaviour
{
    #region Private Variables

    private bool mQuitAfterClose = false;
    #endregion

    #region Public Functions/Callbacks
    void Start()
    {
		string title = string.Empty;
		string okTitle = string.Empty;

		// find the current system language
		string currentLang = Application.systemLanguage.ToString();
		Debug.Log("Current language: " + currentLang);
		
		// simplified chinese uses the regular chinese translation
		if (currentLang == "ChineseSimplified")
		{
			Debug.Log("Using regular Chinese translation");
			currentLang = "Chinese";
		}

		// select the correct data based on the language code
		switch (currentLang)
		{
			case "English":
			{
				title = "In order to play this game it needs access to the file system";
				okTitle = "Continue";
			}
			break;

			case "Italian":
			{
				title = "Per giocare a questo gioco è necessario l'accesso al file system";
				okTitle = "Continua";
			}
			break;

			case "French":
			{
				title = "Ce jeu doit avoir accès au système de fichiers pour pouvoir fonctionner.";
				okTitle = "Continuer";
			}
			break;

			case "Spanish":
			{
				title = "Para poder jugar al juego, este necesita tener acceso al sistema de archivos.";
				okTitle = "Continuar";
			}
			break;

			case "German":
			{
				title = "Zum Spielen benötigt das Spiel Zugriff auf das Dateisystem";
				okTitle = "Fortfahren";
			}
			break;

			case "Chinese":
			{
				title = "必须访问文件系统才能玩这个游戏";
				okTitle = "继续";
			}
			break;

			case "Russian":
			{
				title = "Игре требуется доступ к файловой системе";
				okTitle = "Продолжить";
			}
			break;

			case "Portuguese":
			{
				title = "Para jogar este jogo, é necessário o acesso ao sistema de arquivos";
				okTitle = "Continuar";
			}
			break;

			case "Korean":
			{
				title = "게임을 플레이하려면 파일 시스템 접근 권한이 필요합니다.";
				okTitle = "계속하기";
			}
			break;

			case "Japanese":
			{
				title = "このゲームをプレイするにはファイルシステムへのアクセスを許可してください";
				okTitle = "コンティニュー";
			}
			break;

			case "Turkish":
			{
				title = "Bu oyunu oynayabilmek için dosya sistemine erişim izni vermeniz gerekiyor";
				okTitle = "Devam Et";
			}
			break;
			
			// Any language without a case, such as "Dutch", leaves both strings empty, and those
			// empty strings are still passed to the text replacement below.
			default:
			break;
		} 

		GeneralUtilsScript.ReplaceLocalizedText("PermissionText", title);
		GeneralUtilsScript.ReplaceLocalizedText("AllowButtonText", okTitle);
    }

    void Update()
    {
        if (Input.GetKeyDown (KeyCode.Escape))
            ClosePopup();
    }

	/// <summary>
	/// Escape and the OK button both lead here, so the notice cannot be dismissed without
	/// triggering the permission request. The callbacks use only singletons and Application, not
	/// this object, so they do not depend on it still existing after Destroy.
	/// </summary>
	private void ClosePopup()
	{
		Destroy(gameObject);

		UniAndroidPermission.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, ()=>
        {
            Debug.Log("add write permission");

            //init 
            Singleton<ScreensManager>.Instance.Initialize();
        }, ()=>
        {
            Application.Quit();
        });
	}

    //Called when the user pressed the popup's OK/Yes/X button
    public void OnUIOkButtonPressed()
    {
        ClosePopup ();
    }
    #endregion
}
