/*
 * Picks which spin Query accepts; Either skips the spin test.
 */
namespace Curling09.AI
{
	public enum RotationDirection
	{
		Clockwise,
		CounterClockwise,
		Either		
	}    
}
