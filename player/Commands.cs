using System.IO;

namespace Player
{
    public class Commands
    {
        public Commands(TextWriter output)
        {
        }

        public void Run(string line)
        {
        }
    }
}
