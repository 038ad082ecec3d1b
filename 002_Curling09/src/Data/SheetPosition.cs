using System;

namespace Curling09.Data
{
    /// <summary>
    /// Flags combine; for example, OnSheet | InPlay | InHouse is 0x7.
    /// </summary>
    [Flags]
    public enum SheetPosition
    {
        None    = 0x0,
        OnSheet = 0x1,
        InPlay  = 0x2,
        InHouse = 0x4,
        Guard   = 0x8,
        /// <summary>
        /// Marks a skipped stone of a Targets match, so Closest scoring leaves it out.
        /// </summary>
        InTarget = 0x10,
    }
}
