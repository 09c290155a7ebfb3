// Stand-ins for the plug-ins the scripts call: the ScreenOverlay image effect of Unity's Standard Assets,
// the SocialConnector share plug-in and Unity Ads. Nothing is drawn, shared or shown: they print what they would do.
using System;

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenOverlay : UnityEngine.MonoBehaviour
	{
		public float intensity;
	}
}

public static class SocialConnector
{
	public static void Share(string text, string url, string imagePath) => Console.WriteLine("share: " + text + " " + url);
}

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		public static bool IsReady() => true;
		public static void Show() => Console.WriteLine("ad shown");
	}
}
