// Stand-in for Prime31's FacebookSessionDefaultAudience, written from the game's calls.
namespace Prime31
{
    public enum FacebookSessionDefaultAudience
    {
        OnlyMe,
        Friends,
        Everyone
    }
}
