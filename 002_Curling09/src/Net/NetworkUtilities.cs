/*
 * Shared limits on the number of gamers in a session, in total and locally.
 */
namespace Curling09.Net
{
    public static class NetworkUtilities
    {
        public const int MaxGamers = 4;
        public const int MaxLocalGamers = 4;
    }
}
