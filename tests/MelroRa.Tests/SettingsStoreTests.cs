/*
 * Works the XML settings layer directly: ConfigStore values, ConfigXml named symbol lists per
 * segment, XmlConfigStore2 attribute reads and writes, and KeyValueSettings pairs. Results are
 * checked through the API and, in one test, in the file itself. A first read creates the file from
 * defaults, and a broken file is read from the backup beside it. The class shares the
 * "SettingsFile" collection with SettingsPagesTests, so the two never run in parallel.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;

/// <summary>
/// Every test starts from a first start: no settings file and no backup beside the program.
/// </summary>
[Collection("SettingsFile")]
public class SettingsStoreTests
{
    private readonly string settingsPath = XmlSettingsStore.GetSettingsPath();
    private readonly string backupPath = Path.Combine(Path.GetDirectoryName(XmlSettingsStore.GetSettingsPath()), StringResources.DecodeString(-1158652647));

    public SettingsStoreTests()
    {
        File.Delete(settingsPath);
        File.Delete(backupPath);
    }

    [Fact]
    public void AValueWrittenThroughTheStoreLandsInTheSettingsFileAndReadsBack()
    {
        ConfigStore.SaveSelectedValue("trader42");

        Assert.Equal("trader42", ConfigStore.GetUserId());
        XmlDocument document = new XmlDocument();
        document.Load(settingsPath);
        Assert.Equal(XmlSettingsStore.RootElementName, document.DocumentElement.Name);
        // The value is stored as the Version attribute of Config/SetLatestVersion, which is where
        // GetUserId reads it back from.
        Assert.Equal("trader42", document.SelectSingleNode("/*/Config/SetLatestVersion/@Version").Value);
    }

    [Fact]
    public void NamedSymbolListsAreKeptPerSegmentWithTheirOwnDefault()
    {
        // A combo entry joins its category and symbol with a separator, and BuildComboMap splits
        // it, so NIFTY maps to "A".
        ConfigXml.SaveListAs(ExchangeSegment.Combo, "Morning", new List<string> { "A" + StringResources.DecodeString(-1158650266) + "NIFTY" });
        ConfigXml.SetDefaultEntry(ExchangeSegment.Combo, "Morning");
        ConfigXml.ClearEntries(ExchangeSegment.FNO, "Morning");
        ConfigXml.SetDefaultEntry(ExchangeSegment.FNO, "Morning");
        ConfigXml.SaveList(ExchangeSegment.FNO, new List<string> { "SBIN" });

        Assert.Equal(new List<string> { "Morning" }, ConfigXml.LoadEntries(ExchangeSegment.Combo));
        // "MORNING" finds the entry saved as "Morning", as does "morning" in the removal below, so
        // entry names match ignoring case.
        Assert.Equal("A", ConfigXml.BuildComboMap("MORNING")["NIFTY"]);
        // FnODirect reads the FNO segment's default entry, which holds the list saved by SaveList.
        Assert.Equal(new List<string> { "SBIN" }, ConfigXml.GetListByKind(DataProvider.FnODirect));
        // Each segment keeps its own entries, so EQUITY has none.
        Assert.Empty(ConfigXml.LoadEntries(ExchangeSegment.EQUITY));
        Assert.True(ConfigXml.RemoveEntry(ExchangeSegment.FNO, "morning"));
        // Removing the FNO entry leaves the Combo entry and its one item in place.
        Assert.Single(ConfigXml.LoadList(ExchangeSegment.Combo, "Morning"));
    }

    [Fact]
    public void AFirstStartGetsTheShippedDefaultsSoTheQuoteRefreshIsOneMinute()
    {
        // Reading with no file present writes the defaults, so the file exists after this call.
        Assert.Equal(60, ConfigStore.GetTimeoutMinutes());
        Assert.True(File.Exists(settingsPath));
    }

    [Fact]
    public void AMissingSettingReadsAsEmptyAndAMissingAttributeAsNull()
    {
        // A missing setting gives an empty array, not null.
        Assert.Empty(XmlConfigStore2.ReadAttributeValues("Config", "Nothing", new string[] { "Value" }));

        // Section and setting names match ignoring case, and an absent attribute fills its slot
        // with null.
        XmlConfigStore2.WriteAttributeValues("config", "Pair", new string[] { "First" }, new string[] { "1" });
        Assert.Equal(new string[] { "1", null }, XmlConfigStore2.ReadAttributeValues("Config", "PAIR", new string[] { "First", "Second" }));
    }

    [Fact]
    public void AnUnreadableSettingsFileFallsBackToTheLastSavedCopy()
    {
        // After two saves the backup holds the earlier contents, so once the file is broken the
        // read returns "first", not "second".
        ConfigStore.SaveSelectedValue("first");
        ConfigStore.SaveSelectedValue("second");
        File.WriteAllText(settingsPath, "<broken");

        Assert.Equal("first", ConfigStore.GetUserId());
    }

    [Fact]
    public void MappingsAreKeptForKeysThatAreNotXmlNames()
    {
        // "1" is not a valid XML name, yet it is stored, and both parts of the pair read back in
        // upper case.
        KeyValueSettings.AddPair("1", new KeyValuePair<string, string>("reliance", "nse"));

        Assert.Equal(new List<string> { "1" }, KeyValueSettings.GetValues());
        Assert.Equal(new KeyValuePair<string, string>("RELIANCE", "NSE"), KeyValueSettings.GetPairs("1")[0]);
        KeyValueSettings.RemoveValue("1");
        Assert.Empty(KeyValueSettings.GetValues());
    }
}
