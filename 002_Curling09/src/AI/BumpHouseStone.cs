/*
 * Supplies a BumpTarget shot lookup step as the action that the shared house-stone targeting logic
 * aims at stones.
 */
using System;
using dadooGames.AI;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
  public class BumpHouseStone : OpponentHouseStoneBase
  {
    ShotLookupStep action;
    protected override ShotLookupStep Action
    {
      get
      {
        return action;
      }
    }

    public BumpHouseStone()
    {
      action = new BumpTarget();
    }
  }
}
