/*
 * Plain settable implementation of IRectangularArea: X, Y, Width and Height are auto-properties
 * with no checks, so any value is kept as given.
 */
namespace Curling09
{
    public class RectangularArea : IRectangularArea
    {
        #region IRectangularArea Members

        public float X
        {
            get;
            set;
        }

        public float Y
        {
            get;
            set;
        }

        public float Width
        {
            get;
            set;
        }

        public float Height
        {
            get;
            set;
        }

        #endregion
    }
}
