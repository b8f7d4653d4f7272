/*
 * A DynamoDB-mapped record keyed by `UserName` that holds the names of senders and of accepted
 * invites. `GUID` is marked to be ignored by the mapper, so it is never stored. The constructor
 * makes every list non-null and sets `UserName` to an empty string.
 */
using UnityEngine;
using Amazon.DynamoDBv2.DataModel;
using System.Collections.Generic;

[DynamoDBTable("FriendInvites")]
public class FriendsInvite {

	[DynamoDBHashKey]
	public string UserName {get; set;}
	[DynamoDBProperty]
	public List<string> Sender {get; set;}
	[DynamoDBProperty]
	public List<string> AcceptedList {get; set;}

	[DynamoDBIgnore]
	public List<string> GUID;

	public FriendsInvite() {
		UserName = string.Empty;
		AcceptedList = new List<string>();
		Sender = new List<string>();
		GUID = new List<string>();
	}
}
