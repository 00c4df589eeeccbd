/*
 * Declares a receiver for messages given as an ID plus untyped data.
 */
namespace BELVEVEX
{
	public interface IMessageReceiver
	{
		void MessageCall( string msgID, object data );
	}
}
