// Stand-in for the PrinterManager's helper program e-WinSpool.exe, which relays the Windows
// spooler's new-job notifications into the registry. Mono keeps the registry per process, so a
// second process cannot reach the PrinterManager: the spooler stand-in (stubs/System.Printing,
// WinSpoolNotifier) writes the notifications inside the PrinterManager's process instead. This
// program only answers the PrinterManager's start and ends.
using System;

static class Program
{
    static int Main()
    {
        Console.WriteLine("e-WinSpool stand-in: spooler notifications come from the System.Printing stand-in in the PrinterManager's process.");
        return 0;
    }
}
