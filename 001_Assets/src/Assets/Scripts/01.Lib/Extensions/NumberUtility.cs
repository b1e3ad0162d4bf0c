public static class NumberUtility
{
	static readonly string[] units = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

	// 1234567 -> "1.23M". isFixed なら小数を digits 桁そろえる
	public static string FormatUnit(double value, int digits, bool isFixed)
	{
		if (double.IsNaN(value) || double.IsInfinity(value))
		{
			return "0";
		}
		string sign = value <= -1 ? "-" : string.Empty;
		value = System.Math.Floor(System.Math.Abs(value));
		if (value >= System.Math.Pow(1000, units.Length))
		{
			return sign + value.ToString("0.##E+0", System.Globalization.CultureInfo.InvariantCulture);
		}

		int unit = 0;
		while (value >= 1000)
		{
			value /= 1000;
			unit++;
		}

		double scale = System.Math.Pow(10, unit == 0 ? 0 : System.Math.Max(0, digits));
		value = System.Math.Floor(value * scale) / scale;
		string format = unit == 0 || digits <= 0 ? "0" : "0." + new string(isFixed ? '0' : '#', digits);
		return sign + value.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + units[unit];
	}
}
