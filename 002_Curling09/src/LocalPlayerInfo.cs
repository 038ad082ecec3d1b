/*
 * Describes a player on this machine: the controller index is fixed at construction, Type is
 * always Local, and the network gamer and gamer picture can be set later.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using dadooGames.UI;
using System.Xml.Serialization;

namespace Curling09
{
    public class LocalPlayerInfo : PlayerInfo
    {
        #region Properties

        public override PlayerType Type
        {
            get { return PlayerType.Local; }
        }
        public PlayerIndex PlayerIndex { get; private set; }
        public LocalNetworkGamer NetworkGamer { get; set; }
        public Texture2D GamerPicture { get; set; }

        #endregion

        #region Constructors

        public LocalPlayerInfo(PlayerIndex index)
        {
            PlayerIndex = index;
        }

        #endregion
    }
}
