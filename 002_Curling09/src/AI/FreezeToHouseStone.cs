/*
 * Makes the base class's Action a FreezeToTargetStone, created once in the constructor and
 * returned on every read.
 */
namespace Curling09.AI
{
    public class FreezeToHouseStone : OpponentHouseStoneBase
    {
        private ShotLookupStep action;

        protected override ShotLookupStep Action
        {
            get { return action; }
        }

        public FreezeToHouseStone()
        {
            action = new FreezeToTargetStone();
        }
    }    
}
