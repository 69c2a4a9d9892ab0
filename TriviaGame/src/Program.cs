namespace TriviaGame
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (TrivGame game = new TrivGame())
            {
                game.Run();
            }
        }
    }
#endif
}
