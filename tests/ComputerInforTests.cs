/*
 * Builds ComputerInfor on fresh temp log paths, checks the begin and end lines it logs, and
 * compares its properties with .NET's view of the network, the OS and the root drive. A second
 * test checks that a log in a missing folder throws, and that reads on many threads still log.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Xunit;

namespace quameVik.CoreFoundation.Tests
{
    /// <summary>
    /// Reads this machine through ComputerInfor, as a caller does.
    /// </summary>
    public class ComputerInforTests
    {
        /// <summary>
        /// A GUID name keeps the parallel runs from sharing a file.
        /// </summary>
        private static string NewLog() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");

        private static void AssertLogged(string log)
        {
            string[] lines = File.ReadAllLines(log);
            Assert.Equal(2, lines.Length);
            // The pattern checks only the digit layout of the time, not whether it is a real date.
            Assert.Matches(@"^Begin to get computer information: \d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", lines[0]);
            Assert.Matches(@"^End to get: \d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", lines[1]);
        }

        [Fact]
        public void ReadsThisMachineAndLogsTheQuery()
        {
            string log = NewLog();
            using (ComputerInfor info = new ComputerInfor(log))
            {
                AssertLogged(log);
                // The colons are removed to match PhysicalAddress.ToString, and the same interface
                // has to carry the IP.
                Assert.Contains(NetworkInterface.GetAllNetworkInterfaces(), n => n.GetPhysicalAddress().ToString() == info.MacAddress.Replace(":", "")
                    && n.GetIPProperties().UnicastAddresses.Any(a => a.Address.ToString() == info.IPAddress));
                Assert.Equal(Environment.OSVersion.VersionString, info.SystemVersion);
                Assert.Equal(new DriveInfo("/").DriveFormat, info.DiskFileSystem);
                Assert.NotEmpty(info.cpuid);
                // The root disk's serial has to be among all disk serials.
                Assert.Contains(info.SysDiskSerial, info.DiskSerial);
                Assert.NotEmpty(info.DiskType);
            }
        }

        [Fact]
        public void LogInMissingFolderThrowsAndLaterReadsOnManyThreadsStillLog()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "x.log");
            Assert.Throws<DirectoryNotFoundException>(() => new ComputerInfor(missing));
            // At least four pool threads let the loop run on several threads, each with its own
            // thread-static block.
            System.Threading.ThreadPool.SetMinThreads(4, 4);
            System.Threading.Tasks.Parallel.For(0, 100, i =>
            {
                string log = NewLog();
                new ComputerInfor(log).Dispose();
                AssertLogged(log);
            });
        }
    }
}
