// Example: Quarinor.Licensing (014) checks the licence code given as argument for knowledgeMANAGER
// (product 3, version 1.0) on this machine, bound to the system volume's serial. The check stays
// in force: the licence key is not in the sources, so every code is refused (-1).
using System;
using Quarinor.Licensing;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: LicensingExample.exe <licence code>");
            return 2;
        }
        DateTime finalDate = DateTime.MinValue;
        int days = LicenseManager.ValidateLicenseCode(3, args[0], new Version(1, 0), ref finalDate, false);
        Console.WriteLine("System volume serial: {0}", LicenseManager.GetSystemDriveSerial());
        Console.WriteLine("Licence code {0}: {1}", args[0], days == -1 ? "refused" : days == 0 ? "valid" : "valid for a trial of " + days + " days");
        return days == -1 ? 1 : 0;
    }
}
