/*
 * Network actions as bit flags, so Find and Create can be combined.
 */
using System;

namespace Curling09.Net
{
    [Flags]
    public enum NetworkAction
    {
        None   = 0x00,
        Find   = 0x01,
        Create = 0x02
    }
}
