/*
 * Drives the menu flow and the saved player data. A persistent singleton toggles menu panels,
 * loads environment scenes by name, and pauses play through Time.timeScale. On game over or level
 * clear it plays a sound, shows a cross-promo banner and usually an ad. Player data lives in
 * PlayerPrefs behind properties: hero, cash, unlocked level, environment, and a selected level
 * kept separately for each environment. Cash appears in three Text fields refreshed by updateCash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {

	[SerializeField]
	private GameObject mainMenu;
	[SerializeField]
	private GameObject userHeroSelectionMenu;
	[SerializeField]
	private GameObject levelsMenu;
	[SerializeField]
	private GameObject gamePausedMenu;
	[SerializeField]
	private GameObject levelClearMenu;
	[SerializeField]
	private GameObject gameOverMenu;
	[SerializeField]
	private GameObject loadingPanel;
	
	[SerializeField]
	private GameObject pauseMenuCrossPromo;
	
	[SerializeField]
	private GameObject gameOverCrossPromo;
	
	[SerializeField]
	private GameObject gameWinCrossPromo;
	
	public Text				   levelWinText;

	//===================================================================================
	private static UIManager _instance;
	public static UIManager SharedInstance 
	{
		get
		{
			return _instance;
		}
	}

	public int CurrentSelectedHero
	{
		get
		{
			// Reads and writes go straight through PlayerPrefs on every access; nothing is cached.
			return PlayerPrefs.GetInt("_selectedUserHero", 0);
		}
		set
		{
			PlayerPrefs.SetInt("_selectedUserHero", value);
		}
	}

	public int PlayerCash
	{
		get
		{
			// A player who has never saved cash starts with 300.
			return PlayerPrefs.GetInt("_cash", 300);
		}
		set
		{
			PlayerPrefs.SetInt("_cash", value);
		}
	}

	public int UnlockedLevelNumber
	{
		get
		{
			return (PlayerPrefs.GetInt("_lvlUnlocked", 1));
		}
		set
		{
			PlayerPrefs.SetInt("_lvlUnlocked", value);
		}
	}

	public int CurrentEnvironment
	{
		get
		{
			return (PlayerPrefs.GetInt("_CurrentEnvironment", 1));
		}
		set
		{
			// Only environments 1 and 2 are accepted; any other value, such as 0 or 3, is stored
			// as 1.
			if(value < 1 || value > 2)
			{
				value = 1;
			}
			PlayerPrefs.SetInt("_CurrentEnvironment", value);
		}
	}

	public int CurrentSelectedLevel
	{
		get
		{
			// The key embeds the environment, for example "_CurrentSelectedLevel_2_", so each
			// environment remembers its own level, defaulting to 1.
			return (PlayerPrefs.GetInt("_CurrentSelectedLevel_"+CurrentEnvironment+"_", 1));
		}
		set
		{
			// Levels above 10 become a random level from 1 to 10, because Random.Range with int
			// arguments excludes the upper bound 11. Values of 10 or below, including 0 or
			// negatives, are stored unchanged.
			if(value > 10)
			 {
				value = UnityEngine.Random.Range(1, 11);
			 }
			PlayerPrefs.SetInt("_CurrentSelectedLevel_"+CurrentEnvironment+"_", value);
		}
	}

	//===================================================================================
	void Awake()
	{
		if (_instance == null) 
		{
			_instance = this;
            DontDestroyOnLoad(gameObject);
		}
		else 
		{
			DestroyImmediate(gameObject);
		}
	}

	void Start()
	{
		// Of the listed panels, only the main menu starts active. Cash labels are filled in before
		// the loading panel is hidden.
		mainMenu.SetActive(true);
		levelsMenu.SetActive(false);
		userHeroSelectionMenu.SetActive(false);
		gamePausedMenu.SetActive(false);
		levelClearMenu.SetActive(false);
		gameOverMenu.SetActive(false);

		updateCash();

		loadingPanel.SetActive(false);
		AdsManager.SharedInstance.ShowBanner(0);
	}

	//===================================================================================
	public void LoadSceneAsync(string sceneName, Action OnSceneLoaded = null)
	{
		// The coroutine runs on this persistent object, so it keeps going across the scene change
		// it starts.
		StartCoroutine(SceneLoader(sceneName, OnSceneLoaded));
	}
	
	//-----------------------------------------------------------------------------------
	public void LoadSceneAsync(int sceneBuildIndex, Action OnSceneLoaded = null)
	{
		StartCoroutine(SceneLoader(sceneBuildIndex, OnSceneLoaded));
	}
	
	//-----------------------------------------------------------------------------------
	public void ShowLoadingPanel()
	{
		loadingPanel.SetActive(true);
	}
	
	//-----------------------------------------------------------------------------------
	public void HideLoadingPanel()
	{
		loadingPanel.SetActive(false);
	}
	
	//===================================================================================
	public void ShowGameOver()
	{
		AudioManager.SharedInstance.PlayGameOverSound();
		
		gameOverMenu.SetActive(true);
		CrossPromoManager.SharedInstance.LoadBannerAd(gameOverCrossPromo);
		// GamePlayController.sharedInstance is dereferenced directly, so this assumes the gameplay
		// scene's controller is loaded.
		GamePlayController.sharedInstance.gamePlayCanvas.SetActive(false);

		AdsManager.SharedInstance.ShowAds();
	}
	
	//-----------------------------------------------------------------------------------
	public void ShowGameClear()
	{
		AudioManager.SharedInstance.PlayGameCompleteSound();

		updateCash();

		levelClearMenu.SetActive(true);
		CrossPromoManager.SharedInstance.LoadBannerAd(gameWinCrossPromo);

		// Counts clears for this run only. ShowRateUsAtLevel(2) is true on the second clear if the
		// user has not rated, and no ad is shown on that clear.
		RateUs.SharedInstance.GamePlayNumber++;
		if(!RateUs.SharedInstance.ShowRateUsAtLevel(2))
			AdsManager.SharedInstance.ShowAds();
	}
	
	//===================================================================================
	public void OnMainMenuPlayNextClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
				
		mainMenu.SetActive(false);
		userHeroSelectionMenu.SetActive(true);
		AdsManager.SharedInstance.ShowInterstitialAds();
	}

	//-----------------------------------------------------------------------------------
	public void OnMainMenuMoreGamesClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		AdsManager.SharedInstance.ShowMoreGames();
	}

	//-----------------------------------------------------------------------------------
	public void OnMainMenuEarnCashClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();

		// Assigning replaces any earlier callback, so only this handler runs. Each reward is added
		// to the saved cash, and the labels are refreshed.
		AdsManager.SharedInstance.OnRewardedVideoCompleted = ((int reward) => { 

			PlayerCash += reward; 
			updateCash(); 
		}); 

		AdsManager.SharedInstance.ShowRewardedVideoAds();
	}

	//-----------------------------------------------------------------------------------
	public void OnMainMenuRateUsClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		
		RateUs.SharedInstance.ShowRateUs(true);
	}

	//-----------------------------------------------------------------------------------
	public void OnMainMenuLikeUsClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		Application.OpenURL("https://www.facebook.com/mirivio/");
	}
	
	//-----------------------------------------------------------------------------------
	public void OnLevelsMenuNextClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		
		levelsMenu.SetActive (false);
		
		ShowLoadingPanel();

		// Scene names are the environment numbers, so the build must contain scenes named "1" and
		// "2".
		SceneManager.LoadScene(CurrentEnvironment.ToString());
		Debug.Log ("OnLevelsMenuNextClicked: load selected level with loading screen (if required).");
	}

	
	public void environmentButton01()
	{
		// The setter runs first, so OnLevelsMenuNextClicked loads the scene for the new
		// environment.
		CurrentEnvironment = 1;
		OnLevelsMenuNextClicked();
	}
	public void environmentButton02()
	{
		CurrentEnvironment = 2;
		OnLevelsMenuNextClicked();
	}
	
	//-----------------------------------------------------------------------------------
	public void OnLevelsMenuBackClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		
		userHeroSelectionMenu.SetActive (true);
		levelsMenu.SetActive (false);
		AdsManager.SharedInstance.ShowInterstitialAds();
	}
	
	//-----------------------------------------------------------------------------------
	public void OnUserHeroSelectionNextClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
				
		Debug.Log ("OnUserHeroSelectionNextClicked: check if selected user hero is unlocked.");
		
		bool isUnlocked = true;
		
		if (isUnlocked) 
		{
			userHeroSelectionMenu.SetActive(false);
			levelsMenu.SetActive(true);
		}
	}
	
	//-----------------------------------------------------------------------------------
	public void OnUserHeroSelectionBackClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
						
		mainMenu.SetActive (true);
		userHeroSelectionMenu.SetActive (false);

		AdsManager.SharedInstance.ShowInterstitialAds();
	}
	
	//-----------------------------------------------------------------------------------
	public void OnPauseGameClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		
		// timeScale is global and survives scene loads, so the restart, resume, main-menu and
		// next-level handlers set it back to 1.
		Time.timeScale = 0f;
		gamePausedMenu.SetActive (true);
		CrossPromoManager.SharedInstance.LoadBannerAd(pauseMenuCrossPromo);
		AdsManager.SharedInstance.ShowVideoInterstitialAds ();
	}

	//-----------------------------------------------------------------------------------
	public void OnLevelRestartClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		
		Time.timeScale = 1f;
		gamePausedMenu.SetActive (false);
		levelClearMenu.SetActive	(false);
		gameOverMenu.SetActive 	(false);
		
		SceneManager.LoadScene(CurrentEnvironment.ToString());
		Debug.Log ("OnLevelRestartClicked: restart level with loading screen (if required).");
	}
	
	//-----------------------------------------------------------------------------------
	public void OnMainMenuClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();

		// LoadScene completes only at the next frame, so the panel changes below still take
		// effect. This object survives the load through DontDestroyOnLoad.
		SceneManager.LoadScene("UI_Scene");
		Time.timeScale = 1f;
		gamePausedMenu.SetActive (false);
		levelClearMenu.SetActive (false);
		gameOverMenu.SetActive (false);
		mainMenu.SetActive(true);
		AdsManager.SharedInstance.ShowInterstitialAds();
		
		Debug.Log ("OnMainMenuClicked: load menu scene with loading screen (if required).");
	}

	//-----------------------------------------------------------------------------------
	public void OnPauseMenuResumeClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		
		Time.timeScale = 1f;
		gamePausedMenu.SetActive (false);
		GamePlayController.sharedInstance.gamePlayCanvas.SetActive (true);

		Debug.Log ("OnPauseMenuResumeClicked: resume level with loading screen (if required).");
	}
	
	//-----------------------------------------------------------------------------------
	public void OnLevelClearPlayNextClicked()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound();
		
		print ("OnLevelClearPlayNextClicked");
		levelClearMenu.SetActive (false);
		ShowLoadingPanel ();
		SceneManager.LoadScene (CurrentEnvironment.ToString());
		Time.timeScale = 1f;

		Debug.Log ("Show Loading Screen (if required) and load next level.");
	}

	//===================================================================================
	IEnumerator SceneLoader(string sceneName, Action OnSceneLoaded)
	{
		ShowLoadingPanel();
		
		// Yielding the AsyncOperation resumes the coroutine only after the scene has loaded, so
		// the panel hides and the callback runs once the new scene is in place.
		yield return SceneManager.LoadSceneAsync(sceneName);
		
		HideLoadingPanel();
		
		if(OnSceneLoaded != null)
			OnSceneLoaded();
	}
	
	//-----------------------------------------------------------------------------------
	IEnumerator SceneLoader(int sceneBuildIndex, Action OnSceneLoaded)
	{
		ShowLoadingPanel();

		yield return SceneManager.LoadSceneAsync(sceneBuildIndex);

		HideLoadingPanel();
		
		if(OnSceneLoaded != null)
			OnSceneLoaded();
	}

	public void updateCash()
	{
		// All three Text fields must be assigned in the inspector. This runs from Start, from
		// ShowGameClear and from the rewarded-video callback.
		mainMenuCash.text = PlayerCash.ToString();
		levelMenuCash.text = PlayerCash.ToString();
		heroMenuCash.text = PlayerCash.ToString();
	}

   #region Purchase Management

	public Text mainMenuCash;
	public Text levelMenuCash;
	public Text heroMenuCash;

   public void OnRestoreIAPsButton()
   {
   		// Restore reaches only the iOS payment manager.
   		IAPController.SharedController.RestorePurchases();
   }

   public void OnNoAdsButton()
   {
   		// Index 0 of the Android SKU list is the product that AwardIAP answers by disabling ads.
   		IAPController.SharedController.PurchaseNonConsumableProduct(0);
   }
   
   #endregion
}
