// Stand-in for Windows Phone: the phone host program (runs an app and reads typed commands from stdin).
using System;

namespace Phone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new PhoneHost(args.Length > 0 ? args[0] : "PanoramaApp2");
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.Write(host.Command(line));
                if (line.Trim() == "quit")
                {
                    return;
                }
            }
            host.Command("quit");
        }
    }
}
