using System;

namespace Host
{
    /// <summary>
    /// The start: builds the level and reads typed commands from standard input, one a line, until
    /// quit or the end of the input.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var session = new Session(Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!session.Execute(line))
                {
                    break;
                }
            }
        }
    }
}
