/// <summary>
/// Plain record for one inbox message: sender, header key, body text, the GUID tying it to its list
/// row, and whether it is an invite. Both constructors start unread, and the shorter one leaves
/// Sender null.
/// </summary>
public class PrivateMessageInfo {
	
	public string Sender;
	public string MessageHeader;
	public string MessageBody;
	public string GUID;
	
	public bool IsInvite;
	public bool Read;
	
	public PrivateMessageInfo(string header, string body, string guid, bool isInvite = false) {
		GUID = guid;
		MessageHeader = header;
		MessageBody = body;
		IsInvite = isInvite;
		Read = false;
	}
	
	public PrivateMessageInfo(string sender, string header, string body, string guid, bool isInvite = false) {
		GUID = guid;
		Sender = sender;
		MessageHeader = header;
		MessageBody = body;
		IsInvite = isInvite;
		Read = false;
	}
}
