/*
 * Level button that reads its level number from its GameObject's name and, when clicked, plays a
 * sound and stores that number as the selected level.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelView : MonoBehaviour
{
	//-----------------------------------------------------------------------------------
	private int levelNumber;

	//===================================================================================
	void Start ()
	{
		// int.Parse throws FormatException unless the object is named with a plain integer, such
		// as "7".
		levelNumber = int.Parse(transform.name);
	}
	
	//===================================================================================
	public void OnLevelSelected()
	{
		AudioManager.SharedInstance.PlayLevelButtonSound();
		Debug.Log("Level: "+levelNumber + " is selected.");
		UIManager.SharedInstance.CurrentSelectedLevel = levelNumber;
	}
}
