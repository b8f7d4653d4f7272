/*
 * Holds one message's identifiers, owner, text, date as a string and the list of users who liked
 * it, with no behavior of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageInfo {

    
    public string Prefix;
    public string MsgID;
    public string Owner;
    public string Message;
    public string Date;
    public List<string> LikedBy;
}
