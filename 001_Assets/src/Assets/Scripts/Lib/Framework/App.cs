/*
 * Holds the whole game state in static fields: tables from the server, save values mirrored into
 * User's PlayerPrefs store, the current floor's fighters and the screen's flags. Init resets all
 * of it to a new game and builds the arrays that AddDamage and JudgeCharaEvo index, so it has to
 * run before them. LoadFloorData picks the stagedata row for floor and fills enemy and friend
 * values through Calc. AddDamage then lowers enemyHP and, on a kill, records the win and pays gold
 * through AddProd. AddDamage, AddProd and SubProd write each total they change through
 * User.SetData at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelriNex
{
	public static class App
	{
		public static string confFileName = "bind.json";

		// サーバーから読み込むテーブル
		public static Dictionary<string, float> num;
		public static Dictionary<string, string[]> simplePopup;
		public static Dictionary<int, string> tapUnlockList;
		public static string[][] item;
		public static string[][] chara;
		/// <summary>
		/// Rows of string cells; LoadFloorData and Calc.FloorValue read row[1] to row[4] as numbers
		/// and row[6] to row[9] as ids.
		/// </summary>
		public static string[][] stagedata;
		public static string[] charaName;
		/// <summary>
		/// Created here as well as in Init, so GetLang returns an empty string before Init instead
		/// of throwing.
		/// </summary>
		static Dictionary<string, string> lang = new Dictionary<string, string>();

		// セーブデータ
		public static long floor;
		public static long stopFloor;
		public static int stage;
		public static int loopcnt;
		public static double prod;
		public static double ruikeiProd;
		public static double highProd;
		public static double ruikeiDamage;
		public static double touchRuikeiDamage;
		public static double highDamage;
		public static double touchPower;
		public static double friendHP;
		public static float spAttackTimer;
		public static float boostTimer;
		public static int tapCnt;
		public static int charaClassNum;
		public static int enemyEncountCnt;
		public static int winCnt;
		public static int loseCnt;
		public static string firstTimePlay;
		public static int[] charaNum;
		/// <summary>
		/// One entry per charaNum slot; Calc.DamageSPAttackToEnemy sums all of them.
		/// </summary>
		public static double[] charaSpeed;
		public static bool[] isTutorial;
		public static int[] cntLookedStory;
		public static int[] itemNum;
		/// <summary>
		/// Indexed by the enemy id of the stage row; AddDamage sets an entry when that enemy falls.
		/// </summary>
		public static bool[] bossCollectFlags;
		public static int[] battleCharaMap;
		public static long resumeTimer;
		public static long oldResumeTimer;

		// 現在のフロア
		public static double enemyHP;
		public static double EnemyMAXHP;
		public static double FriendMAXHP;
		public static double enemyAttack;
		/// <summary>
		/// Set only by LoadFloorData from row[7] of the current stage row.
		/// </summary>
		static int enemyID;
		public static int backgroundID;
		public static int spAttackID;
		public static float spAttackMax;
		public static int touchID;

		// 今のシーンの敵 (シーンが変わったら探しなおす)
		static GameObject boss;
		/// <summary>
		/// Cached lookup of the object named "BOSS"; Unity's == treats a destroyed object as null,
		/// so after a scene change the next get searches again, and GameObject.Find returns null
		/// when no active object has that name.
		/// </summary>
		public static GameObject BOSS
		{
			get
			{
				if (boss == null)
				{
					boss = GameObject.Find("BOSS");
				}
				return boss;
			}
		}

		// 画面の状態
		public static string sceneName;
		public static GameObject nowPopupObj;
		public static GameObject nowWindowObj;
		public static GameObject uiEventTouchObj;
		public static int selectPopupCharaID;
		public static int selectPopupCharaType;
		public static string selectPopupCharaMode;
		public static int selectPopupItemID;
		public static int selectStoryID;
		public static int storyPage;
		public static int StoryPageMAX;
		public static int naviID;
		public static string sharePath;
		public static int ItemRecoveryCapsuleID = 0;

		public static bool isInit;
		public static bool isFinish;
		public static bool isLoadingAnim;
		public static bool isTouchAble;
		public static bool isTouchAnim;
		public static bool isTouchClock;
		public static bool isInputWait;
		public static bool isMesBoxClick;
		public static bool isClearAnim;
		public static bool isCoinGetAnim;
		public static bool isEffectAnim;
		public static bool isGameOverAnim;
		public static bool isNextStageAnim;
		public static bool isRetryStageAnim;
		public static bool isStageStartAnim;
		public static bool isStoryModeAnim;
		public static bool isNegativeFeedBack;
		public static bool isPostBoost;
		public static bool isUpdatedCharaSpeed;

		// 起動時: 新しいゲームの状態にする(セーブデータはログイン後に UserToApp で読み込む)
		public static void Init()
		{
			// Refreshes the device language fields and zeroes User.chip for the new game.
			User.Load();

			num = new Dictionary<string, float>();
			simplePopup = new Dictionary<string, string[]>();
			tapUnlockList = new Dictionary<int, string>();
			lang = new Dictionary<string, string>();
			item = null;
			chara = null;
			stagedata = null;
			charaName = new string[] { string.Empty };

			// Floors and stages count from 1; LoadFloorData later derives stage and loopcnt from
			// floor.
			floor = 1;
			stopFloor = 1;
			stage = 1;
			loopcnt = 0;
			prod = ruikeiProd = highProd = 0;
			ruikeiDamage = touchRuikeiDamage = highDamage = 0;
			touchPower = friendHP = 0;
			spAttackTimer = boostTimer = 0;
			tapCnt = charaClassNum = enemyEncountCnt = winCnt = loseCnt = 0;
			// The "/" in a custom format is the culture's date separator, so the stored text
			// depends on the device culture.
			firstTimePlay = System.DateTime.Now.ToString("yyyy/MM/dd");
			resumeTimer = oldResumeTimer = 0;

			// -2:非表示 -1:表示のみ(購入不可) 0以上:レベル
			charaNum = new int[20];
			for (int i = 0; i < charaNum.Length; i++)
			{
				// Slots 0 and 1 start at level 0, slot 2 at -1 and the rest at -2: i = 2 gives -1,
				// i = 5 gives -2.
				charaNum[i] = i <= 1 ? 0 : i == 2 ? -1 : -2;
			}
			charaSpeed = new double[charaNum.Length];
			battleCharaMap = new int[15];
			isTutorial = new bool[15];
			cntLookedStory = new int[4];
			itemNum = new int[20];
			bossCollectFlags = new bool[20];

			enemyHP = EnemyMAXHP = FriendMAXHP = enemyAttack = 0;
			enemyID = backgroundID = spAttackID = touchID = 0;
			spAttackMax = 0;
			// Dropping the cached object makes the next BOSS read search the scene again.
			boss = null;

			sceneName = "HomeScene";
			nowPopupObj = nowWindowObj = uiEventTouchObj = null;
			selectPopupCharaID = selectPopupCharaType = selectPopupItemID = selectStoryID = 0;
			selectPopupCharaMode = "walk";
			storyPage = naviID = 0;
			sharePath = string.Empty;

			isInit = isFinish = isLoadingAnim = isTouchAble = false;
			isTouchAnim = isTouchClock = isInputWait = isMesBoxClick = false;
			isClearAnim = isCoinGetAnim = isEffectAnim = isGameOverAnim = false;
			isNextStageAnim = isRetryStageAnim = isStageStartAnim = isStoryModeAnim = false;
			isNegativeFeedBack = isPostBoost = isUpdatedCharaSpeed = false;
		}

		public static string GetLang(string key)
		{
			string text;
			// The null check comes first because Dictionary.TryGetValue throws on a null key;
			// missing keys also give an empty string.
			if (key != null && lang.TryGetValue(key, out text))
			{
				return text;
			}
			return string.Empty;
		}

		public static void UpdateLang(string key, string value)
		{
			// Adds or overwrites the entry; a null key throws.
			lang[key] = value;
		}

		// テキスト中の置換コード
		public static string Rep(string src)
		{
			// Only %newline% is replaced, with the platform's line break; a null src throws.
			return src.Replace("%newline%", System.Environment.NewLine);
		}

		// delta はマイナス値. 敵を倒したら true
		public static bool AddDamage(double delta, bool isTouch)
		{
			// An enemy already at 0 HP takes no more damage, so a kill is reported only once.
			if (enemyHP <= 0)
			{
				return false;
			}

			// delta is negative, so -delta is the hit, capped at the HP left and floored at 0:
			// delta -30 against 20 HP counts 20 damage, and a positive delta counts 0.
			double damage = System.Math.Max(0, System.Math.Min(-delta, enemyHP));
			enemyHP -= damage;
			ruikeiDamage += damage;
			User.SetData<double>("ruikeiDamage", ruikeiDamage);
			if (isTouch)
			{
				touchRuikeiDamage += damage;
				User.SetData<double>("touchRuikeiDamage", touchRuikeiDamage);
			}

			if (enemyHP > 0)
			{
				return false;
			}

			// Pinning HP at exactly 0 lets the guard at the top block a second kill on the same
			// enemy.
			enemyHP = 0;
			winCnt++;
			User.SetData<int>("winCnt", winCnt);
			// Ids outside the flag array are skipped instead of throwing.
			if (enemyID >= 0 && enemyID < bossCollectFlags.Length)
			{
				bossCollectFlags[enemyID] = true;
				User.SetData<bool>("bossCollectFlags_" + enemyID, true);
			}
			// Gold for this floor goes through AddProd, raised by the boost rate while boostTimer
			// is above 0 and by the touch rate when a tap made the kill.
			AddProd(Calc.GetEnemyGold(floor, boostTimer > 0, isTouch));
			return true;
		}

		/// <summary>
		/// Adds to current and lifetime production and raises highProd whenever current passes it;
		/// all three are saved.
		/// </summary>
		public static void AddProd(double value)
		{
			prod += value;
			ruikeiProd += value;
			if (prod > highProd)
			{
				highProd = prod;
			}
			User.SetData<double>("prod", prod);
			User.SetData<double>("ruikeiProd", ruikeiProd);
			User.SetData<double>("highProd", highProd);
		}

		// value はマイナス値
		public static void SubProd(double value)
		{
			// Adds the negative value and clamps at 0, so prod 50 with value -80 leaves 0; the
			// lifetime and high totals stay as they are.
			prod = System.Math.Max(0, prod + value);
			User.SetData<double>("prod", prod);
		}

		// 現在のフロアの敵と味方を用意する(周回ごとに stagedata を繰り返す)
		public static void LoadFloorData()
		{
			// Floors below 1 are raised to 1 so the modulo and division below stay in range.
			if (floor < 1)
			{
				floor = 1;
			}
			// Without a stage table nothing is loaded and the previous floor's values remain.
			if (stagedata == null || stagedata.Length == 0)
			{
				return;
			}

			// Rows repeat every loop: with 10 rows, floor 23 gives stage 3 and loopcnt 2.
			stage = (int)((floor - 1) % stagedata.Length) + 1;
			loopcnt = (int)((floor - 1) / stagedata.Length);
			string[] row = stagedata[stage - 1];

			// FloorValue reads the same row and multiplies by loop_rate once per completed loop,
			// so HP and attack grow each lap.
			EnemyMAXHP = Calc.FloorValue(floor, 1);
			enemyHP = EnemyMAXHP;
			FriendMAXHP = Calc.FloorValue(floor, 2);
			friendHP = FriendMAXHP;
			enemyAttack = Calc.FloorValue(floor, 3);
			// Each row needs at least ten cells; a cell that does not parse sets its field to 0,
			// since TryParse writes 0 on failure.
			int.TryParse(row[6], out backgroundID);
			int.TryParse(row[7], out enemyID);
			int.TryParse(row[8], out selectStoryID);
			int.TryParse(row[9], out spAttackID);
			spAttackMax = (float)Calc.Num("sp_attack_max");

			isClearAnim = false;
			isCoinGetAnim = false;
			isGameOverAnim = false;
			isRetryStageAnim = false;
			isNextStageAnim = false;
			// Clears the previous fight's animation flags and allows tapping for the new enemy.
			isTouchAble = true;

			// Counted once per call, so loading the same floor again counts another encounter.
			enemyEncountCnt++;
			User.SetData<int>("stage", stage);
			User.SetData<int>("loopcnt", loopcnt);
			User.SetData<double>("friendHP", friendHP);
			User.SetData<int>("enemyEncountCnt", enemyEncountCnt);
		}

		// レベルから進化段階の接尾辞 ("", "_v2", "_v3", ...)
		public static string JudgeCharaEvo(int charaID)
		{
			// charaID must be inside charaNum; levels below the first chara_evo_lv threshold give
			// 0 and an empty suffix.
			int evo = Calc.EvoLevel(charaNum[charaID]);
			return evo > 0 ? "_v" + (evo + 1) : string.Empty;
		}
	}
}
