/// <summary>
/// Builds message strings that each start with the same resource prefix followed by
/// ConfigStore.GetUserId(), then append one or more resource strings and any caller values. The
/// class keeps no state. Each static method rebuilds the prefix on every call, so a change in the
/// user ID shows up in the next message built. C# string concatenation treats null as empty, so a
/// null argument or a null user ID leaves a gap in the text rather than throwing.
/// </summary>
sealed class MessageBuilder
{
	public MessageBuilder()
	{
	}

	internal static string BuildTagMessage()
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		set += StringResources.DecodeString(-1158653666);
		return set;
	}

	internal static string ComposeTripleMessage(string first, string second, string third)
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		// Caller values go in order, each after its own resource separator. For inputs "a", "b"
		// and "c" the result is prefix, user ID, separator one, "a", separator two, "b", separator
		// three, "c".
		set = set + StringResources.DecodeString(-1158653639) + first + StringResources.DecodeString(-1158653478) + second + StringResources.DecodeString(-1158653494) + third;
		return set;
	}

	internal static string ComposePairMessage(string first, string second)
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		// Same shape as ComposeTripleMessage with two values, but with separators of its own.
		set = set + StringResources.DecodeString(-1158653450) + first + StringResources.DecodeString(-1158653550) + second;
		return set;
	}

	internal static string BuildSectionTag()
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		set += StringResources.DecodeString(-1158653539);
		return set;
	}

	internal static string BuildFooterTag()
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		set += StringResources.DecodeString(-1158653514);
		return set;
	}

	internal static string BuildNoticeTag()
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		set += StringResources.DecodeString(-1158653530);
		return set;
	}

	internal static string BuildWarningTag()
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		set += StringResources.DecodeString(-1158653345);
		return set;
	}

	internal static string GetSourceLabel(DataProvider dataProvider)
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();

		DataProvider value = dataProvider;
		// Each listed DataProvider value appends its own resource suffix. Any value not listed
		// here gets the default suffix, so the result is never left without one.
		switch (value)
		{
		case DataProvider.Combo:
			set += StringResources.DecodeString(-1158653319);
			break;
		case DataProvider.ComboType2:
			set += StringResources.DecodeString(-1158653416);
			break;
		case DataProvider.CurrencyDer:
			set += StringResources.DecodeString(-1158653378);
			break;
		case DataProvider.Equity:
			set += StringResources.DecodeString(-1158653218);
			break;
		case DataProvider.FnODirect:
			set += StringResources.DecodeString(-1158653192);
			break;
		case DataProvider.Forex:
			set += StringResources.DecodeString(-1158653291);
			break;
		case DataProvider.MCXDirect:
			set += StringResources.DecodeString(-1158653264);
			break;
		case DataProvider.NCDEXDirect:
			set += StringResources.DecodeString(-1158653267);
			break;
		case DataProvider.Yahoo:
			set += StringResources.DecodeString(-1158653112);
			break;
		default:
			set += StringResources.DecodeString(-1158653082);
			break;
		}
		return set;
	}

	internal static string GetVersionTag()
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		// Embeds LicenseManager.ProductCode as decimal text between two resource strings.
		// GetBuildVersionTag embeds the same code between different wrappers.
		set = set + StringResources.DecodeString(-1158649995) + LicenseManager.ProductCode.ToString() + StringResources.DecodeString(-1158653183);
		return set;
	}

	internal static string GetValueTag(CalendarDataKind dataKind)
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		// Enum ToString gives the member name, or the plain number when dataKind is not a defined
		// member.
		set = set + StringResources.DecodeString(-1158653131) + dataKind.ToString();
		return set;
	}

	internal static string GetBuildVersionTag()
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		set = set + StringResources.DecodeString(-1158652974) + LicenseManager.ProductCode.ToString() + StringResources.DecodeString(-1158652989);
		return set;
	}

	internal static string ComposeSixPartMessage(string first, string second)
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		// The separator before second is the same resource that ComposeTripleMessage puts before
		// third. Unlike that method, this one ends with a fixed resource suffix after second.
		set = set + StringResources.DecodeString(-1158652943) + first + StringResources.DecodeString(-1158653494) + second + StringResources.DecodeString(-1158653037);
		return set;
	}

	internal static string BuildTrailerTag()
	{
		string set = StringResources.DecodeString(-1158650037) + ConfigStore.GetUserId();
		set += StringResources.DecodeString(-1158655348);
		return set;
	}
}
