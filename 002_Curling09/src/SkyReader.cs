using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Curling09
{
    /// <summary>
    /// Represents a class for reading Sky objects from the content pipeline.
    /// </summary>
    public class SkyReader : ContentTypeReader<Sky>
    {
        /// <summary>
        /// Reads and returns the object from the content file.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="existingInstance"></param>
        /// <returns>The object loaded from the file.</returns>
        protected override Sky Read(ContentReader input, Sky existingInstance)
        {
            return new Sky(input);
        }
    }
}
