/*
 * Button handler that opens the game's store page so the player can update.
 */
using UnityEngine;

public class ForcedUpdateScreen : MonoBehaviour {

	public void OnUpgradeTapped()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.evtetor.RideIndia");
	}	
}
