// Stand-in for the MyMarket application, which this project does not rebuild. The updater
// starts mymarket.exe after an update; this one only says that it started, with its version file.
using System;
using System.IO;

namespace MyMarket
{
    internal static class Program
    {
        static void Main()
        {
            Console.WriteLine("MyMarket started: " + File.ReadAllText("mymarketver.json"));
        }
    }
}
