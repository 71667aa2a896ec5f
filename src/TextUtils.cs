/*
 * Turns raw floats and doubles into short display strings, with the unit chosen by magnitude. Each
 * value formatter (Mass, Length, Area, Volume, Power) has a units partner with the same
 * thresholds, so callers concatenate the two; changing a threshold in one requires the same change
 * in the other. Format picks the decimal places, Dollars adds a suffix and trims trailing zeros,
 * and Collapse expands bracketed random choices. The static constructor runs the self-tests on
 * first use of the class.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public static class TextUtils {
	/// <summary>
	/// Any failing self-test logs its error the first time any member of this class is touched.
	/// </summary>
	static TextUtils() {
		RunUnitTests();
	}

	/// <summary>
	/// Decimal places shrink as magnitude grows: 4.2 gives "4.20", 42 gives "42.0", and 4200 gives
	/// "4 200" with no decimals.
	/// </summary>
	public static string Format(float number) {
		if (number < 10 && number > -10) {
			return string.Format(CultureInfo.InvariantCulture, "{0:0.00}", number);
		}

		if (number < 100 && number > -100) {
			return string.Format(CultureInfo.InvariantCulture, "{0:0.0}", number);
		}

		// The invariant culture is cloned so the group separator can become a space without
		// altering the shared instance.
		var clone = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
		clone.NumberGroupSeparator = " ";

		return number.ToString("0,0", clone);
	}

	public static string Mass(float massInKg) {
		// Below 1 kg the value is shown in grams: 0.42 becomes 420, then Format gives "420".
		if (massInKg < 1) {
			return Format(massInKg * 1000);
		}

		if (massInKg < 1000) {
			return Format(massInKg);
		}

		if (massInKg < 1000E3f) {
			return Format(massInKg * 0.001f);
		}

		if (massInKg < 1E9) {
			return Format(massInKg * 1E-6f);
		}

		return Format(massInKg * 1E-9f);
	}

	public static string MassUnits(float massInKg) {
		if (massInKg < 1) {
			return "g";
		}

		if (massInKg < 1000) {
			return "kg";
		}

		if (massInKg < 1000E3f) {
			return "t";
		}

		if (massInKg < 1E9) {
			return "Kt";
		}

		return "Mt";
	}

	public static string Length(float lengthInM) {
		if (lengthInM < 1) {
			return Format(lengthInM * 100);
		}

		if (lengthInM < 1000) {
			return Format(lengthInM);
		}

		return Format(lengthInM * 0.001f);
	}

	public static string LengthUnits(float lengthInM) {
		if (lengthInM < 1) {
			return "cm";
		}

		if (lengthInM < 1000) {
			return "m";
		}

		return "km";
	}

	public static string Area(float areaInM2) {
		if (areaInM2 < 1E6f) {
			return Format(areaInM2);
		}

		return Format(areaInM2 * 1E-6f);
	}

	public static string AreaUnits(float areaInM2) {
		if (areaInM2 < 1E6f) {
			return "m²";
		}

		return "km²";
	}

	public static string Volume(float volInM3) {
		if (volInM3 < 1E9f) {
			return Format(volInM3);
		}

		return Format(volInM3 * 1E-9f);
	}

	public static string VolumeUnits(float volInM3) {
		if (volInM3 < 1E9f) {
			return "m³";
		}

		return "km³";
	}

	/// <summary>
	/// Power is the active output of a system in watts, i.e. thrust or solar output.
	public static string Power(float watts) {
		// Thresholds use the absolute value so negative power picks the same unit; -12300 W gives
		// "-12.3" plus "kW".
		float w = Mathf.Abs(watts);

		if (w < 1000) {
			return Format(watts);
		}

		if (w < 1E6f) {
			return Format(watts * 0.001f);
		}

		return Format(watts * 1E-6f);
	}

	/// <summary>
	/// Power is the active output of a system in watts, i.e. thrust or solar output.
	public static string PowerUnits(float watts) {
		watts = Mathf.Abs(watts);

		if (watts < 1000) {
			return "W";
		}

		if (watts < 1E6f) {
			return "kW";
		}

		return "MW";
	}

	/// <summary>
	/// Translates the dollar amount into human-readable text.
	/// </summary>
	public static string Dollars(double dollars) {
		double dollarsAbs = Math.Abs(dollars);

		string result;

		// Each bracket divides down to the unit before Format, so 420000 becomes 420, formatted as
		// "420" plus " K".
		if (dollarsAbs < 100000.0) {
			result = "$" + Format((float)dollars);									// $24 765
		} else if (dollarsAbs < 1000000.0) {
			result = "$" + Format((float)(dollars / 1000.0)) + " K";				// $420 K
		} else if (dollarsAbs < 1000000000.0) {
			result = "$" + Format((float)(dollars / 1000000.0)) + " M";			// $420.25 M
		} else {
			result = "$" + Format((float)(dollars / 1000000000.0)) + " B";		// $42 000 000 000 -> $42 000 B
		}

		// Trimming can only affect the unsuffixed branch, since suffixed results end in a letter;
		// 42 formats to "$42.0", which becomes "$42".
		if (result.EndsWith(".00")) {
			result = result.Substring(0, result.Length - 3);
		} else if (result.EndsWith(".0")) {
			result = result.Substring(0, result.Length - 2);
		}

		return result;
	}

	public static string Collapse(string stringWithOpts) {
		// Matches the leftmost bracket pair whose content has no closing bracket; group 1 is the
		// text between them.
		var regex = new Regex(@"\[([^\]]*)\]");

		while (true) {
			Match m = regex.Match(stringWithOpts);

			if (!m.Success) {
				break;
			}

			// The content splits on '|'; empty brackets yield one empty option, so "[]" is simply
			// removed.
			string[] opts = m.Groups[1].ToString().Split('|');
			string replaceWith = opts[UnityEngine.Random.Range(0, opts.Length)];

			// Only the first match is replaced per pass; the loop then searches again until no
			// bracket pair remains.
			stringWithOpts = stringWithOpts.Substring(0, m.Index) + replaceWith + stringWithOpts.Substring(m.Index + m.Length);
		}

		return stringWithOpts;
	}

	private static void AssertEqual(string actual, string expected) {
		if (expected != actual) {
			Debug.LogError("TextUtils unit test failure: expected \"" + expected + "\", but got \"" + actual + "\"");
		}
	}

	public static void RunUnitTests() {
		// Collapse
		string promptText = Collapse("[ham|tuna] [sandwich|salad]");
		// Collapse picks options randomly, so any of the four combinations counts as a pass.
		if (promptText != "ham sandwich"
			&& promptText != "tuna sandwich"
			&& promptText != "ham salad"
			&& promptText != "tuna salad") {
			Debug.LogError("TextUtils.RunUnitTests: failed Collapse: " + promptText);
		}

		// Mass
		AssertEqual(TextUtils.Mass(420 * 0.001f) + TextUtils.MassUnits(420 * 0.001f), "420g");
		AssertEqual(TextUtils.Mass(42.0f) + TextUtils.MassUnits(42.0f), "42.0kg");
		AssertEqual(TextUtils.Mass(4.2f * 1000) + TextUtils.MassUnits(4.2f * 1000), "4.20t");
		AssertEqual(TextUtils.Mass(4.2f * 1E6f) + TextUtils.MassUnits(4.2f * 1E6f), "4.20Kt");
		AssertEqual(TextUtils.Mass(4.2f * 1E9f) + TextUtils.MassUnits(4.2f * 1E9f), "4.20Mt");

		// Power
		AssertEqual(TextUtils.Power(123.0f) + TextUtils.PowerUnits(123.0f), "123W");
		AssertEqual(TextUtils.Power(-12.3f * 1000) + TextUtils.PowerUnits(-12.3f * 1000), "-12.3kW");
		AssertEqual(TextUtils.Power(12.3f * 1E6f) + TextUtils.PowerUnits(12.3f * 1E6f), "12.3MW");

		// Dollars
		AssertEqual(Dollars(42.0), "$42");
		AssertEqual(Dollars(4200.0), "$4 200");
		AssertEqual(Dollars(42000.0), "$42 000");
		AssertEqual(Dollars(420000.0), "$420 K");
		AssertEqual(Dollars(4200000.0), "$4.20 M");
		AssertEqual(Dollars(4020000.0), "$4.02 M");
		AssertEqual(Dollars(420000000.0), "$420 M");
		AssertEqual(Dollars(4200000000.0), "$4.20 B");
		AssertEqual(Dollars(4200000000000.0), "$4 200 B");
		AssertEqual(Dollars(42000000000000.0), "$42 000 B");
	}
}
