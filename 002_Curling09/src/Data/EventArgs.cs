/*
 * A generic value wrapper holding one target item, and a handler delegate that receives it.
 */
namespace Curling09.Data
{
	public struct EventArgs<T>
	{
		private T target;
		public T Target
		{
			get { return target; }
		}
		public EventArgs(T targetItem)
		{
			target = targetItem;
		}
	}

	public delegate void CurlingEventHandler<T>(EventArgs<T> args);
}
