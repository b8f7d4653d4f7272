// Stand-in for the Fiksu attribution SDK: events are recorded, not uploaded
using System.Collections.Generic;

public static class Fiksu
{
    public enum FiksuRegistrationEvent { EVENT1 }
    public enum FiksuPurchaseEvent { EVENT1, EVENT2 }

    public static readonly List<string> Events = new List<string>();
    private static string _clientId;

    public static void SetClientID(string clientId) { _clientId = clientId; }

    public static void UploadRegistration(FiksuRegistrationEvent ev)
    {
        Events.Add("registration " + ev + " " + _clientId);
    }

    public static void UploadPurchase(FiksuPurchaseEvent ev, float price, string currency)
    {
        Events.Add("purchase " + ev + " " + price + " " + currency + " " + _clientId);
    }
}
