// Stand-in for Prime31's HTTPVerb, written from the game's calls.
namespace Prime31
{
    public enum HTTPVerb
    {
        GET,
        POST
    }
}
