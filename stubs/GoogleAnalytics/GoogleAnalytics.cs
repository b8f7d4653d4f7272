// Stand-in for the Google Analytics plug-in (GoogleAnalytics.Client): hits are recorded, not sent
using System.Collections.Generic;

public class GoogleAnalytics
{
    public static readonly GoogleAnalytics Client = new GoogleAnalytics();
    public readonly List<string> Hits = new List<string>();
    private string _installerId;

    public void SetApplicationInstallerID(string id) { _installerId = id; }

    public void SendEventHit(string category, string action, string label, long value)
    {
        Hits.Add("event " + category + "|" + action + "|" + label + "|" + value + "|" + _installerId);
    }

    public void SendItemHit(string transactionId, string name, string sku, float price, int quantity, string category, string currencyCode)
    {
        Hits.Add("item " + transactionId + "|" + name + "|" + sku + "|" + price + "|" + quantity + "|" + category + "|" + currencyCode + "|" + _installerId);
    }

    public void SendTransactionHit(string transactionId, string affiliation, string currencyCode, float revenue, float tax, float shipping)
    {
        Hits.Add("transaction " + transactionId + "|" + affiliation + "|" + currencyCode + "|" + revenue + "|" + tax + "|" + shipping + "|" + _installerId);
    }
}
