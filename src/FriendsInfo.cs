/*
 * Plain data holder pairing one name string with a list of strings, with no logic of its own.
 */
using System.Collections.Generic;

public class FriendsInfo
{
    public string UserName;
    public List<string> FriendsList;
}
