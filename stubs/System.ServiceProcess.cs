// Stand-in for the Windows Service Control Manager, built into the program off Windows.
// It starts and stops the services of services.txt (see System.Management.cs).
using System.Management;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped,
        Running
    }

    public class ServiceController : IDisposable
    {
        private const string _state = "State";
        private const string _startMode = "StartMode";
        private const string _disabled = "Disabled";
        private readonly string _serviceName;

        /// <summary>
        /// machineName is ignored here, unlike the real ServiceController, which addresses that
        /// machine.
        /// </summary>
        public ServiceController(string name, string machineName)
        {
            _serviceName = name;
        }

        public void Start()
        {
            if (ServiceTable.Read(_serviceName, _startMode) == _disabled || ServiceTable.Read(_serviceName, _state) == ServiceControllerStatus.Running.ToString())
                throw new InvalidOperationException("Cannot start service " + _serviceName);
            ServiceTable.Write(_serviceName, _state, ServiceControllerStatus.Running.ToString());
        }

        public void Stop()
        {
            // Stopped is written unchecked; the real Stop throws when the service cannot stop.
            ServiceTable.Write(_serviceName, _state, ServiceControllerStatus.Stopped.ToString());
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (ServiceTable.Read(_serviceName, _state) != desiredStatus.ToString())
                Thread.Sleep(100);
        }

        public void Dispose()
        {
        }
    }
}
