/// <summary>
/// Static constants for the app: its display name, the store links used for sharing and review,
/// advertising identifiers, and the names of the background music and sound-effect clips.
/// </summary>
public class GameDefine {

    public static readonly string NAME              = "東方ナンプレ";
	public static readonly string ANDROID_URL       = "market://details?id=com.soltetra.sudoku";
    public static readonly string IOS_APP_ID        = "YOUR_IOS_APP_ID";
    /// <summary>
    /// Static initializers run in declaration order, so IOS_APP_ID is set before this concatenation
    /// reads it; declaring it below this field would join null, which concatenates as empty.
    /// </summary>
    public static readonly string IOS_URL           = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id="
                                                    + IOS_APP_ID
                                                    + "&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
	public static readonly string UNITY_ADS_ZONE_ID = "rewardedVideo";

	public static readonly string ANDROID_INTERSTITIAL_API_KEY = "YOUR_ANDROID_INTERSTITIAL_API_KEY";
	public static readonly string ANDROID_INTERSTITIAL_SPOT_ID = "YOUR_ANDROID_INTERSTITIAL_SPOT_ID";
	public static readonly string IOS_INTERSTITIAL_API_KEY = "YOUR_IOS_INTERSTITIAL_API_KEY";
    public static readonly string IOS_INTERSTITIAL_SPOT_ID = "YOUR_IOS_INTERSTITIAL_SPOT_ID";

    public static readonly string BGM_MAIN          = "tie_no_wa";
    public static readonly string SE_PUT            = "Motion-Pop08-1";
    public static readonly string SE_CLEAR          = "Shortbridge15-1";
    public static readonly string SE_GAME_OVER      = "one12";
    public static readonly string SE_ERASE          = "button26";
}
