namespace Elvevik.MGS.MGSClient
{
    /// <summary>
    /// Outcome of a request that answers with an IMGSResult.
    /// </summary>
    public enum MGSResultStatus
    {
        Success,
        Error
    }
}
