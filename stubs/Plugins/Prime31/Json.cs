// Stand-in for Prime31's Json, written from the game's calls: the switch for its simple JSON parser.
namespace Prime31
{
    public static class Json
    {
        public static bool useSimpleJson;
    }
}
