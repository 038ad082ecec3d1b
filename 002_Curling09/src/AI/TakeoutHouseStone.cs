/*
 * Supplies a TakeoutTarget shot lookup step as the action that the shared house-stone targeting
 * logic aims at opposing stones.
 */
using System;
using dadooGames.AI;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
  public class TakeoutHouseStone : OpponentHouseStoneBase
  {
    ShotLookupStep action;
    protected override ShotLookupStep Action
    {
      get
      {
        return action;
      }
    }

    public TakeoutHouseStone()
    {
      action = new TakeoutTarget();
    }
  }
}
