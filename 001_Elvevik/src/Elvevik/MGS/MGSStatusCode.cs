namespace Elvevik.MGS.MGSClient
{
    /// <summary>
    /// Why a request ended as it did: ok, no answer (networkError), or the server's refusal by
    /// HTTP status (401 notLoggedIn, 404 notFound, 426 revisionMismatch, 5xx serverError, any other
    /// refused).
    /// </summary>
    public enum MGSStatusCode
    {
        ok,
        networkError,
        notLoggedIn,
        notFound,
        revisionMismatch,
        refused,
        serverError
    }
}
