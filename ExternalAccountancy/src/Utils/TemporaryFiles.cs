using System;
using System.Collections.Generic;
using System.IO;

namespace ExternalAccountancy.Utils
{
    /// <summary>
    /// Temporary files the program opened for the user (previews, UPO, XML), removed at exit.
    /// </summary>
    public static class TemporaryFiles
    {
        public static Dictionary<string, string> Files { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Deletes every registered file; one still open in another program is left behind.
        /// </summary>
        public static void DeleteAll()
        {
            foreach (string path in Files.Keys)
            {
                try
                {
                    File.Delete(path);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
            Files.Clear();
        }
    }
}
