// Stand-in for the start-up hook of the game's Farseer 2.x-era physics build (FarseerGames.FarseerPhysics), which no
// package serves. ScreenManager calls it next to the game's own Curling09.PreLoad.Perform.
namespace FarseerGames.FarseerPhysics
{
    public static class PreLoad
    {
        /// <summary>
        /// The simulator needs nothing prepared ahead, so, like Curling09.PreLoad.Perform, this does nothing.
        /// </summary>
        public static void Perform()
        {
        }
    }
}
