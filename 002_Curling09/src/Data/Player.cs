/*
 * Holds a player's name, a handedness flag that starts out false, and a Tag slot that can carry
 * any object the caller attaches.
 */
using System;
using Microsoft.Xna.Framework;

namespace Curling09.Data
{
    public class Player
    {
        private string name;
        /// <summary>
        /// Public field behind Lefthanded, so handedness can be changed through the field or
        /// through the property with the same effect.
        /// </summary>
        public Boolean lefthanded;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public object Tag
        {
            get;
            set;
        }

        public Boolean Lefthanded
        {
            get { return lefthanded; }
            set { lefthanded = value; }
        }

        public Player(Team playerTeam, string playerName)
        {
            this.name = playerName;

            this.lefthanded = false;
        }
    }
}
