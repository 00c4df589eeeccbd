namespace Elvevik.Social
{
    /// <summary>
    /// Results the native message composer reports.
    /// </summary>
    public static class MessageComposerManager
    {
        public enum CallbackResponse
        {
            Success,
            Cancelled,
            Failed
        }
    }
}
