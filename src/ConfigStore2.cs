using System;
using System.Text;

/// <summary>
/// Typed accessors over XmlConfigStore2. Every read and write goes through
/// ReadRawValues/WriteRawValues, which fix one decoded store name, and each setting is one
/// attribute at its own decoded path.
/// </summary>
sealed class ConfigStore2 : XmlConfigStore2
{
	/// <summary>
	/// Reads the primary value.
	/// </summary>
	/// <returns>String.</returns>
	internal static string ReadPrimaryValue()
	{
		string[] strReturn;
		strReturn = ReadRawValues(StringResources.DecodeString(-1158653025), new string[] { StringResources.DecodeString(-1158649940) });

		// A null or zero-length result gives null, not an empty string, so callers can tell an
		// unwritten setting from an empty one.
		if (strReturn == null || strReturn.Length == 0)
		{
			return null;
		}

		return strReturn[0];
	}

	/// <summary>
	/// Writes the primary value.
	/// </summary>
	/// <param name="strVal">String type input parameter.</param>
	internal static void WritePrimaryValue(string strVal)
	{
		WriteRawValues(StringResources.DecodeString(-1158653025), new string[] { StringResources.DecodeString(-1158649940) }, new string[] { strVal });
	}

	/// <summary>
	/// Reads the base64 encoded value.
	/// </summary>
	/// <returns>String.</returns>
	internal static string ReadDecodedValue()
	{
		string[] stringReturn;
		string retValue;
		byte[] decryptedCode;

		// The store read sits inside the try as well, so a read failure and bad base64 both give
		// null. A null or empty stored value is returned as is, without decoding.
		try
		{
			stringReturn = ReadRawValues(StringResources.DecodeString(-1158653050), new string[] { StringResources.DecodeString(-1158649940) });

			if (stringReturn == null || stringReturn.Length == 0)
			{
				return null;
			}
			retValue = stringReturn[0];
			if (!string.IsNullOrEmpty(retValue))
			{
				decryptedCode = Convert.FromBase64String(retValue);
				// Encoding.ASCII turns every byte above 127 into '?', so only 7-bit text
				// round-trips.
				retValue = Encoding.ASCII.GetString(decryptedCode);
			}
		}
		catch
		{
			retValue = null;
		}
		return retValue;
	}

	/// <summary>
	/// Reads the tertiary value.
	/// </summary>
	/// <returns>String.</returns>
	internal static string ReadTertiaryValue()
	{
		string[] strReturn;
		strReturn = ReadRawValues(StringResources.DecodeString(-1158653043), new string[] { StringResources.DecodeString(-1158649940) });

		if (strReturn == null || strReturn.Length == 0)
		{
			return null;
		}

		return strReturn[0];
	}

	/// <summary>
	/// Writes the secondary value.
	/// </summary>
	/// <param name="strVal">String type input parameter.</param>
	internal static void WriteSecondaryValue(string strVal)
	{
		WriteRawValues(StringResources.DecodeString(-1158653043), new string[] { StringResources.DecodeString(-1158649940) }, new string[] { strVal });
	}

	/// <summary>
	/// Reads the quaternary value.
	/// </summary>
	/// <returns>String.</returns>
	internal static string ReadQuaternaryValue()
	{
		string[] strReturn;
		strReturn = ReadRawValues(StringResources.DecodeString(-1158652997), new string[] { StringResources.DecodeString(-1158649940) });

		if (strReturn == null || strReturn.Length == 0)
		{
			return null;
		}

		return strReturn[0];
	}

	/// <summary>
	/// Writes the tertiary value.
	/// </summary>
	/// <param name="strVal">String type input parameter.</param>
	internal static void WriteTertiaryValue(string strVal)
	{
		WriteRawValues(StringResources.DecodeString(-1158652997), new string[] { StringResources.DecodeString(-1158649940) }, new string[] { strVal });
	}

	/// <summary>
	/// Reads the quinary value.
	/// </summary>
	/// <returns>String.</returns>
	internal static string ReadQuinaryValue()
	{
		string[] strReturn;
		strReturn = ReadRawValues(StringResources.DecodeString(-1158653024), new string[] { StringResources.DecodeString(-1158649940) });

		if (strReturn == null || strReturn.Length == 0)
		{
			return null;
		}

		return strReturn[0];
	}

	/// <summary>
	/// Writes the quaternary value.
	/// </summary>
	/// <param name="strVal">String type input parameter.</param>
	internal static void WriteQuaternaryValue(string strVal)
	{
		WriteRawValues(StringResources.DecodeString(-1158653024), new string[] { StringResources.DecodeString(-1158649940) }, new string[] { strVal });
	}

	/// <summary>
	/// Reads the base64 encoded value.
	/// </summary>
	/// <returns>String.</returns>
	internal static string ReadEncodedValue()
	{
		string[] stringReturn;
		string retValue;
		byte[] decryptedCode;

		stringReturn = ReadRawValues(StringResources.DecodeString(-1158653011), new string[] { StringResources.DecodeString(-1158649940) });

		if (stringReturn == null || stringReturn.Length == 0)
		{
			return null;
		}
		retValue = stringReturn[0];

		// Only the decoding is guarded here: an exception from ReadRawValues propagates. Empty
		// stored text decodes to an empty string, and a null one ends in the catch and gives null.
		try
		{
			decryptedCode = Convert.FromBase64String(retValue);
			retValue = Encoding.ASCII.GetString(decryptedCode);
		}
		catch
		{
			retValue = null;
		}
		return retValue;
	}

	/// <summary>
	/// Gets the version number.
	/// </summary>
	/// <returns>Integer.</returns>
	internal static int GetVersionNumber()
	{
		return LicenseManager.ProductCode;
	}

	/// <summary>
	/// Writes the version number.
	/// </summary>
	/// <param name="intVal">Integer type input parameter.</param>
	internal static void WriteVersionNumber(int intVal)
	{
		// The number is stored as text at its own path.
		WriteRawValues(StringResources.DecodeString(-1158652839), new string[] { StringResources.DecodeString(-1158649940) }, new string[] { intVal.ToString() });
	}

	/// <summary>
	/// Reads the boolean flag.
	/// </summary>
	/// <returns>Boolean value, true when missing or invalid.</returns>
	public static bool ReadBoolFlag()
	{
		bool boolResult;
		string[] arrResult;

		arrResult = ReadRawValues(StringResources.DecodeString(-1158652857), new string[] { StringResources.DecodeString(-1158649940) });
		// An empty result means the setting was never written. The default is then true, and it is
		// also true when the text does not parse. bool.Parse ignores case and surrounding
		// whitespace.
		if (arrResult.Length == 0)
		{
			return true;
		}
		try
		{
			boolResult = bool.Parse(arrResult[0]);
		}
		catch
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158652852), new object[0]);
			boolResult = true;
		}
		return boolResult;
	}

	/// <summary>
	/// Reads the first colour setting.
	/// </summary>
	/// <returns>ThemeColor value</returns>
	public static ThemeColor ReadConfigOne()
	{
		// The default ThemeColor is returned both when nothing is stored and when the stored text
		// cannot be parsed; only the second case logs an error.
		ThemeColor objResult = new ThemeColor();
		string[] arrResult;

		arrResult = ReadRawValues(StringResources.DecodeString(-1158652817), new string[] { StringResources.DecodeString(-1158649940) });
		if (arrResult.Length == 0)
		{
			return objResult;
		}
		try
		{
			objResult = new ThemeColor(arrResult[0]);
		}
		catch
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158652901), new object[0]);
		}
		return objResult;
	}

	/// <summary>
	/// Reads the second colour setting.
	/// </summary>
	/// <returns>ThemeColor value</returns>
	public static ThemeColor ReadConfigTwo()
	{
		// Same fallback as ReadConfigOne: a default ThemeColor when missing or unparseable.
		ThemeColor objResult = new ThemeColor();
		string[] arrResult;

		arrResult = ReadRawValues(StringResources.DecodeString(-1158652875), new string[] { StringResources.DecodeString(-1158649940) });
		if (arrResult.Length == 0)
		{
			return objResult;
		}
		try
		{
			objResult = new ThemeColor(arrResult[0]);
		}
		catch
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158652895), new object[0]);
		}
		return objResult;
	}

	/// <summary>
	/// Reads the third colour setting.
	/// </summary>
	/// <returns>ThemeColor value</returns>
	public static ThemeColor ReadConfigThree()
	{
		// Same fallback as ReadConfigOne: a default ThemeColor when missing or unparseable.
		ThemeColor objResult = new ThemeColor();
		string[] arrResult;

		arrResult = ReadRawValues(StringResources.DecodeString(-1158652733), new string[] { StringResources.DecodeString(-1158649940) });
		if (arrResult.Length == 0)
		{
			return objResult;
		}
		try
		{
			objResult = new ThemeColor(arrResult[0]);
		}
		catch
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158652721), new object[0]);
		}
		return objResult;
	}

	/// <summary>
	/// Reads the fourth colour setting.
	/// </summary>
	/// <returns>ThemeColor value</returns>
	public static ThemeColor ReadConfigFour()
	{
		// Same fallback as ReadConfigOne: a default ThemeColor when missing or unparseable.
		ThemeColor objResult = new ThemeColor();
		string[] arrResult;

		arrResult = ReadRawValues(StringResources.DecodeString(-1158652695), new string[] { StringResources.DecodeString(-1158649940) });
		if (arrResult.Length == 0)
		{
			return objResult;
		}
		try
		{
			objResult = new ThemeColor(arrResult[0]);
		}
		catch
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158652780), new object[0]);
		}
		return objResult;
	}

	/// <summary>
	/// Reads the fifth colour setting.
	/// </summary>
	/// <returns>ThemeColor value</returns>
	public static ThemeColor ReadConfigFive()
	{
		// Same fallback as ReadConfigOne: a default ThemeColor when missing or unparseable.
		ThemeColor objResult = new ThemeColor();
		string[] arrResult;

		arrResult = ReadRawValues(StringResources.DecodeString(-1158652747), new string[] { StringResources.DecodeString(-1158649940) });
		if (arrResult.Length == 0)
		{
			return objResult;
		}
		try
		{
			objResult = new ThemeColor(arrResult[0]);
		}
		catch
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158652852), new object[0]);
		}
		return objResult;
	}

	/// <summary>
	/// Reads a list stored as pipe separated text.
	/// </summary>
	/// <returns>String array.</returns>
	public static string[] ReadPipeDelimitedList()
	{
		string[] arrList = null;
		string[] arrResult;

		arrResult = ReadRawValues(StringResources.DecodeString(-1158652767), new string[] { StringResources.DecodeString(-1158649940) });
		// Returns null, not an empty array, when nothing is stored.
		if (arrResult.Length == 0)
		{
			return arrList;
		}
		try
		{
			// Empty items are kept: "A||B" gives three items with an empty middle one, and empty
			// text gives one empty item.
			arrList = arrResult[0].Split('|');
		}
		catch
		{
			Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158652755), new object[0]);
		}
		return arrList;
	}

	/// <summary>
	/// Every setting in this class lives under this one decoded store name; changing it leaves all
	/// earlier values unreachable.
	/// </summary>
	protected static string[] ReadRawValues(string path, string[] names)
	{
		return XmlConfigStore2.ReadAttributeValues(StringResources.DecodeString(-1158652593), path, names);
	}

	/// <summary>
	/// Returns the store's result, but none of the Write* wrappers above pass it on to their
	/// callers.
	/// </summary>
	protected static bool WriteRawValues(string path, string[] names, string[] values)
	{
		return XmlConfigStore2.WriteAttributeValues(StringResources.DecodeString(-1158652593), path, names, values);
	}
}
