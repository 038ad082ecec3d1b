/*
 * Callback signature for match events, giving the event type and the player involved.
 */
namespace Curling09
{
    public delegate void MatchEventHandler(MatchEventType type, PlayerInfo playerInfo);
}
