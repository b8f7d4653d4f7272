/*
 * Object persistence mapping for the DynamoDB table UserData: UserID is the hash key, UserName is
 * the range key, and FriendsList is stored as a string list.
 */
using Amazon.DynamoDBv2.DataModel;
using System;
using System.Collections.Generic;

[DynamoDBTable("UserData")]
public class AccountInfo
{
    public AccountInfo()
    {
        // Each new instance gets a fresh GUID as its id.
        UserID = System.Guid.NewGuid().ToString();
        UserName = string.Empty;
        FriendsList = new List<string>();
    }

    [DynamoDBHashKey]
    public string UserID { get; set; }
    [DynamoDBRangeKey]
    public string UserName { get; set; }
    
    [DynamoDBProperty("FriendsList")]
    public List<string> FriendsList { get; set; }
}
