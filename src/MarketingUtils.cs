/*
 * Opens sharing and store review for the app, using the iOS link on iPhone and the Android link
 * otherwise.
 */
using UnityEngine;

public class MarketingUtils {

	public static void Share() {
		string url = GameDefine.ANDROID_URL;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			url = GameDefine.IOS_URL;
		}
		SocialConnector.Share(GameDefine.NAME, url);
	}

	/// <summary>
	/// Does nothing on platforms other than Android and iPhone.
	/// </summary>
	public static void Review() {
		if (Application.platform == RuntimePlatform.Android) {
			Application.OpenURL(GameDefine.ANDROID_URL);
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
		    Application.OpenURL(GameDefine.IOS_URL);
        }
    }
}
