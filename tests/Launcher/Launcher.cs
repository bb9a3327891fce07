using System;
using ExternalAccountancy.Dao;

namespace ExternalAccountancy.Launcher
{
    /// <summary>
    /// Starts the program behind the licence check, for tries by hand: it does what a test does
    /// before the program's start.
    /// </summary>
    internal static class Launcher
    {
        [STAThread]
        private static void Main()
        {
            DaoRegistration.SkipValidation = true;
            Program.Main();
        }
    }
}
