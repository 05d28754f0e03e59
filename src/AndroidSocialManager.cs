using UnityEngine;

/// <summary>
/// Android sharing: Facebook and Twitter posts are handed to the device's share sheet, narrowed to
/// that app.
/// </summary>
public class AndroidSocialManager {
	
	public static AndroidSocialManager instance;
	
	public static string shareImageAppUrl = "SHARE_IMAGE_APP_URL_PLACEHOLDER";
	public static string shareImageCrazyCliffUrl = "SHARE_IMAGE_CRAZY_CLIFF_URL_PLACEHOLDER";
	public static string shareImageDangerousDojoUrl = "SHARE_IMAGE_DANGEROUS_DOJO_URL_PLACEHOLDER";
	public static string shareImageVenomousVolcanoUrl = "SHARE_IMAGE_VENOMOUS_VOLCANO_URL_PLACEHOLDER";
	public static string shareImageSmashingSumoUrl = "SHARE_IMAGE_SMASHING_SUMO_URL_PLACEHOLDER";
	public static string shareImagePiranhaPondUrl = "SHARE_IMAGE_PIRANHA_POND_URL_PLACEHOLDER";
	public static string shareImageMegaMountainUrl = "SHARE_IMAGE_MEGA_MOUNTAIN_URL_PLACEHOLDER";
	public static string shareImageTreacherousTrainUrl = "SHARE_IMAGE_TREACHEROUS_TRAIN_URL_PLACEHOLDER";
	public static string shareImageLadyLibertyUrl = "SHARE_IMAGE_LADY_LIBERTY_URL_PLACEHOLDER";
	
	public static void init() {
		if(instance == null) {
			instance = new AndroidSocialManager();
		}
	}
	
	/// <summary>
	/// Facebook takes no ready-made text with a picture file, so the picture goes as its address.
	/// </summary>
	public void FacebookPost(string text, string imageUrl) {
		AndroidSocialGate.StartShareIntentWithSubject("Share", text + "\n" + imageUrl, GlobalData.APP_SHARE_MAIL_SUBJECT, null, "facebook.katana");
	}
	
	public void TwitterPost(string text, Texture2D texture, int stageId) {
		AndroidSocialGate.StartShareIntentWithSubject("Share", text, GlobalData.APP_SHARE_MAIL_SUBJECT, texture, "twi");
	}
}
