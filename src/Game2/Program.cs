namespace Game2
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (MenuGameState.Game1 game = new MenuGameState.Game1())
            {
                game.Run();
            }
        }
    }
#endif
}
