using System;
using System.Configuration;
using System.Threading;

namespace Lordario.Server
{
    /// <summary>
    /// Starts the Lordario server at the address of the LordarioServiceAddress setting (the
    /// editor's default address when it is not set) and runs until Enter is pressed.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var address = ConfigurationManager.AppSettings["LordarioServiceAddress"] ?? "http://127.0.0.1:8181/LordarioService";
            using (LordarioServerHost.Start(address))
            {
                Console.WriteLine("Lordario server listening at " + address + " (Enter stops it)");
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
