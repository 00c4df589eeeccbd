/*
 * Result built by MGS.Send; Success only for an ok code, otherwise default Value.
 */
namespace Elvevik.MGS.MGSClient
{
    internal class MGSResult<T> : IMGSResult<T>
    {
        public MGSResult(MGSResultStatus status, T value)
        {
            Status = status;
            Value = value;
        }

        public MGSResultStatus Status { get; private set; }
        public T Value { get; private set; }
    }
}
