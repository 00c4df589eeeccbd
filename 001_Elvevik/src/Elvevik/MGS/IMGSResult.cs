/*
 * A request's outcome and the value read from its answer.
 */
namespace Elvevik.MGS.MGSClient
{
    public interface IMGSResult<T>
    {
        MGSResultStatus Status { get; }
        T Value { get; }
    }
}
