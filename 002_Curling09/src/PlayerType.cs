/*
 * Who controls a player: local input, the AI or the network.
 */
namespace Curling09
{
    public enum PlayerType
    {
        Local = 0,
        AI,
        Network
    }
}
