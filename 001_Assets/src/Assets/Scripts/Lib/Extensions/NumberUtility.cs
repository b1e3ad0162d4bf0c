/// <summary>
/// Shortens a value with a thousands suffix by flooring it, dividing by 1000 per step up to "Dc",
/// then truncating rather than rounding to digits decimals: 1239999 with 2 digits becomes 1.239999,
/// then 1.23, giving "1.23M"; Round to 9 places first stops float error such as 122.9999999
/// flooring too low, and values under 1000 print as whole numbers.
/// </summary>
public static class NumberUtility
{
	static readonly string[] units = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

	// 1234567 -> "1.23M"
	public static string FormatUnit(double value, int digits, bool isFixed)
	{
		value = System.Math.Floor(value);
		int unit = 0;
		while (value >= 1000 && unit < units.Length - 1)
		{
			value /= 1000;
			unit++;
		}

		double scale = System.Math.Pow(10, unit == 0 ? 0 : digits);
		value = System.Math.Floor(System.Math.Round(value * scale, 9)) / scale;
		string format = unit == 0 ? "0" : "0." + new string('#', digits);
		return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + units[unit];
	}
}
