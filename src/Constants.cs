/*
 * Holds game-wide tuning values in one place: physics layer numbers and masks, damage factors,
 * weapon and card progression tables, targeting limits, and shop and case timers. Apart from the
 * experience formula, every member is a constant or a static readonly array, read through the
 * class name.
 */
using UnityEngine;

public class Constants
{
	public const string UNITY_ADS = "YOUR_UNITY_ADS_GAME_ID";
	public const string ADMOB_BANNER_ID = "YOUR_ADMOB_BANNER_ID";
	public const string ADMOB_INTERSTITIAL_ID = "YOUR_ADMOB_INTERSTITIAL_ID";

	public const string AMPLITUDE_KEY = "YOUR_AMPLITUDE_KEY";

	public const float CAMERA_TARGET_DISTANCE = 1000f;

	public const int DEFAULT = 0;
	public const int PLAYER_LAYER = 8;
	public const int BULLET_LAYER = 9;
	public const int ENEMY_BULLET_LAYER = 10;
	public const int ENEMY_LAYER = 11;
	public const int BOMB_LAYER = 12;
	public const int MISSION_LAYER = 13;
	public const int TREE_LAYER = 14;
	public const int FRIENDLY_BULLET_LAYER = 15;
	public const int FORSE_FIELD = 16;
	public const int COLLECTABLE_ITEMS = 17;
	public const int WORLD_BORDER = 18;
	public const int HIT_LAYER_MASK = 122625;
	public const int TARGET_LAYER_MASK = 18689;
	public const int CAMERA_HIT_LAYER_MASK = 18433;

	public const float FLIP_DAMAGE_PER_SECOND = 5f;
	public const float RAM_DAMAGE_KOEF = 16000f;
	public const float EXPLOSION_FORCE_DAMPING = 0.00001f;
	public const float FALL_DAMAGE_DAMPING = 40f;

	// Weapons data
	public static readonly int[] WEAPON_SLOTS_LEVEL = { 0, 0, -1, 5, 15, 25 };
	/// <summary>
	/// Experience needed for a level. Levels 2 and below need 1000, and each higher level adds 500
	/// × 1.1^(level−2) to the level before it. So level 3 needs 1000 + 550 = 1550 and level 4 needs
	/// 1550 + 605 = 2155. The call recurses once per level above 2.
	/// </summary>
	public static float ExpToLevel(int level) { if(level<=2) return 1000f; return ExpToLevel(level-1)+500f*Mathf.Pow(1.1f,level-2);}
	/// <summary>
	/// From the third entry on, each value is the sum of the two before it (3+5=8, 5+8=13). Like
	/// CARD_LEVEL_PRICE, it has 11 entries.
	/// </summary>
	public static readonly int[] CARD_LEVEL_COUNT = { 3, 5, 8, 13, 21, 34, 55, 89, 144, 233, 377 };
	public static readonly int[] CARD_LEVEL_PRICE = { 50, 200, 500, 1500, 3000, 7000, 15000, 35000, 70000, 150000, 300000 };

	// Targeting params
	public const int SHOTGUN_COUNT = 9;
	public const float SHOTGUN_SCATTER = 0.03f;
	public const float MACHINEGUN_DELAY = 0.2f;
	public const float SPECIAL_DELAY = 1f;
	public const float TANK_MAX_HEALTH = 100f;
	public const float AUTOTARGET_DISTANCE = 300f;
	public const float AUTOTARGET_MAX_ANGLE = 30f;
	public const float AUTOTARGET_MIN_ANGLE = 2f;
	public const int CARD_MAX_LEVEL = 12;

	//Caskes
	public const int MAX_SIMPLE_CASE_COUNT = 4;
	/// <summary>
	/// Works out to 1/600, about 0.00167.
	/// </summary>
	public const float CASE_OPEN_PRICE_KOEF = (1.0f/60.0f)/10.0f;
	public const int FREE_CASE = 0;
	public const int BATTLE_CASE = 1;
	/// <summary>
	/// Four hours in seconds, which is 14400.
	/// </summary>
	public const int FREE_CASE_TIME = 60 * 60 * 4;
	/// <summary>
	/// One day in seconds, which is 86400.
	/// </summary>
	public const int BATTLE_CASE_TIME = 60 * 60 * 24;
	public const int BATTLE_CASE_MEDALS = 10;
	public const string TIME_SERVER_ADRESS = @"http://api.timeservice.example/timestamp.php";
	/// <summary>
	/// The chance per shop slot of a rare card. ShopWindowPurchasesList.GenerateCards multiplies it
	/// by a counter that grows after each generation with no rare card.
	/// </summary>
	public const float SHOP_CARD_GENERATE_RARE_CHANCE = 0.065f;
	public const float AD_REWARD_KOEF = 2f;
	public const float MONEY_EXCHANGE_KOEF = 0.002f;
	public static readonly int[] DUEL_LEVELS_REQ = { 1, 2, 3 };


	public const float RAYCAST_MAX_DISTANCE = 1000f;
}
