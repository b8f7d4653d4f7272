/*
 * Holds one subscription's product id and expiration date and converts it to and from a MiniJSON
 * object with product_id and expiration_date keys. UpdateSubscription extends the expiration by
 * whole months, counting from today when it has already lapsed.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class Subscription
{
    private const string ID_KEY = "product_id";
    private const string EXPIRE_KEY = "expiration_date";

    private string _productId;
    private DateTime _expirationDate;

    public Subscription()
    {
        _productId = string.Empty;
        _expirationDate = DateTime.MinValue;
    }

    /// <summary>
    /// Null or empty json leaves the id null and the date at DateTime.MinValue; missing keys give
    /// an empty id and DateTime.MinValue.
    /// </summary>
    public Subscription(string json)
    {
        if (!string.IsNullOrEmpty(json))
        {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict.ContainsKey(ID_KEY))
            {
                _productId = (string)dict[ID_KEY];
            }
            else
            {
                _productId = string.Empty;
            }

            if (dict.ContainsKey(EXPIRE_KEY))
            {
                // Parsed with the current culture, matching the short date format written by
                // ToString.
                _expirationDate = DateTime.Parse((string)dict[EXPIRE_KEY]);
            }
            else
            {
                _expirationDate = DateTime.MinValue;
            }
        }
    }

    public Subscription(string id, DateTime expiration)
    {
        _productId = id;
        _expirationDate = expiration;
    }

    public DateTime UpdateSubscription(int months)
    {
        // A lapsed date restarts from today, so an expiration before today plus 3 months gives
        // today plus 3 months; a future date is extended from itself.
        _expirationDate = (_expirationDate < DateTime.Now.Date ? DateTime.Now.Date : _expirationDate).AddMonths (months);
        return _expirationDate;
    }

    public override string ToString()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add(ID_KEY, _productId);
        // Only the date part is kept, in the current culture's short format.
        dict.Add(EXPIRE_KEY, _expirationDate.ToShortDateString());

        return Json.Serialize(dict);
    }

    public string ProductId
    {
        get { return _productId; }
    }

    public DateTime ExpirationDate
    {
        get { return _expirationDate; }
        set { _expirationDate = value; }
    }
}
