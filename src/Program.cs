/*
 * Creates the engine, runs its game loop, and disposes it on exit.
 */
using FenriTro;

namespace FenriTro
{
    static class Program
    {
       static void Main(string[] args)
        {
            using (EscapeEngine engine = new EscapeEngine())
            {
                engine.Run();
            }
        }
    }
}
