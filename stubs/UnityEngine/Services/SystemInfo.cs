// Stand-in for UnityEngine.SystemInfo (read from the machine).
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get
            {
                string product = ReadLine("/sys/devices/virtual/dmi/id/product_name");
                return string.IsNullOrEmpty(product) ? Environment.MachineName : product;
            }
        }

        // Megabytes of physical memory.
        public static int systemMemorySize
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadAllLines("/proc/meminfo"))
                    {
                        if (!line.StartsWith("MemTotal:"))
                            continue;
                        string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        return (int)(long.Parse(parts[1]) / 1024);
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                return 0;
            }
        }

        static string ReadLine(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
