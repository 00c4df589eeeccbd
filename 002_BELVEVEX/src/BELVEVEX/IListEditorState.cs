/*
 * Declares visibility and edit-mode flags for a list editor's state.
 */
namespace BELVEVEX
{
	public interface IListEditorState
	{
		bool Visible { get; set; }
		
		bool Edit { get; set; }
	}
}
