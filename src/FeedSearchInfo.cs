/*
 * Holds the paging position of a document-model search together with the result items gathered so
 * far. The copy constructor is shallow, so SearchItem and the Set list are shared with the source
 * object.
 */
using System.Collections.Generic;

using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2.DocumentModel;

public class FeedSearchInfo
{
    public bool PrefixDone;
    public int SearchIndex;
    public int StartIndex;
    public Search SearchItem;
    public List<Dictionary<string, AttributeValue>> Set;

    public FeedSearchInfo()
    {
        SearchItem = null;
        SearchIndex = 0;
        StartIndex = 0;
        PrefixDone = false;
        Set = new List<Dictionary<string, AttributeValue>>();
    }

    public FeedSearchInfo(FeedSearchInfo other)
    {
        PrefixDone = other.PrefixDone;
        SearchItem = other.SearchItem;
        SearchIndex = other.SearchIndex;
        StartIndex = other.StartIndex;
        // The list itself is shared, so items added through either copy appear in both.
        Set = other.Set;
    }
}
