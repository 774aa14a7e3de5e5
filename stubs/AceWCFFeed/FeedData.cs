// Stand-in for AceWCFFeed.FeedData, the data contract of a quote-feed WCF service ("AceWCFFeed"),
// which can't be had here. The program only holds lists of it (FeedSnapshot) and reads no member
// and calls no operation of the service, so the contract has no members here.
using System.Runtime.Serialization;

namespace AceWCFFeed
{
    [DataContract]
    public class FeedData
    {
    }
}
