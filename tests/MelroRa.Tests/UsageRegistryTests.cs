/*
 * Checks UsageRegistry through the XML file kept in the same folder as its index file, counting
 * that file's Board elements. Registering one address twice yields a single Board whose neglected
 * attribute holds the address and whose openissuecount is 1, and ClearEntries empties the list
 * again.
 */
using System.IO;
using System.Xml;
using Xunit;

public class UsageRegistryTests
{
    private static XmlNodeList Boards()
    {
        string file = Path.Combine(Path.GetDirectoryName(UsageRegistry.GetIndexFilePath()), "MSL---DO---NOT---DELETE---.xml");
        XmlDocument doc = new XmlDocument();
        doc.Load(file);
        return doc.GetElementsByTagName("Board");
    }

    [Fact]
    public void VisitedAddressIsRecordedCountedWrittenToTheIndexAndClearedByFeed()
    {
        UsageRegistry.ClearEntries();
        // The index file is deleted first, so the later File.Exists check shows that RegisterEntry
        // wrote it.
        File.Delete(UsageRegistry.GetIndexFilePath());

        Assert.True(UsageRegistry.RegisterEntry("http://127.0.0.1:1/quotes"));
        // The second registration of the same address still returns true but adds no second Board.
        Assert.True(UsageRegistry.RegisterEntry("http://127.0.0.1:1/quotes"));

        XmlNodeList boards = Boards();
        Assert.Equal(1, boards.Count);
        Assert.Equal("http://127.0.0.1:1/quotes", boards[0].Attributes["neglected"].Value);
        Assert.Equal("1", boards[0].Attributes["openissuecount"].Value);
        Assert.True(File.Exists(UsageRegistry.GetIndexFilePath()));

        UsageRegistry.ClearEntries();
        Assert.Equal(0, Boards().Count);
    }

    [Fact]
    public void EmptyAddressIsNotRecorded()
    {
        UsageRegistry.ClearEntries();
        // An empty address returns false and leaves the Board list empty.
        Assert.False(UsageRegistry.RegisterEntry(string.Empty));
        Assert.Equal(0, Boards().Count);
    }
}
