// Stand-in for the AdMob plug-in, an ad service: it serves a placeholder ad. A request answers at
// once with the received event, or, while a test has set StandInFailure, with the failed event and
// that text, or, while a test has set StandInNoAnswer, not at all; showing and removing print
// "ad ..." lines.
using System;
using UnityEngine;

public enum AdMobBanner { SMART_BANNER }

public enum AdMobLocation { TOP_CENTER }

public static class AdMob
{
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;
	public static event Action interstitialReceivedAdEvent;
	public static event Action<string> interstitialFailedToReceiveAdEvent;

	public static string StandInFailure;
	public static bool StandInNoAnswer;

	internal static void Reset()
	{
		receivedAdEvent = null;
		failedToReceiveAdEvent = null;
		interstitialReceivedAdEvent = null;
		interstitialFailedToReceiveAdEvent = null;
		StandInFailure = null;
		StandInNoAnswer = false;
	}

	public static void init(string androidPublisherID, string iosPublisherID)
	{
	}

	public static void createBanner(AdMobBanner banner, AdMobLocation location)
	{
		if (StandInFailure != null)
		{
			failedToReceiveAdEvent?.Invoke(StandInFailure);
			return;
		}
		World.Print("ad banner shown " + banner + " " + location);
		receivedAdEvent?.Invoke();
	}

	public static void destroyBanner()
	{
		World.Print("ad banner removed");
	}

	public static void requestInterstital(string androidAdID, string iosAdID)
	{
		if (StandInNoAnswer)
			return;
		if (StandInFailure != null)
			interstitialFailedToReceiveAdEvent?.Invoke(StandInFailure);
		else
			interstitialReceivedAdEvent?.Invoke();
	}

	public static void displayInterstital()
	{
		World.Print("ad interstitial shown");
	}
}
