/*
 * Shows an interstitial ad on the way out and then quits the application. Start removes the banner
 * first. The app quits on a failed request, one second after the ad is shown, or after a 4-second
 * timeout.
 */
using UnityEngine;
using System.Collections;

public class AdOutro : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		AdMob.destroyBanner();
		StartCoroutine(DoAd());
		StartCoroutine(StartTimeOut());
	}
	
	IEnumerator DoAd()
	{
	// The request waits half a second after the banner is destroyed.
	yield return new WaitForSeconds(0.5f);
		AdMob.requestInterstital(Game.admobAndroidAdID, Game.admobIOSAdID);
	}

	IEnumerator StartTimeOut()
	{
		yield return new WaitForSeconds(4f);
		EndAd();
	}

	void OnEnable()
	{
		// Added and removed in pairs so the static events never reach this object after it is
		// disabled.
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
		Application.Quit();
	}
}
