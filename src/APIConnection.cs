/*
 * Routes a finished BestHTTP request to one overridable hook per request state. Each base hook
 * only writes a log line, and only when LogInfo is set. Subclasses call HandleResponse with a
 * request and its response, and override the hooks they need.
 */
using UnityEngine;
using BestHTTP;

public class APIConnection : MonoBehaviour {
	public string APIName;
	public bool LogInfo;
	
	/// <summary>
	/// States not listed in the switch, such as one still in progress, call no hook. A Finished
	/// request splits on response.IsSuccess, so a finished request with a non-success status goes
	/// to OnFinishedWithError rather than OnError.
	/// </summary>
	protected void HandleResponse(HTTPRequest request,  HTTPResponse response) {
		switch (request.State)
		{
			case HTTPRequestStates.Finished:              
				if (response.IsSuccess) {            
					OnSuccess(request, response);
				} else {            
					OnFinishedWithError(request, response);
				}
			break;

	        // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
	        case HTTPRequestStates.Error:
	        	OnError(request, response);
	        break;
	
	        // The request aborted, initiated by the user.
	        case HTTPRequestStates.Aborted:
	        	OnAborted(request, response);
	        break;
	
	        // Connecting to the server is timed out.
	        case HTTPRequestStates.ConnectionTimedOut:
	        	OnConnectionTimeOut(request, response);
	        break;
	
		    // The request didn't finished in the given time.
		    case HTTPRequestStates.TimedOut:
		    	OnTimeOut(request, response);
		    break;
		}
	}
	
	protected virtual void OnSuccess(HTTPRequest request,  HTTPResponse response) {
		if (LogInfo) {
			// Logs the body size and the full body text, prefixed with the bracketed APIName.
			Debug.Log(FormatName()+"Request Finished Successfully! Data length: "+response.Data.Length+" "+response.DataAsText);
		}
	}
	
	protected virtual void OnFinishedWithError(HTTPRequest request,  HTTPResponse response) {
		if (LogInfo) {
			Debug.Log(string.Format(FormatName()+"Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", 
													response.StatusCode, response.Message, response.DataAsText));
		}
	}
	
	protected virtual void OnError(HTTPRequest request,  HTTPResponse response) {
		if (LogInfo) {
			// The text comes from request.Exception, or reads "No Exception" when that is null.
			Debug.Log(FormatName()+"Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
		}
	}
	
	protected virtual void OnAborted(HTTPRequest request,  HTTPResponse response) {
		if (LogInfo) {
			// Unlike the three hooks above, these three logs carry no APIName prefix.
			Debug.Log("Request Aborted!");
		}
	}
	
	protected virtual void OnConnectionTimeOut(HTTPRequest request,  HTTPResponse response) {
		if (LogInfo) {
			Debug.Log("Connection Timed Out!");
		}
	}
	
	protected virtual void OnTimeOut(HTTPRequest request,  HTTPResponse response) {
		if (LogInfo) {
			Debug.Log("Processing the request Timed Out!");
		}
	}
	
	private string FormatName() {
		// An APIName of "Users" gives "[Users]", which the hooks put directly before their text
		// with no space.
		return "[" + APIName + "]";
	}
}
