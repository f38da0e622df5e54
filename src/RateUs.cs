/*
 * Persistent singleton that decides when to ask for a store rating and remembers the answer in
 * PlayerPrefs under "isRated". UIManager increments GamePlayNumber after each cleared level and
 * asks ShowRateUsAtLevel whether the count has reached the prompt level. The Android popup's close
 * handler then stores the answer.
 */
using UnityEngine;

public class RateUs : MonoBehaviour
{
	[SerializeField]
	private string iOSAppID = string.Empty;
	
	[SerializeField]
	private string androidAppID = string.Empty;
		
	//-----------------------------------------------------------------------------------
	[HideInInspector]
	public int GamePlayNumber;

	//===================================================================================
	private static RateUs _instance;
	
	//===================================================================================
	void Awake()
	{
		if (_instance == null) 
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
			// Only the surviving instance pushes its Apple ID into the iOS settings.
			Init();
		}
		else 
		{
			DestroyImmediate(gameObject);
		}
	}
	
	//-----------------------------------------------------------------------------------
	public static RateUs SharedInstance
	{
		get
		{
			return _instance;
		}
	}

	//===================================================================================
	public bool ShowRateUsAtLevel(int levelNumber)
	{
		// Fires only when the count equals the level exactly. With level 2, the prompt appears on
		// the second clear and not on the third.
		if(GamePlayNumber == levelNumber && PlayerPrefs.GetInt("isRated",0) == 0)
		{
			ShowRateUs();
			return true;
		}

		return false;
	}
	
	//===================================================================================
	public void ShowRateUs(bool showForced = false)
	{
		// A forced call shows the popup even after rating; otherwise a user who has already rated
		// gets only a thank-you message.
		if(showForced || PlayerPrefs.GetInt("isRated",0) != 1)
		{
			AndroidRateUsPopUp rateUs = AndroidRateUsPopUp.Create("Like this game?", "Your rating help us a lot in understanding what user wants!" , "market://details?id="+androidAppID);
			rateUs.ActionComplete += OnRatePopUpClose;
		}
		else
		{
			AndroidMessage.Create("Thanks for Support!", "You already have rated.");
		}
	}
	
	//-----------------------------------------------------------------------------------
	void OnRatePopUpClose(IOSDialogResult result) {
		switch(result) {
			case IOSDialogResult.RATED:
			PlayerPrefs.SetInt("isRated",1);
			break;
			case IOSDialogResult.REMIND:
			break;
			case IOSDialogResult.DECLINED:
			PlayerPrefs.SetInt("isRated",1);
			break;
		}
	}
	
	//-----------------------------------------------------------------------------------
	void OnRatePopUpClose(AndroidDialogResult result) {
		switch(result) {
			case AndroidDialogResult.RATED:
			// Declining counts as rated too, so the automatic prompt stops. Only REMIND leaves the
			// flag at 0 and lets the prompt come back.
			PlayerPrefs.SetInt("isRated",1);
			break;
			case AndroidDialogResult.REMIND:
			break;
			case AndroidDialogResult.DECLINED:
			PlayerPrefs.SetInt("isRated",1);
			break;
		}
	}
	
	//===================================================================================
	private void Init()
	{
		IOSNativeSettings.Instance.AppleId = iOSAppID;
	}
}
