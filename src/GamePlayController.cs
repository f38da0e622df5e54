/*
 * Gameplay scene script. Awake stores this instance in sharedInstance, replacing any earlier one.
 * Start hides the loading panel, which needs a UIManager instance to exist.
 */
using UnityEngine;

public class GamePlayController : MonoBehaviour
{
	//-----------------------------------------------------------------------------------
	public static GamePlayController sharedInstance;

	public GameObject gamePlayCanvas;

	//===================================================================================
	void Awake()
	{
		sharedInstance = this;
	}

	//===================================================================================
	void Start()
	{
		UIManager.SharedInstance.HideLoadingPanel();
	}
}
