/*
 * Declares a contract for an object that performs one action.
 */
namespace BELVEVEX
{
	public interface IExecute
	{
		void Execute();
	}
}
