/*
 * Turns an invalid TROVIS-VIEW parameter into a localized explanation, or into null. The public
 * entry returns null for parameters that are not flagged invalid. It sends string and value
 * parameters to private checks and gives combo parameters the generic invalid-value text.
 */
using System;
using System.Linq;
using System.Text;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.TrovisERPExporterAddOn.Resources;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
	/// <summary>
	/// Contains functionality to analyze a TROVIS-VIEW paramaeter for different invalidity types.
	/// </summary>
	public static class TrovisViewParamaterErrorAnalyzer
	{
		public static string GetTranslatedErrorMessage(IBaseParameter a_trovisViewParameter)
		{
			if (a_trovisViewParameter.invalidFlag)
			{
				switch (a_trovisViewParameter)
				{
					// Combo parameters have no specific check and leave the switch to get the
					// generic text below; any other type throws.
					case CComboParameter comboParameter:
						break;
					case CStringParameter stringParameter:
						// The string and value overloads return null when none of their own checks
						// fails, even though the flag is set.
						return GetTranslatedErrorMessage(stringParameter);
					case CValueParameter valueParameter:
						return GetTranslatedErrorMessage(valueParameter);
					default:
						throw new NotSupportedException("The parameter type '" + a_trovisViewParameter.GetType().Name + "' is not supported!");
				}

				return TrovisERPExporterAddOnResources.LanguageManager.getString("InvalidValue");
			}

			return null;
		}

		private static string GetTranslatedErrorMessage(CStringParameter a_stringParameter)
		{
			Encoding encoding = null;
			switch (a_stringParameter.stringType) 
			{
				case StringType.ASCII:
					encoding = Encoding.ASCII;
					break;

				case StringType.UTF8:
					encoding = Encoding.UTF8;
					break;

				case StringType.UTF16:
					encoding = Encoding.Unicode;
					break;

				default:
					return TrovisERPExporterAddOnResources.LanguageManager.getString("UnknownStringType");
			}

			// Only ASCII gets a per-character check: a lookup table allows codes 32 to 126 that
			// isCharInRange accepts, and every other code is false.
			if (a_stringParameter.stringType == StringType.ASCII)
			{
				//TROVIS-VIEW defines ASCII corresponding to its user interface letters from 32 - 126.
				bool[] asciiUsed = new bool[256];

				//Check true ASCII characters.
				for (int asciiIdx = 0; asciiIdx < 256; ++asciiIdx)
				{
					if (asciiIdx < 32 || asciiIdx > 126)
					{
						asciiUsed[asciiIdx] = false;
						continue;
					}

					if (a_stringParameter.isCharInRange((char)asciiIdx) == true)
					{
						asciiUsed[asciiIdx] = true;
					}
					else
					{
						asciiUsed[asciiIdx] = false;
					}
				}

				//Check if there are non valid chars in the value.
				for (int valueIdx = 0; valueIdx < a_stringParameter.Value.Length; ++valueIdx)
				{
					char charValue = a_stringParameter.Value[valueIdx];

					// Testing charValue > 0xFF first keeps the table index below 256. For example,
					// 'é' (0xE9) passes that test but is false in the table, so it is reported.
					if (charValue > 0xFF || !asciiUsed[charValue])
					{
						return TrovisERPExporterAddOnResources.LanguageManager.getString("InvalidCharacters");
					}
				}
			}

			// Length is counted in encoded bytes, so UTF-16 "AB" is 4 bytes and exceeds a
			// maxStringByteLength of 3.
			if (encoding.GetByteCount(a_stringParameter.Value) > a_stringParameter.maxStringByteLength)
			{
				return TrovisERPExporterAddOnResources.LanguageManager.getString("StringTooLong");
			}

			return null;
		}

		private static string GetTranslatedErrorMessage(CValueParameter a_valueParameter)
		{
			double numericValue = 0.0;
			// A non-numeric text is accepted when it equals the default value, and the range check
			// below then uses whatever tryParseDouble left in numericValue.
			if (!CMathHelper.tryParseDouble(a_valueParameter.Value, out numericValue) && a_valueParameter.defaultValue != a_valueParameter.Value)
			{
				return TrovisERPExporterAddOnResources.LanguageManager.getString("InvalidCharacters");
			}

			string rangeValueString = a_valueParameter.getProcessedRangeString();
			// The range is checked only when the parameter offers a range text. With min 0, max
			// 100 and value 150, the result joins the out-of-range text, "! ", the second-line
			// text with $range$ replaced, and a final period.
			if (string.IsNullOrEmpty(rangeValueString) == false)
			{
				if (numericValue > a_valueParameter.maxValue || numericValue < a_valueParameter.minValue)
				{
					string valueOutOfRangeError = TrovisERPExporterAddOnResources.LanguageManager.getString("ValueOutOfRange");
					string secondLineClassError = TrovisERPExporterAddOnResources.LanguageManager.getString("SecondLineValueClass").Replace("$range$", rangeValueString);

					return valueOutOfRangeError + "! " + secondLineClassError + ".";
				}
			}

			return null;
		}
	}
}
