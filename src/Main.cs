/*
 * Holds app-wide settings as static fields of GlobalData: store links, share messages, platform
 * and device flags, and a screen scale ratio. Main.Start calls GlobalData.init, which picks the
 * Android store link, builds the remix share message from the saved score, measures the screen and
 * sets the platform and device flags. Start then keeps the purchase manager alive when needed,
 * registers the analytics keys for the chosen store and loads StartScreen. Until init runs,
 * APP_LINK_ANDROID is empty, SHARE_TEXT_REMIX is null and all flags are false.
 */
using UnityEngine;

public static class GlobalData
{

    /// <summary>
    /// Selects the store-specific link, purchase manager and analytics keys in init and Start.
    /// </summary>
    public static bool isAmazonStore = false;
	
    public static string APP_LINK_IOS = "http://appstore.com/balanceoftheshaolin";
    public static string APP_LINK_ANDROID = string.Empty;

    public static string APP_LINK_PLAYSTORE = "http://play.google.com/store/apps/details?id=com.brilaro.balance.of.the.shaolin";
    public static string APP_LINK_AMAZON = "http://www.amazon.com/gp/mas/dl/android?p=com.brilaro.balance.of.the.shaolin";

    public static string STORE_DEEPLINK_PLAY = ("market://details?id=com.brilaro.balance.of.the.shaolin");
    public static string STORE_DEEPLINK_AMAZON = ("amzn://apps/android?p=com.brilaro.balance.of.the.shaolin");
	
	
    public static string APP_SHARE_TEXT = "\"Balance of the Shaolin\"\nCan you master the Balance?\n";
    public static string APP_SHARE_MAIL_SUBJECT = "Balance of the Shaolin";
    public static string SHARE_TEXT1 = "I just mastered the Crazy Cliff in \"Balance of the Shaolin\".";
    public static string SHARE_TEXT2 = "I just mastered the Dangerous Dojo in \"Balance of the Shaolin\".";
    public static string SHARE_TEXT3 = "I just mastered the Venomous Volcano in \"Balance of the Shaolin\".";
    public static string SHARE_TEXT4 = "I just mastered the Smashing Sumo in \"Balance of the Shaolin\".";
    public static string SHARE_TEXT5 = "I just mastered the Piranha Pond in \"Balance of the Shaolin\".";
    public static string SHARE_TEXT6 = "I just mastered the Mega Mountain in \"Balance of the Shaolin\".";
    public static string SHARE_TEXT7 = "I just mastered the Treacherous Train in \"Balance of the Shaolin\".";
    public static string SHARE_TEXT8 = "I just mastered the Lady Liberty in \"Balance of the Shaolin\".";
    public static string SHARE_TEXT_REMIX;
    public static string SHARE_TEXT_REMIX_PART1 = "I balanced for ";
    public static string SHARE_TEXT_REMIX_PART2 = " seconds. How long can you endure?";
    public static string SHARE_TEXT_FB_ANDROID = "Balance your way to glory! Can you become the next Shaolin master?!";

    public static float screenSizeInch;
    public static bool deviceIsTablet;
    public static bool deviceIsPhone;
    public static bool platformIsIOS;
    public static bool platformIsAndroid;

    public static float originScreenWidth = 1024;

    public static float originScreenHeight = 768;

    /// <summary>
    /// Computed once, when the class is first touched, and init never refreshes it; a 2048x1536
    /// screen gives (2, 1.5).
    /// </summary>
    public static Vector2 scaleRatio = new Vector2(Screen.width / originScreenWidth, Screen.height / originScreenHeight);

    public static void init()
    {
        if(isAmazonStore)
        {
            APP_LINK_ANDROID = APP_LINK_AMAZON;
        }else
        {
            APP_LINK_ANDROID = APP_LINK_PLAYSTORE;
        }

        SHARE_TEXT_REMIX = SHARE_TEXT_REMIX_PART1 + PlayerPrefs.GetInt("remixScore") + SHARE_TEXT_REMIX_PART2;
        // Diagonal pixels divided by dots per inch; 1920x1080 at 440 dpi gives about 2203 / 440 ≈
        // 5.0 inches, which counts as a phone below.
        screenSizeInch = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height)/Screen.dpi;
        Application.targetFrameRate = 30;

        // Every platform other than iPhone, the editor included, is treated as Android.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platformIsIOS = true;
            platformIsAndroid = false;
        } else {
            platformIsIOS = false;
            platformIsAndroid = true;
        }


        // On iOS neither device flag is set, so both stay false.
        if (!platformIsIOS) {
            if (screenSizeInch >= 6f) {
                deviceIsTablet = true;
                deviceIsPhone = false;
            } else {
                deviceIsTablet = false;
                deviceIsPhone = true;

            }
        }
    }

}

public class Main : MonoBehaviour
{
	
    // Use this for initialization
    void Start() {
        GlobalData.init();
        if(GlobalData.isAmazonStore)
        {
            // This must happen before LoadLevel below, or the manager is destroyed with this
            // scene.
            DontDestroyOnLoad(GameObject.Find("AmazonIAPManager"));
        }

        if(GlobalData.isAmazonStore)
        {
            GA.API.Submit.SetupKeys("AMAZON_GAME_KEY_PLACEHOLDER", "AMAZON_SECRET_KEY_PLACEHOLDER");
        }else
        {
            GA.API.Submit.SetupKeys("PLAY_GAME_KEY_PLACEHOLDER", "PLAY_SECRET_KEY_PLACEHOLDER");
        }

        // Replaces the current scene.
        Application.LoadLevel("StartScreen");
    }
}
