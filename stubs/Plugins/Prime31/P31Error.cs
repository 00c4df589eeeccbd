// Stand-in for Prime31's P31Error, written from the game's calls: an error a plugin reports.
namespace Prime31
{
    public class P31Error
    {
        public string message;
    }
}
