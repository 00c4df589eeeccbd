/*
 * Value read, whether the code was ok, and the code.
 */
namespace Elvevik.MGS.MGSClient
{
    public delegate void MGSRequestCallback<T>(T value, bool success, MGSStatusCode code);
}
