using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    #region Delegates
    /// <summary>
    /// Defines the delegate for LINQ pattern async invocation.
    /// </summary>
    /// <typeparam name="TResponse">The response type corresponding to the operation being invoked.</typeparam>
    /// <param name="result">The result object that holds the response info along with invocation info.</param>
    public delegate void AmazonCognitoIdentityCallback<TResponse>(AmazonCognitoIdentityResult<TResponse> result);
    #endregion
}
