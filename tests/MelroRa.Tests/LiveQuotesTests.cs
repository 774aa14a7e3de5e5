using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LordaTia;
using QuoteFeedServer;
using Xunit;

/// <summary>
/// The live feed as the program joins it: QuoteFeedClient (the Combo feed of product 66) reads
/// ticks from the stand-in feed server and posts them on the bus; the test's controller hands them
/// to QuoteCache, as the main window does, and QuoteCache to the quote view.
/// </summary>
public sealed class LiveFeedFixture : IDisposable
{
    internal sealed class Host : EventReporter
    {
        internal QuoteCache Cache;

        public override object Dispatch(UiLayer layer, int code, object sender, object data)
        {
            switch (layer)
            {
                case UiLayer.GetRegistrationInfo:
                    // The test's own registration; nothing in the program can make one.
                    AccountInfo info = new AccountInfo();
                    info.SetDisplayName("TEST000000000001");
                    info.SetProvider(DataProvider.Combo);
                    info.SetIsEnabled(true);
                    return info;
                case UiLayer.WatchlistRefresh:
                    return Cache.Dispatch(layer, code, sender, data);
            }
            return null;
        }
    }

    internal static readonly string Market = StringResources.DecodeString(-1158650173);
    internal static readonly string[] Symbols = { "ALPHA", "BRAVO", "CHARLIE", "DELTA" };

    internal readonly FeedServer Server = new FeedServer(0, false);
    internal readonly QuoteListForm View = new QuoteListForm();
    internal readonly QuoteFeedClient Client;
    internal readonly List<string> Subscribed;
    private readonly string settingsDocument;

    public LiveFeedFixture()
    {
        Server.Start();
        // The feed location is read from the downloaded settings document. Its address is a hidden
        // string, which the download resolves as a file of that name in the working folder; the
        // document there names the stand-in under the Combo element.
        settingsDocument = Path.GetFullPath(MessageBuilder.BuildNoticeTag());
        string element = StringResources.DecodeString(-1158655177);
        File.WriteAllText(settingsDocument, "<config><" + element + ">127.0.0.1," + Server.Port + "</" + element + "></config>");

        List<string> entries = new List<string>();
        foreach (string symbol in Symbols)
        {
            entries.Add(Market + "," + symbol);
        }
        ConfigXml.SaveListAs(ExchangeSegment.Combo, "live", entries);
        ConfigXml.SetDefaultEntry(ExchangeSegment.Combo, "live");

        Host host = new Host();
        host.Cache = new QuoteCache();
        MessageBus.Register(host);
        // QuoteCache refuses subscriptions once the contract date (2021-08-15) has passed
        // (InsertToILB). The view is entered in its subscriber table as InsertToILB would enter it.
        Hashtable subscribers = (Hashtable)typeof(QuoteCache).GetField("subscribers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        subscribers[View.GetHashCode().ToString() + FeedDataType.Tick.ToString()] = new ItemPair(View, FeedDataType.Tick);

        Client = new QuoteFeedClient(DataProvider.Combo);
        Subscribed = Server.WaitForSession(30000);
    }

    /// <summary>
    /// The view's rows by symbol: price cell and change cell.
    /// </summary>
    internal Dictionary<string, string[]> Rows()
    {
        ListView list = (ListView)typeof(QuoteListForm).GetField("_lv", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(View);
        // Read without the view's lock, which would make it drop a batch arriving meanwhile; a read
        // that meets a row being added is taken again.
        while (true)
        {
            try
            {
                Dictionary<string, string[]> rows = new Dictionary<string, string[]>();
                foreach (ListViewItem item in list.Items)
                {
                    rows[item.Text] = new string[] { item.SubItems[1].Text, item.SubItems[2].Text };
                }
                return rows;
            }
            catch (InvalidOperationException)
            {
            }
        }
    }

    internal Dictionary<string, string[]> WaitForRow(string symbol)
    {
        for (int i = 0; i < 100 && !Rows().ContainsKey(SymbolLookup.MapToDisplay(symbol)); i++)
        {
            Thread.Sleep(100);
        }
        return Rows();
    }

    public void Dispose()
    {
        Client.Dispose();
        Server.Stop();
        MessageBus.Register(null);
        File.Delete(settingsDocument);
        View.Dispose();
    }
}

public class LiveQuotesTests : IClassFixture<LiveFeedFixture>
{
    private readonly LiveFeedFixture feed;

    public LiveQuotesTests(LiveFeedFixture feed)
    {
        this.feed = feed;
    }

    [Fact]
    public void TicksFromTheFeedShowInTheQuoteView()
    {
        Assert.Equal(new List<string> { "ALPHA", "BRAVO", "CHARLIE", "DELTA" }, feed.Subscribed);
        DateTime now = FeedServer.MarketNow();
        List<byte> batch = new List<byte>();
        batch.AddRange(FeedServer.EncodeTick("ALPHA", now, 101f, 102f, 100.5f, 101.25f, 1500f, 0f));
        batch.AddRange(FeedServer.EncodeTick("BRAVO", now, 55f, 56f, 54f, 55.5f, 300f, 0f));
        feed.Server.Broadcast(batch.ToArray());

        Dictionary<string, string[]> rows = feed.WaitForRow("BRAVO");
        string format = StringResources.DecodeString(-1158674402);
        Assert.Equal(new[] { 101.25f.ToString(format), "1500" }, rows[SymbolLookup.MapToDisplay("ALPHA")]);
        Assert.Equal(new[] { 55.5f.ToString(format), "300" }, rows[SymbolLookup.MapToDisplay("BRAVO")]);
    }

    [Fact]
    public void AMalformedTickRecordIsDropped()
    {
        DateTime now = FeedServer.MarketNow();
        List<byte> batch = new List<byte>();
        batch.AddRange(FeedServer.EncodeTick("CHARLIE", now, 20f, 21f, 19f, 20.5f, 700f, 0f));
        // A record whose size byte claims more than the bytes that follow ends the reading of the
        // buffer: DELTA's tick is not taken.
        byte[] delta = FeedServer.EncodeTick("DELTA", now, 30f, 31f, 29f, 30.5f, 900f, 0f);
        delta[0] += 8;
        batch.AddRange(delta);
        feed.Server.Broadcast(batch.ToArray());

        Dictionary<string, string[]> rows = feed.WaitForRow("CHARLIE");
        Assert.True(rows.ContainsKey(SymbolLookup.MapToDisplay("CHARLIE")));
        Assert.False(rows.ContainsKey(SymbolLookup.MapToDisplay("DELTA")));
    }
}
