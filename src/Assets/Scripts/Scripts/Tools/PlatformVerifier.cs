/*
 * Answers platform questions from the compile-time constant CurrentPlatformType rather than from
 * the running device; only IsStandalonePlatform reads Application.platform. The two URL methods
 * pick a store link for that constant through a switch. For Unknown they keep the initial value.
 */
using UnityEngine;

public static class PlatformVerifier {

	public const string PlatformName = "GooglePlay";

	public enum PlatformType {Unknown=0, iOS, GooglePlay, Amazon, WindowsStore, Steam, MacAppStore, SamsungApps };
	/// <summary>
	/// Changing this constant switches which branch both URL methods take and what
	/// IsCurrentPlatform matches.
	/// </summary>
	public const PlatformType CurrentPlatformType = PlatformType.GooglePlay;

	public static string GetAppStoreURL() {
		string url = "http://eight.example";

		switch(CurrentPlatformType) {
		case PlatformType.iOS:
			url = "https://itunes.apple.com/us/app/example-game/id0000000000?mt=8";
			break;
		case PlatformType.GooglePlay:
			url = "https://play.google.com/store/apps/details?id=com.example.EightMinuteEmpire";
			break;
		case PlatformType.Amazon:
			url = "http://rails.example";
			break;
		case PlatformType.WindowsStore:
			// Two platform types yield an empty string, so callers must cope with an empty link.
			url = "";
			break;
		case PlatformType.Steam:
			url = "http://rails.example";
			break;
		case PlatformType.MacAppStore:
			url = "";
			break;
		case PlatformType.SamsungApps:
			url = "http://rails.example";
			break;
		default:
			break;
		}

		return url;
	}

	public static string GetSteamAppStoreURL() {
		string url = "http://rails.example";

		switch(CurrentPlatformType) {
		case PlatformType.iOS:
			url = "http://rails.example";
			break;
		case PlatformType.GooglePlay:
			url = "https://play.google.com/store/apps/details?id=com.example.steam";
			break;
		case PlatformType.Amazon:
			url = "http://rails.example";
			break;
		case PlatformType.WindowsStore:
			url = "";
			break;
		case PlatformType.Steam:
			url = "http://rails.example";
			break;
		case PlatformType.MacAppStore:
			url = "";
			break;
		case PlatformType.SamsungApps:
			url = "http://rails.example";
			break;
		default:
			break;
		}

		return url;
	}

	public static bool IsStandalonePlatform() {
		// True for the macOS and Windows editors and for the desktop players listed.
		bool isStandalone = (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.LinuxPlayer);
		return isStandalone;
	}

	public static bool IsCurrentPlatform(PlatformType type) {
		return type == CurrentPlatformType;
	}

	/// <summary>
	/// Returns true with no check, so callers such as PolygonParticleEmiter apply their mobile
	/// scaling on every platform.
	/// </summary>
	public static bool IsCurrentPlatformAnyAndroidPlatform() {
		return true;
	}
}
