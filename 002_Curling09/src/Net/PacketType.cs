/*
 * Network packet kinds and the reader signature used for them. Each PacketType is stored in a byte
 * and starts at 1, so 0 names no type. A PacketTypeReader receives the packet reader, the sending
 * gamer and the local receiving gamer.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Curling09.Net
{
    public delegate void PacketTypeReader(PacketReader input, NetworkGamer sender, LocalNetworkGamer reciever);
    
    public enum PacketType : byte
    {
        Shoot = 1,         
        ShotComplete = 2, 
        Sweeping = 3,     
        TeamInactive = 4, 
        TeamNew = 5,      
        TeamList = 6,     
        TeamColor = 7,    
        MatchStart = 8,
        ShotTimerExpire = 9,
        SettingsUpdate = 10,
        TeamReady = 11,
        Sync = 12,
        TeamStats = 13,
        Aim = 14
    }
}
