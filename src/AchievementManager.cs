/*
 * Sends achievement unlocks, achievement progress and leaderboard scores to one of two store
 * services, chosen on each call by GlobalData.isAmazonStore. Callers pass one of the static
 * two-string id arrays to updateAchievement, which takes index 1 for the Amazon client and index 0
 * for GooglePlayManager. Unlocks are remembered by array reference on the singleton that instance
 * creates lazily, until init clears them. updateLeaderboard takes a single id, keeps no state, and
 * submits every score it is given.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reports achievements and leaderboard scores to the store's game service: Google Play games, or
/// GameCircle in the Amazon build. Each id holds one id per store, Google Play first. Many calls
/// repeat every frame, so an achievement already unlocked is not reported again.
/// </summary>
public class AchievementManager {

	/// <summary>
	/// Backing field for instance; it stays null until instance is first read.
	/// </summary>
	private static AchievementManager manager;

	/// <summary>
	/// A single id rather than a pair: updateLeaderboard passes it unchanged to whichever store is
	/// active.
	/// </summary>
	public static string RemixLeaderboard = "PLAY_REMIX_LEADERBOARD_PLACEHOLDER";

	/// <summary>
	/// The unlocked list matches these arrays by reference, so callers must pass these same fields;
	/// a new array holding equal strings counts as a different achievement.
	/// </summary>
	public static string[] AJugFillsDropByDrop = { "PLAY_A_JUG_FILLS_DROP_BY_DROP_PLACEHOLDER", "AMAZON_A_JUG_FILLS_DROP_BY_DROP_PLACEHOLDER" };
	public static string[] AndThenThereWasOne = { "PLAY_AND_THEN_THERE_WAS_ONE_PLACEHOLDER", "AMAZON_AND_THEN_THERE_WAS_ONE_PLACEHOLDER" };
	public static string[] BeWaterMyFriend = { "PLAY_BE_WATER_MY_FRIEND_PLACEHOLDER", "AMAZON_BE_WATER_MY_FRIEND_PLACEHOLDER" };
	public static string[] BirdSighting = { "PLAY_BIRD_SIGHTING_PLACEHOLDER", "AMAZON_BIRD_SIGHTING_PLACEHOLDER" };
	public static string[] BlackBelt = { "PLAY_BLACK_BELT_PLACEHOLDER", "AMAZON_BLACK_BELT_PLACEHOLDER" };
	public static string[] BlindedByTheLight = { "PLAY_BLINDED_BY_THE_LIGHT_PLACEHOLDER", "AMAZON_BLINDED_BY_THE_LIGHT_PLACEHOLDER" };
	public static string[] BlueBelt = { "PLAY_BLUE_BELT_PLACEHOLDER", "AMAZON_BLUE_BELT_PLACEHOLDER" };
	public static string[] BrownBelt = { "PLAY_BROWN_BELT_PLACEHOLDER", "AMAZON_BROWN_BELT_PLACEHOLDER" };
	public static string[] ChooChoo = { "PLAY_CHOO_CHOO_PLACEHOLDER", "AMAZON_CHOO_CHOO_PLACEHOLDER" };
	public static string[] CrazyCliffMaster = { "PLAY_CRAZY_CLIFF_MASTER_PLACEHOLDER", "AMAZON_CRAZY_CLIFF_MASTER_PLACEHOLDER" };
	public static string[] DangerousDojoMaster = { "PLAY_DANGEROUS_DOJO_MASTER_PLACEHOLDER", "AMAZON_DANGEROUS_DOJO_MASTER_PLACEHOLDER" };
	public static string[] DontGetBurned = { "PLAY_DONT_GET_BURNED_PLACEHOLDER", "AMAZON_DONT_GET_BURNED_PLACEHOLDER" };
	public static string[] FallSevenTimesStandUpEight = { "PLAY_FALL_SEVEN_TIMES_STAND_UP_EIGHT_PLACEHOLDER", "AMAZON_FALL_SEVEN_TIMES_STAND_UP_EIGHT_PLACEHOLDER" };
	public static string[] Fatality = { "PLAY_FATALITY_PLACEHOLDER", "AMAZON_FATALITY_PLACEHOLDER" };
	public static string[] FishFood = { "PLAY_FISH_FOOD_PLACEHOLDER", "AMAZON_FISH_FOOD_PLACEHOLDER" };
	public static string[] FoodFight = { "PLAY_FOOD_FIGHT_PLACEHOLDER", "AMAZON_FOOD_FIGHT_PLACEHOLDER" };
	public static string[] FoughtPiranhasAndWon = { "PLAY_FOUGHT_PIRANHAS_AND_WON_PLACEHOLDER", "AMAZON_FOUGHT_PIRANHAS_AND_WON_PLACEHOLDER" };
	public static string[] GreenBelt = { "PLAY_GREEN_BELT_PLACEHOLDER", "AMAZON_GREEN_BELT_PLACEHOLDER" };
	public static string[] HawkEye = { "PLAY_HAWK_EYE_PLACEHOLDER", "AMAZON_HAWK_EYE_PLACEHOLDER" };
	public static string[] HumanPogoStick = { "PLAY_HUMAN_POGO_STICK_PLACEHOLDER", "AMAZON_HUMAN_POGO_STICK_PLACEHOLDER" };
	public static string[] InvincibleMaster = { "PLAY_INVINCIBLE_MASTER_PLACEHOLDER", "AMAZON_INVINCIBLE_MASTER_PLACEHOLDER" };
	public static string[] LadyLibertyMaster = { "PLAY_LADY_LIBERTY_MASTER_PLACEHOLDER", "AMAZON_LADY_LIBERTY_MASTER_PLACEHOLDER" };
	public static string[] MaybeTakeABreak = { "PLAY_MAYBE_TAKE_A_BREAK_PLACEHOLDER", "AMAZON_MAYBE_TAKE_A_BREAK_PLACEHOLDER" };
	public static string[] MegaMountainMaster = { "PLAY_MEGA_MOUNTAIN_MASTER_PLACEHOLDER", "AMAZON_MEGA_MOUNTAIN_MASTER_PLACEHOLDER" };
	public static string[] NeverGiveUp = { "PLAY_NEVER_GIVE_UP_PLACEHOLDER", "AMAZON_NEVER_GIVE_UP_PLACEHOLDER" };
	public static string[] NoRageQuitForYou = { "PLAY_NO_RAGE_QUIT_FOR_YOU_PLACEHOLDER", "AMAZON_NO_RAGE_QUIT_FOR_YOU_PLACEHOLDER" };
	public static string[] OkayNowWereImpressed = { "PLAY_OKAY_NOW_WERE_IMPRESSED_PLACEHOLDER", "AMAZON_OKAY_NOW_WERE_IMPRESSED_PLACEHOLDER" };
	public static string[] OrangeBelt = { "PLAY_ORANGE_BELT_PLACEHOLDER", "AMAZON_ORANGE_BELT_PLACEHOLDER" };
	public static string[] Perfect10 = { "PLAY_PERFECT10_PLACEHOLDER", "AMAZON_PERFECT10_PLACEHOLDER" };
	public static string[] PhewThatWasClose = { "PLAY_PHEW_THAT_WAS_CLOSE_PLACEHOLDER", "AMAZON_PHEW_THAT_WAS_CLOSE_PLACEHOLDER" };
	public static string[] PiranhaPondMaster = { "PLAY_PIRANHA_POND_MASTER_PLACEHOLDER", "AMAZON_PIRANHA_POND_MASTER_PLACEHOLDER" };
	public static string[] PurpleBelt = { "PLAY_PURPLE_BELT_PLACEHOLDER", "AMAZON_PURPLE_BELT_PLACEHOLDER" };
	public static string[] SeemsImpossibleUntilItsDone = { "PLAY_SEEMS_IMPOSSIBLE_UNTIL_ITS_DONE_PLACEHOLDER", "AMAZON_SEEMS_IMPOSSIBLE_UNTIL_ITS_DONE_PLACEHOLDER" };
	public static string[] ShaolinMarshmallow = { "PLAY_SHAOLIN_MARSHMALLOW_PLACEHOLDER", "AMAZON_SHAOLIN_MARSHMALLOW_PLACEHOLDER" };
	public static string[] SirHaveYouBeenDrinking = { "PLAY_SIR_HAVE_YOU_BEEN_DRINKING_PLACEHOLDER", "AMAZON_SIR_HAVE_YOU_BEEN_DRINKING_PLACEHOLDER" };
	public static string[] SmashingSumoMaster = { "PLAY_SMASHING_SUMO_MASTER_PLACEHOLDER", "AMAZON_SMASHING_SUMO_MASTER_PLACEHOLDER" };
	public static string[] StrikeMeNot = { "PLAY_STRIKE_ME_NOT_PLACEHOLDER", "AMAZON_STRIKE_ME_NOT_PLACEHOLDER" };
	public static string[] SumoStrike = { "PLAY_SUMO_STRIKE_PLACEHOLDER", "AMAZON_SUMO_STRIKE_PLACEHOLDER" };
	public static string[] TakeABreakDrinkSomeTea = { "PLAY_TAKE_A_BREAK_DRINK_SOME_TEA_PLACEHOLDER", "AMAZON_TAKE_A_BREAK_DRINK_SOME_TEA_PLACEHOLDER" };
	public static string[] TheWayOfTheMaster = { "PLAY_THE_WAY_OF_THE_MASTER_PLACEHOLDER", "AMAZON_THE_WAY_OF_THE_MASTER_PLACEHOLDER" };
	public static string[] TooSoonToQuit = { "PLAY_TOO_SOON_TO_QUIT_PLACEHOLDER", "AMAZON_TOO_SOON_TO_QUIT_PLACEHOLDER" };
	public static string[] TrainSurfer = { "PLAY_TRAIN_SURFER_PLACEHOLDER", "AMAZON_TRAIN_SURFER_PLACEHOLDER" };
	public static string[] TreacherousTrainMaster = { "PLAY_TREACHEROUS_TRAIN_MASTER_PLACEHOLDER", "AMAZON_TREACHEROUS_TRAIN_MASTER_PLACEHOLDER" };
	public static string[] VenomousVolcanoMaster = { "PLAY_VENOMOUS_VOLCANO_MASTER_PLACEHOLDER", "AMAZON_VENOMOUS_VOLCANO_MASTER_PLACEHOLDER" };
	public static string[] YellowBelt = { "PLAY_YELLOW_BELT_PLACEHOLDER", "AMAZON_YELLOW_BELT_PLACEHOLDER" };
	public static string[] YouDidItNowTestYourMight = { "PLAY_YOU_DID_IT_NOW_TEST_YOUR_MIGHT_PLACEHOLDER", "AMAZON_YOU_DID_IT_NOW_TEST_YOUR_MIGHT_PLACEHOLDER" };
	public static string[] YouGotHeartKid = { "PLAY_YOU_GOT_HEART_KID_PLACEHOLDER", "AMAZON_YOU_GOT_HEART_KID_PLACEHOLDER" };
	public static string[] YoureOnARoll = { "PLAY_YOURE_ON_A_ROLL_PLACEHOLDER", "AMAZON_YOURE_ON_A_ROLL_PLACEHOLDER" };

	/// <summary>
	/// Holds only ids unlocked with unlock set to true during this session, so progress calls are
	/// never skipped; nothing here is saved to disk.
	/// </summary>
	private List<string[]> unlocked = new List<string[]>();

	/// <summary>
	/// The game never assigns it, so the first use makes it.
	/// </summary>
	public static AchievementManager instance {
		// The first read creates the manager, and every later read returns that same object for
		// the rest of the process.
		get {
			if(manager == null) {
				manager = new AchievementManager();
			}
			return manager;
		}
	}

	/// <summary>
	/// Forgets what this session has unlocked, so the next calls report again.
	/// </summary>
	public void init() {
		// After clearing, the next unlock of any achievement is reported to the store again.
		unlocked.Clear();
	}

	/// <summary>
	/// With unlock the achievement is unlocked at once; without, value is added to its progress, as
	/// the belts add the seconds reached.
	/// </summary>
	public void updateAchievement(string[] id, float value, bool unlock = false) {
		// Contains compares array references, searching the list in order; an id already unlocked
		// makes every later call a no-op, progress included.
		if(unlocked.Contains(id)) {
			return;
		}

		// The id is recorded before the store call, so it counts as unlocked even if the report
		// itself does not get through.
		if(unlock) {
			unlocked.Add(id);
			if(GlobalData.isAmazonStore) {
				// The Amazon client takes a percentage here, and 100 marks the achievement
				// complete.
				AGSAchievementsClient.UpdateAchievementProgress(id[1], 100f);
			} else {
				GooglePlayManager.instance.reportAchievement(id[0]);
			}
		} else {
			// Progress updates are not recorded, so each call reaches the store again.
			if(GlobalData.isAmazonStore) {
				// The value goes to Amazon unchanged as the new progress figure.
				AGSAchievementsClient.UpdateAchievementProgress(id[1], value);
			} else {
				// The cast truncates toward zero, so a value of 2.9 adds 2 steps and a value of
				// 0.5 adds none.
				GooglePlayManager.instance.incrementAchievement(id[0], (int)value);
			}
		}
	}

	/// <summary>
	/// Each call submits; nothing here compares the score with earlier ones.
	/// </summary>
	public void updateLeaderboard(string id, int score) {
		if(GlobalData.isAmazonStore) {
			AGSLeaderboardsClient.SubmitScore(id, score);
		} else {
			GooglePlayManager.instance.submitScore(id, score);
		}
	}
}
