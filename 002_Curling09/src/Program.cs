/*
 * Runs the curling game. If an exception escapes its construction, run or disposal, it runs a
 * DebugGame built from that exception instead.
 */
using System;

using dadooGames.Debug;

namespace Curling09
{
    static class Program
    {
        private static void Main(string[] args)
        {
            try
            {
                using (var game = new CurlingGame())
                {
                    game.Run();
                }
            }
            catch (Exception ex)
            {
                using (var game = new DebugGame(ex))
                {
                    game.TransitionOnSeconds = 0.75f;
                    game.Run();
                }
            }
        }
    }
}
