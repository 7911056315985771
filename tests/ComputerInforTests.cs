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
        private static string NewLog() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");

        private static void AssertLogged(string log)
        {
            string[] lines = File.ReadAllLines(log);
            Assert.Equal(2, lines.Length);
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
                NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces().Single(
                    n => string.Join(":", n.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))) == info.MacAddress);
                Assert.Contains(info.IPAddress, adapter.GetIPProperties().UnicastAddresses.Select(a => a.Address.ToString()));
                Assert.Equal(Environment.OSVersion.VersionString, info.SystemVersion);
                Assert.Equal(new DriveInfo("/").DriveFormat, info.DiskFileSystem);
                Assert.NotEmpty(info.cpuid);
            }
        }

        [Fact]
        public void LogInMissingFolderThrowsAndTheNextReadStillLogs()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "x.log");
            Assert.Throws<DirectoryNotFoundException>(() => new ComputerInfor(missing));
            string log = NewLog();
            new ComputerInfor(log).Dispose();
            AssertLogged(log);
        }
    }
}
