/// <summary>
/// Carries a routine's store data: its id, name, info text, and product and subscription ids. The
/// default constructor sets all five to empty strings, and the two static strings are shared by
/// every instance.
/// </summary>
public class RoutineProductData 
{
	public string RoutineId;
	public string RoutineName;
	public string Info;
	public string ProductId;
	public string SubscriptionId;

	public static string BuyString;
	public static string SubscribeString;

	public RoutineProductData()
	{
		RoutineId = string.Empty;
		RoutineName = string.Empty;
		Info = string.Empty;
		ProductId = string.Empty;
        SubscriptionId = string.Empty;
	}

	public RoutineProductData( string id, string productId, string subscriptionId, string name, string info)
	{
		RoutineId = id;
		ProductId = productId;
		RoutineName = name;
        SubscriptionId = subscriptionId;
		Info = info;
	}
}
