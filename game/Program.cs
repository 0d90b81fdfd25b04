using System;

namespace LevelPipelineContent
{
    /// <summary>
    /// The program's entry point.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts the game and runs it until it exits.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (PlatformerGame game = new PlatformerGame())
            {
                game.Run();
            }
        }
    }
}
