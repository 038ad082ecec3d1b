using System;

namespace Curling09.Data
{
    /// <summary>
    /// The handler receives only the EventArgs&lt;T&gt;, with no sender argument.
    /// </summary>
    public delegate void CurlingEventHandler<T>(EventArgs<T> args);
}
