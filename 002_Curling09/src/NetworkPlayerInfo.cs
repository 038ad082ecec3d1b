/*
 * Player info for a remote gamer, holding the network gamer, its picture and a stats string, and
 * always reporting the Network player type.
 */
using System;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public class NetworkPlayerInfo : PlayerInfo
    {
        public NetworkGamer NetworkGamer { get; set; }
        public Texture2D GamerPicture { get; set; }
        public string Stats { get; set; }
        public override PlayerType Type
        {
            get { return PlayerType.Network; }
        }
    }
}
