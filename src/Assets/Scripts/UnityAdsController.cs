/*
 * Checks whether a Unity Ads ad is ready and shows one only when it is.
 */
using UnityEngine;
using UnityEngine.Advertisements;

//リワード広告
public class UnityAdsController : MonoBehaviour {
	public bool IsOkUnityAds(){
		return Advertisement.IsReady();
	}
	public void ShowUnityAds(){
		if(Advertisement.IsReady()){
			Advertisement.Show();
		}
	}
}
