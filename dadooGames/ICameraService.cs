using Microsoft.Xna.Framework;

namespace dadooGames
{
    /// <summary>
    /// A camera that the scene is drawn through: its matrices and where it stands and looks.
    /// </summary>
    public interface ICameraService
    {
        Matrix View { get; }
        Matrix Projection { get; }
        Vector3 Position { get; }
        Vector3 Target { get; }
        Vector3 Up { get; }
        float FarPlaneDistance { get; }
    }
}
