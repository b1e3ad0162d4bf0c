/*
 * Derives game numbers from App's tables: Num looks up an in_game_const value in App.num, and the
 * other methods combine such constants with levels, counts and stagedata cells. A missing constant
 * logs a warning and counts as 0, which zeroes any product it appears in.
 */
using UnityEngine;
using System.Globalization;

namespace VelriNex
{
	// 数値はすべて in_game_const(App.num) とテーブルから
	public static class Calc
	{
		public static double Num(string name)
		{
			float value;
			if (App.num != null && App.num.TryGetValue(name, out value))
			{
				// Going through decimal keeps the float's 7 significant digits, so 0.1f becomes
				// 0.1 rather than 0.100000001490116.
				return (double)(decimal)value;
			}
			Debug.LogWarning("in_game_const: " + name + " がありません");
			return 0;
		}

		// フロアの列の値 (周回ごとに loop_rate 倍)
		public static double FloorValue(long floor, int column)
		{
			int rows = App.stagedata.Length;
			long index = System.Math.Max(0, floor - 1);
			double value = 0;
			// The row is floor - 1 modulo the row count and the multiplier is loop_rate to the
			// number of full loops: with 10 rows and loop_rate 2, floor 23 uses the third row
			// times 4; an unparsable cell gives 0.
			double.TryParse(App.stagedata[index % rows][column], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value * System.Math.Pow(Num("loop_rate"), index / rows);
		}

		// 到達した進化段階の数 (chara_evo_lv_1, chara_evo_lv_2, ...)
		public static int EvoLevel(int lv)
		{
			int evo = 0;
			float need;
			while (App.num != null && App.num.TryGetValue("chara_evo_lv_" + (evo + 1), out need) && lv >= need)
			{
				evo++;
			}
			return evo;
		}

		public static double GetTapDamage(int lv)
		{
			return Num("tap_damage_base") * (1 + System.Math.Max(0, lv) * Num("tap_damage_rate"));
		}

		public static double GetCharaDamage(int id, int lv, double initSpeed)
		{
			if (lv <= 0)
			{
				return 0;
			}
			return initSpeed * Num("chara_damage_rate") * lv * System.Math.Pow(Num("chara_evo_damage_rate"), EvoLevel(lv));
		}

		public static double CostChara(double baseCost, long num, int id)
		{
			return System.Math.Floor(baseCost * System.Math.Pow(Num("chara_cost_rate"), System.Math.Max(0, num)));
		}

		public static double DamageSPAttackToEnemy()
		{
			double power = App.touchPower;
			foreach (double speed in App.charaSpeed)
			{
				power += speed;
			}
			return power * Num("sp_attack_rate");
		}

		public static double GetEnemyGold(long floor, bool isBoost, bool isTouch)
		{
			if (App.stagedata == null || App.stagedata.Length == 0)
			{
				return 0;
			}
			double gold = FloorValue(floor, 4);
			if (isBoost)
			{
				gold *= Num("boost_gold_rate");
			}
			if (isTouch)
			{
				gold *= Num("touch_gold_rate");
			}
			return System.Math.Floor(gold);
		}
	}
}
