/*
 * Static helpers that format, check and convert strings for display and input. Formatting methods
 * pad, cut, group and spell out numbers, mostly with the current culture's separators. The is...
 * validators call the framework parsers and turn any exception into false. The extension methods
 * turn text into nullable numbers, using IsNumeric as the gate before Convert, and map empty text,
 * -1 or 0 to null or 0 depending on the method.
 */
using System;

namespace WM_SportQuantum
{
	public static class StringUtils
	{
		public static string entblanken(string pEingabe)
		{
			return pEingabe.Replace(" ", "");
		}

		/// <summary>
		/// Trims, then forces the result to exactly laenge characters: right-aligned keeps the last
		/// characters or pads on the left, otherwise keeps the first ones or pads on the right.
		/// Only the first character of lueckenfueller is used, so an empty filler throws. Example:
		/// ("12345", "0", 3, true) gives "345"; ("7", "0", 3, true) gives "007".
		/// </summary>
		public static string FesteLaenge(string eingabe, string lueckenfueller, int laenge, bool rechtsbuendig)
		{
			string text = "";
			eingabe = eingabe.Trim();
			if (rechtsbuendig)
			{
				if (eingabe.Length > laenge)
				{
					text = eingabe.Substring(eingabe.Length - laenge);
				}
				else
				{
					text = eingabe.PadLeft(laenge, lueckenfueller.ToCharArray()[0]);
				}
			}
			else if (eingabe.Length > laenge)
			{
				text = eingabe.Substring(0, laenge);
			}
			else
			{
				text = eingabe.PadRight(laenge, lueckenfueller.ToCharArray()[0]);
			}
			return text;
		}

		public static string ByteToString(byte pEingabe)
		{
			return pEingabe.ToString();
		}

		/// <summary>
		/// Builds day.month.year with a two-digit day and month whatever the culture; day 5, month
		/// 3 starts "05.03.", and the year follows unpadded.
		/// </summary>
		public static string DateToString(DateTime pEingabe)
		{
			string text = "";
			if (pEingabe.Day < 10)
			{
				text += "0";
			}
			text = text + pEingabe.Day.ToString() + ".";
			if (pEingabe.Month < 10)
			{
				text += "0";
			}
			text = text + pEingabe.Month.ToString() + ".";
			return text + pEingabe.Year;
		}

		public static string WaehrungToString(decimal pEingabe)
		{
			return WaehrungToString((double)pEingabe);
		}

		public static string WaehrungToString(double pEingabe)
		{
			// Grouping and decimal separators come from the current culture, so 1234.5 shows as
			// "1,234.50" or "1.234,50".
			return pEingabe.ToString("#,##0.00");
		}

		public static string DoubleToString(double pEingabe)
		{
			return pEingabe.ToString("#,##0.00##################");
		}

		public static string IntToString(int pEingabe)
		{
			return pEingabe.ToString();
		}

		public static string ShortToString(short pEingabe)
		{
			return pEingabe.ToString();
		}

		public static string BetragGeschuetzt(double p_eingabe, int p_breite)
		{
			string sterne = "";
			string betrag = DoubleToString(p_eingabe);
			// Adds stars in front until the amount fills p_breite characters; a longer amount gets
			// no stars and is not cut. Example: 12.5 with width 8 formats to "12.50" (5
			// characters) and returns "***12.50".
			for (int i = 0; i < p_breite - betrag.Length; i++)
			{
				sterne += "*";
			}
			return sterne + betrag;
		}

		public static string BetragGeschuetzt(decimal p_eingabe, int p_breite)
		{
			return BetragGeschuetzt((double)p_eingabe, p_breite);
		}

		public static string ProzentToString(double pEingabe)
		{
			// The input is in percent units; dividing by 100 cancels the multiplication by 100
			// that the % format specifier performs, so 12.5 shows as 12.50 with the culture's
			// percent sign.
			pEingabe /= 100.0;
			return pEingabe.ToString("#,##0.00%");
		}

		public static bool isEmpty(string p_eingabe)
		{
			if (string.IsNullOrEmpty(p_eingabe))
			{
				return true;
			}
			return false;
		}

		public static bool isNull(object p_eingabe)
		{
			if (p_eingabe == null)
			{
				return true;
			}
			return false;
		}

		public static bool isDate(string p_eingabe)
		{
			// Parses with the current culture; null or unparsable text ends in the catch and gives
			// false.
			try
			{
				DateTime.Parse(p_eingabe);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool isByte(string p_eingabe)
		{
			try
			{
				byte.Parse(p_eingabe);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool isDecimal(string p_eingabe)
		{
			try
			{
				decimal.Parse(p_eingabe);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool isDouble(string p_eingabe)
		{
			try
			{
				double.Parse(p_eingabe);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool isShort(string p_eingabe)
		{
			try
			{
				short.Parse(p_eingabe);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool IsInt(string p_eingabe)
		{
			try
			{
				int.Parse(p_eingabe);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// int.Parse accepts surrounding whitespace and a leading sign, so "+5" passes here; zero,
		/// negative and non-integer text give false.
		/// </summary>
		public static bool IsIntGroesser0(string p_eingabe)
		{
			try
			{
				if (int.Parse(p_eingabe) > 0)
				{
					return true;
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Spells out the digits of the integer part one by one, each preceded by "-", and drops
		/// the fraction. Negative input starts with "-minus", and the result is padded with "-" up
		/// to p_breite. Example: -42.7 with width 20 gives "-minus-vier-zwei" (16 characters)
		/// followed by four dashes.
		/// </summary>
		public static string InWorten(double p_zahl, int p_breite)
		{
			long ganzzahl = (long)Math.Floor(Math.Abs(p_zahl));
			string ziffern = ganzzahl.ToString();
			string worte = "";
			string[] zahlwoerter = new string[10] { "null", "eins", "zwei", "drei", "vier", "fünf", "sechs", "sieben", "acht", "neun" };
			if (p_zahl < 0.0)
			{
				worte = "-minus";
			}
			for (int i = 0; i < ziffern.Length; i++)
			{
				string ziffer = ziffern.Substring(i, 1);
				if (ziffer != " ")
				{
					short ziffernwert = Convert.ToInt16(ziffer);
					worte = worte + "-" + zahlwoerter[ziffernwert];
				}
			}
			for (int j = worte.Length; j < p_breite; j++)
			{
				worte += "-";
			}
			return worte;
		}

		public static string InWorten(decimal p_zahl, int p_breite)
		{
			return InWorten((double)p_zahl, p_breite);
		}

		/// <summary>
		/// Accepts either one positive integer or a range "a-b" of two. A leading sign is rejected in
		/// either case. In the range case the split is at the first "-", so a negative first part
		/// cannot be written.
		/// </summary>
		public static bool IsVonBisGroesser0(string p_Eingabe)
		{
			if (IsIntGroesser0(p_Eingabe) && !p_Eingabe.Trim().StartsWith("-") && !p_Eingabe.Trim().StartsWith("+"))
			{
				return true;
			}
			// Reaching this point means the whole string is no positive integer; it is split at
			// the first "-". Example: "3-7" gives von "3" and bis "7" and returns true, while "5-"
			// leaves bis empty and returns false. The order of the bounds is not compared, so
			// "9-2" passes.
			int trenner = p_Eingabe.IndexOf("-");
			if (trenner < 0)
			{
				return false;
			}
			string von = p_Eingabe.Substring(0, trenner).Trim();
			string bis = p_Eingabe.Substring(trenner + 1, p_Eingabe.Length - trenner - 1).Trim();
			if (!IsIntGroesser0(von) || von.Trim().StartsWith("-") || von.Trim().StartsWith("+"))
			{
				return false;
			}
			if (!IsIntGroesser0(bis) || bis.Trim().StartsWith("-") || bis.Trim().StartsWith("+"))
			{
				return false;
			}
			return true;
		}

		public static string[] zerlegeText(string text, int zeilenlaenge)
		{
			System.Collections.ArrayList zeilen = new System.Collections.ArrayList();
			if (!string.IsNullOrEmpty(text))
			{
				if (text.Length <= zeilenlaenge)
				{
					zeilen.Add(text);
				}
				else
				{
					// Null or empty text gives an empty array. Each pass takes one character more
					// than the line length, so a space right after a full line can still be the
					// break; that space is dropped. If no space is found, the rest is added whole
					// and may exceed zeilenlaenge. Example: "aaa bbb ccc" with 5 gives "aaa",
					// "bbb", "ccc".
					do
					{
						string stueck = text.Substring(0, zeilenlaenge + 1);
						int leerzeichen = stueck.LastIndexOf(" ");
						if (leerzeichen < 0)
						{
							zeilen.Add(text);
							return (string[])zeilen.ToArray(typeof(string));
						}
						zeilen.Add(stueck.Substring(0, leerzeichen));
						text = text.Substring(leerzeichen, text.Length - leerzeichen).Trim();
					}
					while (text.Length > zeilenlaenge);
					zeilen.Add(text);
				}
			}
			return (string[])zeilen.ToArray(typeof(string));
		}

		public static string DateToMonatsnamen(DateTime d)
		{
			string text = "";
			// Returns German month names whatever the current culture.
			switch (d.Month)
			{
			case 1:
				text = "Januar";
				break;
			case 2:
				text = "Februar";
				break;
			case 3:
				text = "März";
				break;
			case 4:
				text = "April";
				break;
			case 5:
				text = "Mai";
				break;
			case 6:
				text = "Juni";
				break;
			case 7:
				text = "Juli";
				break;
			case 8:
				text = "August";
				break;
			case 9:
				text = "September";
				break;
			case 10:
				text = "Oktober";
				break;
			case 11:
				text = "November";
				break;
			case 12:
				text = "Dezember";
				break;
			}
			return text;
		}

		public static string NumericString(this string ss, string sFormat = "{0:#,##0.00}")
		{
			string result = string.Empty;
			// Parses with the current culture; text that is not a number comes back unchanged.
			if (double.TryParse(ss, out var zahl))
			{
				result = string.Format(System.Globalization.CultureInfo.CurrentCulture.NumberFormat, sFormat, zahl);
			}
			else
			{
				result = ss;
			}
			return result;
		}

		public static string NumericStringProzent(this decimal? mydecimal, string sFormat = "{0:#,##0.######}")
		{
			if (mydecimal.HasValue)
			{
				return string.Format(System.Globalization.CultureInfo.CurrentCulture.NumberFormat, sFormat, mydecimal);
			}
			return string.Empty;
		}

		public static string NumericStringOhneOderZweiKomma(this decimal? mydecimal)
		{
			if (mydecimal.HasValue)
			{
				string format = "{0:#,##0";
				// The check looks for a literal ",00", so it can only match where the culture's
				// decimal separator is a comma. There 5 gives "5" and 5.1 gives "5,10"; in other
				// cultures two decimals are always shown.
				if (!string.Format(System.Globalization.CultureInfo.CurrentCulture.NumberFormat, "{0:#,##0.00}", mydecimal).EndsWith(",00"))
				{
					format += ".00}";
				}
				else
				{
					format += ".##}";
				}
				return string.Format(System.Globalization.CultureInfo.CurrentCulture.NumberFormat, format, mydecimal);
			}
			return string.Empty;
		}

		public static int? NumericInteger(this string ss)
		{
			if (ss == string.Empty)
			{
				return null;
			}
			// Empty text gives null and non-numeric text gives 0; numeric text is converted as a
			// 16-bit value, so anything beyond that range throws.
			if (ss.IsNumeric())
			{
				return Convert.ToInt16(ss);
			}
			return 0;
		}

		public static string NumericStringMitLeer(this string ss, string sFormat = "{0:#,##0.00}")
		{
			string result = string.Empty;
			if (double.TryParse(ss, out var zahl))
			{
				result = string.Format(System.Globalization.CultureInfo.CurrentCulture.NumberFormat, sFormat, zahl);
			}
			else
			{
				result = ss;
			}
			// Zero shows as an empty string. Unparsable input also leaves zahl at 0, so it
			// comes back empty too, not echoed.
			if (zahl == 0.0)
			{
				result = "";
			}
			return result;
		}

		public static string NumericStringOhneKomma(this string ss)
		{
			if (!ss.IsNumeric())
			{
				return "";
			}
			// Non-numeric text gives an empty string; numbers are rounded to whole values with
			// grouping.
			return ss.NumericString("{0:#,##0}");
		}

		public static double? NumericDouble(this string ss)
		{
			if (ss == string.Empty)
			{
				return null;
			}
			if (ss.IsNumeric())
			{
				return Convert.ToDouble(ss);
			}
			return 0.0;
		}

		public static decimal? NumericDecimal(this string ss)
		{
			if (ss == string.Empty)
			{
				return null;
			}
			if (ss.IsNumeric())
			{
				return Convert.ToDecimal(ss);
			}
			return 0m;
		}

		public static long? NumericLong(this string ss)
		{
			if (ss == string.Empty)
			{
				return null;
			}
			if (ss.IsNumeric())
			{
				// Converts through Int32, so values outside the int range throw even though the
				// result type is long.
				return Convert.ToInt32(ss);
			}
			return 0L;
		}

		public static long? NumericLongFromKeyWithNullOrMinusEins(this string ss)
		{
			if (ss == string.Empty)
			{
				return null;
			}
			if (ss.IsNumeric())
			{
				int wert = Convert.ToInt32(ss);
				// Only positive values are returned; empty, non-numeric, zero and negative input
				// all give null.
				if (wert <= 0)
				{
					return null;
				}
				return wert;
			}
			return null;
		}

		public static int? NumericIntegerFromKeyWithNullOrMinusEins(this string ss)
		{
			if (ss == string.Empty)
			{
				return null;
			}
			if (ss.IsNumeric())
			{
				int wert = Convert.ToInt32(ss);
				if (wert <= 0)
				{
					return null;
				}
				return wert;
			}
			return null;
		}

		public static long NumericLongID(this string ss)
		{
			if (ss.IsNumeric())
			{
				// Both -1 and 0 become 0; other negative values are returned unchanged, and
				// non-numeric text gives 0.
				if (Convert.ToInt32(ss) == -1 || Convert.ToInt32(ss) == 0)
				{
					return 0L;
				}
				return Convert.ToInt32(ss);
			}
			return 0L;
		}

		public static int NumericIntegerID(this string ss)
		{
			if (ss.IsNumeric())
			{
				if (Convert.ToInt32(ss) == -1 || Convert.ToInt32(ss) == 0)
				{
					return 0;
				}
				return Convert.ToInt32(ss);
			}
			return 0;
		}

		public static int? NumericIntegerIDWithNullBeiMinusEins(this string ss)
		{
			if (ss.IsNumeric())
			{
				// Only -1 gives null; non-numeric text gives 0, and 0 stays 0.
				if (Convert.ToInt32(ss) == -1)
				{
					return null;
				}
				return Convert.ToInt32(ss);
			}
			return 0;
		}

		public static string Left(this string value, int maxLength)
		{
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}
			if (value.Length > maxLength)
			{
				return value.Substring(0, maxLength);
			}
			return value;
		}

		public static bool IsNumeric(this string s)
		{
			double result;
			// Dots and commas are removed before parsing with the invariant culture and
			// NumberStyles.Any, so "1.234,56" is tested as 123456 and counts as numeric whichever
			// separator it uses. The callers then convert the original text, separators included.
			return double.TryParse(s.Replace(".", "").Replace(",", ""), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out result);
		}

		public static string ToShortDateOrEmptyString(this DateTime? datum)
		{
			if (datum.HasValue)
			{
				return datum.Value.ToShortDateString();
			}
			return string.Empty;
		}

		public static string ToLongDateOrEmptyString(this DateTime? datum)
		{
			if (datum.HasValue)
			{
				// A year of 1, as in a default DateTime, gives an empty string; other values
				// include the time.
				if (datum.Value.Year > 1)
				{
					return datum.Value.ToString();
				}
				return string.Empty;
			}
			return string.Empty;
		}

		public static DateTime? ToDateTimeOrNull(this string dateString)
		{
			// Null, empty and whitespace-only text give null, as does text the current culture
			// cannot parse.
			if (string.IsNullOrEmpty((dateString ?? "").Trim()))
			{
				return null;
			}
			if (DateTime.TryParse(dateString, out var result))
			{
				return result;
			}
			return null;
		}

		public static string MacheSuchSQLnachString(string feldname, string suchString)
		{
			// "*" becomes the SQL wildcard "%". A leading "=" asks for an exact match, and
			// anything else becomes a LIKE prefix match. Single quotes are doubled inside the
			// literal. Example: ("NAME", "M*er") gives "(NAME  LIKE  'M%er%')".
			if (!string.IsNullOrEmpty(suchString))
			{
				suchString = suchString.Replace("*", "%");
				string text;
				if (suchString.StartsWith("="))
				{
					text = " = ";
					suchString = suchString.Substring(1);
				}
				else
				{
					text = " LIKE ";
					suchString += "%";
				}
				suchString = suchString.Replace("'", "''");
				return "(" + feldname + " " + text + " '" + suchString + "')";
			}
			return string.Empty;
		}
	}
}
