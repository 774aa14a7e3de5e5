using System.Collections.Generic;
using Xunit;

public class StringTagHelperTests
{
    /// <summary>
    /// The page importers cut a table into rows and cells this way (FeedImporter, ReportProcessor,
    /// ScheduleExporter): past each opening tag, up to the next closing one.
    /// </summary>
    [Fact]
    public void RowsAndCellsAreCutAsTheImportersReadThem()
    {
        string page = "<table><tr><td>menu</td></tr></table>"
            + "<TABLE class=\"q\"><tr><th>Name</th></tr>"
            + "<TR id=\"r1\"><td><b>ABC</b></td><td class=n>1,234.50&nbsp;</td></tr></table><table><tr><td>late</td></tr></table>";

        // Each FindTagIndex call moves past the tag it found, so the second call reaches the
        // second table.
        string table = page;
        int index = 0;
        for (int tableIndex = 0; tableIndex < 2; tableIndex++)
        {
            index = StringTagHelper.FindTagIndex("table", table);
            table = table.Substring(index);
        }
        table = table.Substring(0, StringTagHelper.FindTagIndexFrom("table", table, 0));

        List<string> cells = new List<string>();
        string content = table;
        while ((index = StringTagHelper.FindTagIndex("tr", content)) != -1)
        {
            content = content.Substring(index);
            int end = StringTagHelper.FindTagIndexFrom("tr", content, 0);
            string row = content.Substring(0, end);
            content = content.Substring(end);
            while ((index = StringTagHelper.FindTagIndex("td", row)) != -1)
            {
                row = row.Substring(index);
                end = StringTagHelper.FindTagIndexFrom("td", row, 0);
                cells.Add(StringTagHelper.StripTags(row.Substring(0, end)));
                row = row.Substring(end);
            }
        }

        Assert.Equal(new[] { "ABC", "1,234.50" }, cells);
        Assert.Equal("ABC", StringTagHelper.ExtractTagValue("b", page));
        Assert.Equal(-1, StringTagHelper.FindTagIndex("div", page));
        Assert.Equal(-1, StringTagHelper.FindTagIndex("tr", "<track src=x>"));
    }
}
