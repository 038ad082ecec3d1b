/*
 * Aims a shot lookup step, supplied by a subclass, at stones in the house as one decision step.
 * Validate picks a starting index into manager.InHouse: zero, or decision.Counting while the
 * decision is counting. It checks the step against that stone. PerformAction resumes from the same
 * stoneIndex, so Validate must run first on each decision.
 */
using System;
using dadooGames.AI;
using Microsoft.Xna.Framework;

namespace Curling09.AI
{
  public abstract class OpponentHouseStoneBase : StepBase
  {
    protected int stoneIndex;
    protected abstract ShotLookupStep Action { get; }

    public bool ClosestOnly { get; set; }

    public override bool Validate()
    {
      bool isValid = false;
      CurlingDecision decision = AIUtilities.CurrentDecision;
      TraditionalMatchManager manager = decision.Manager;
      if (manager.InHouse.Count > 0)
      {
        stoneIndex = 0;
        if (decision.IsCounting)
        {
          stoneIndex = decision.Counting;
        }

        if (stoneIndex < manager.InHouse.Count)
        {
          Action.TargetPosition = manager.InHouse[stoneIndex].Position;
          if (Action.Validate())
          {
            isValid = true;
          }
        }
      }

      return isValid;
    }

    public override bool PerformAction()
    {
      CurlingDecision decision = AIUtilities.CurrentDecision;
      TraditionalMatchManager manager = decision.Manager;

      // Stones of the agent's own team are skipped. With ClosestOnly, the first opposing stone
      // whose shot fails ends the search; otherwise later opposing stones are tried in list order.
      while (stoneIndex < manager.InHouse.Count)
      {
        if (manager.InHouse[stoneIndex].Team != decision.Agent.Team)
        {
          Action.TargetPosition = manager.InHouse[stoneIndex].Position;

          if (Action.PerformAction())
          {
            return true;
          }
          else if (ClosestOnly)
          {
            return false;
          }
        }

        stoneIndex++;
      }

      return false;
    }
  }
}
