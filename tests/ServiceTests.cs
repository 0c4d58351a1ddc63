using System.IO;
using System.Management;
using Xunit;

namespace EnableService.Tests
{
    /// <summary>
    /// Runs the program against the stand-in's table, services.txt in the working directory; the
    /// tests of one class run one at a time, so they share that file.
    /// </summary>
    public class ServiceTests
    {
        #region Helpers

        private const string _tableFile = "services.txt";

        private static string[] Run(string table, params string[] arguments)
        {
            File.WriteAllText(_tableFile, table);
            // The argument array is passed as the entry point's single string[] parameter, and the
            // target is null because an entry point is static.
            typeof(Service).Assembly.EntryPoint.Invoke(null, new object[] { arguments });
            return File.ReadAllLines(_tableFile);
        }

        #endregion

        #region Tests

        [Fact]
        public void StartActionStartsStoppedService()
        {
            Assert.Equal(new[] { "Bits,Running,Manual", "W32Time,Running,Auto" }, Run("Bits,Stopped,Manual\nW32Time,Running,Auto\n", "0", "Bits"));
        }

        [Fact]
        public void StartActionEnablesDisabledService()
        {
            Assert.Equal(new[] { "Spooler,Running,Manual" }, Run("Spooler,Stopped,Disabled\n", "0", "Spooler"));
        }

        [Fact]
        public void StopActionStopsRunningService()
        {
            Assert.Equal(new[] { "W32Time,Stopped,Auto" }, Run("W32Time,Running,Auto\n", "1", "W32Time"));
        }

        [Fact]
        public void IsServiceStoppedIsFalseOnlyWhenRunning()
        {
            File.WriteAllText(_tableFile, "W32Time,Running,Auto\nBits,Start Pending,Manual\n");
            Assert.False(Service.IsServiceStopped("W32Time"));
            // A state of Start Pending counts as stopped, since only the exact state Running gives
            // false.
            Assert.True(Service.IsServiceStopped("Bits"));
        }

        [Fact]
        public void UnknownServiceThrowsManagementExceptionNamingIt()
        {
            File.WriteAllText(_tableFile, "W32Time,Running,Auto\n");
            Assert.Contains("Nope", Assert.Throws<ManagementException>(() => Service.IsServiceStopped("Nope")).Message);
            Assert.Contains("Nope", Assert.Throws<ManagementException>(() => Service.StartService("Nope")).Message);
            Assert.Contains("Nope", Assert.Throws<ManagementException>(() => Service.StopService("Nope")).Message);
        }

        [Fact]
        public void OtherArgumentsOrRunningServiceLeaveTableAsItWas()
        {
            foreach (string[] arguments in new[] { new string[0], new[] { "0" }, new[] { "2", "Bits" }, new[] { "0", "W32Time" } })
                Assert.Equal(new[] { "Bits,Stopped,Manual", "W32Time,Running,Auto" }, Run("Bits,Stopped,Manual\nW32Time,Running,Auto\n", arguments));
        }

        #endregion
    }
}
