// The start: a console program that does the Unity player's part for the game's boot scene.
namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
