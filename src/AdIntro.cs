/*
 * Shows an interstitial ad and then loads the scene named in m_szSceneToGo. Start sets up the ad
 * plugin and requests the ad. The scene loads on a failed request, one second after the ad is
 * shown, or after a 4-second timeout.
 */
using UnityEngine;
using System.Collections;

public class AdIntro : MonoBehaviour
{
	public string m_szSceneToGo;

	// Use this for initialization
	void Start ()
	{
		AdMob.init(Game.admobAndroidPublisherID, Game.admobIOSPublisherID);
		AdMob.requestInterstital(Game.admobAndroidAdID, Game.admobIOSAdID);
		
		StartCoroutine(StartTimeOut());
	}
	
	IEnumerator StartTimeOut()
	{
		// This timeout leaves the intro if no ad event ever arrives.
		yield return new WaitForSeconds(4f);
		EndAd();
	}
	
	void OnEnable()
	{
		// The handlers are added here and removed in OnDisable, so the static ad events never call
		// a disabled object.
		AdMob.interstitialReceivedAdEvent += interstitialReceivedAdEvent;
		AdMob.interstitialFailedToReceiveAdEvent += interstitialFailedToReceiveAdEvent;
	}


	void OnDisable()
	{
		AdMob.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
		AdMob.interstitialFailedToReceiveAdEvent -= interstitialFailedToReceiveAdEvent;
	}
	
	private void interstitialReceivedAdEvent()
	{
		StartCoroutine(DoInterstitialReceivedAdEvent());
	}
	
	IEnumerator DoInterstitialReceivedAdEvent()
	{
		AdMob.displayInterstital();
		yield return new WaitForSeconds(1f);
		EndAd();
	}
	
	private void interstitialFailedToReceiveAdEvent(string error)
	{
		EndAd();
	}
	
	private void EndAd()
	{
		Application.LoadLevel(m_szSceneToGo);
	}
}
