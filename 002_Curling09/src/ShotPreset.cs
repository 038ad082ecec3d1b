/*
 * Describes a shot setup: the shooter's color and a list of stones, each with a color, position
 * and goal. The list starts empty, and its reference cannot be replaced from outside.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    public class ShotPreset
    {
        public class GoalCriteria
        {
        }

        public class Stone
        {
            public Color Color { get; set; }
            public Vector2 Position { get; set; }
            public GoalCriteria Goal { get; set; }
        }

        public Color ShooterColor { get; set; }
        public List<Stone> Stones { get; private set; }

        public ShotPreset()
        {
            Stones = new List<Stone>();
        }
    }
}
