using UnityEngine;
using System.Collections;

public class GUIScript : MonoBehaviour {
	public Behaviour audioHandler;
	
	public bool errorDialogOn = false;
	public bool restoreDialogOn = false;
	
	public string mainMenuAdInfoLink = string.Empty;
	public string mainMenuAdInfoUnlocked = "http://www.appvendor.example/bhm_menu_ad_unlocked.txt";
	public string mainMenuAdInfo = string.Empty;
	
	//The name that the e-mail capture form starts with.
	public string userName = string.Empty;
	
	public void ResetMenuAds() {
		StartCoroutine(LoadMenuAds());
	}
	
	IEnumerator LoadMenuAds() {
		WWW adInfo = new WWW(mainMenuAdInfoLink);
		
		yield return adInfo;
		
		if(adInfo.error == null) {
			mainMenuAdInfo = adInfo.text;
		}
	}
	
	//A device called "<owner>'s iPhone" gives the owner's name.
	public void GetName() {
		string deviceName = SystemInfo.deviceName;
		int end = deviceName.IndexOf("'s");
		userName = end > 0 ? deviceName.Substring(0, end) : string.Empty;
	}
}
