/*
 * Starts, stops or checks a Windows service on the local machine by combining WMI with
 * ServiceController. Each method binds a ManagementObject to the Win32_Service instance of that
 * name and reads its StartMode or State property. ServiceController then does the actual start or
 * stop and blocks until the target status is reached. A ManagementException raised while reading
 * or changing the WMI object is replaced by a new one whose message is the InvalidService resource
 * formatted with the service name.
 */
using System;
using System.Globalization;
using System.Management;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using EnableService.Properties;

namespace EnableService
{
    public static class Service
    {
        #region Constant and Fields

        /// <summary>
        /// These WMI property, value and method names are compared ordinally, so their case must
        /// match exactly.
        /// </summary>
        private const string _startMode = "StartMode";
        private const string _disabled = "Disabled";
        private const string _manual = "Manual";
        private const string _state = "State";
        private const string _running = "Running";
        private const string _changeStartMode = "ChangeStartMode";
        private const string _returnValue = "returnValue";
        /// <summary>
        /// For machine "PC1" and service "MySvc", the object path becomes
        /// \\PC1\root\cimv2:Win32_Service.Name='MySvc'.
        /// </summary>
        private const string _servicePath = "\\root\\cimv2:Win32_Service.Name=";

        #endregion

        #region Methods

        /// <summary>
        /// Synchronized locks on the Service type, so concurrent calls run one at a time. The
        /// method returns false only when State is exactly "Running", and any other state counts as
        /// stopped.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool IsServiceStopped(string serviceName)
        {
            using (ManagementObject management = new ManagementObject(string.Format(CultureInfo.CurrentCulture, "\\\\{0}{1}'{2}'", Environment.MachineName, _servicePath, serviceName)))
            {
                try
                {
                    if (string.Compare(management[_state].ToString(), _running, StringComparison.Ordinal) == 0)
                        return false;
                }
                catch(ManagementException)
                {
                    throw new ManagementException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidService, serviceName));
                }
            }

            return true;
        }

        public static void StartService(string serviceName)
        {
            string machineName = Environment.MachineName;

            using (ManagementObject management = new ManagementObject(string.Format(CultureInfo.CurrentCulture, "\\\\{0}{1}'{2}'", machineName, _servicePath, serviceName)))
            {
                try
                {
                    // A Disabled service cannot be started, so its start mode is first changed to
                    // Manual.
                    if (string.Compare(management[_startMode].ToString(), _disabled, StringComparison.Ordinal) == 0)
                    {
                        ManagementBaseObject managementParams = management.GetMethodParameters(_changeStartMode);
                        managementParams[_startMode] = _manual;
                        // ChangeStartMode is invoked with the Manual start mode; a nonzero return
                        // value is a WMI failure code.
                        ManagementBaseObject managementResult = management.InvokeMethod(_changeStartMode, managementParams, null);
                        // A null result skips the return-value check.
                        if (managementResult != null)
                        {
                            int result = Convert.ToInt32(managementResult[_returnValue], CultureInfo.CurrentCulture);
                            if (result != 0)
                                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Error while changing the startup type: {0}", result));
                        }
                    }

                    // An already running service is left as it is, even after the start-mode
                    // change above.
                    if (string.Compare(management[_state].ToString(), _running, StringComparison.Ordinal) == 0)
                        return;

                    using (ServiceController service = new ServiceController(serviceName, machineName))
                    {
                        service.Start();
                        // WaitForStatus has no timeout here and blocks until the service reports
                        // Running.
                        service.WaitForStatus(ServiceControllerStatus.Running);
                    }
                }
                catch(ManagementException)
                {
                    // Only ManagementException is translated, and the ArgumentException above and
                    // ServiceController errors pass through unchanged.
                    throw new ManagementException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidService, serviceName));
                }
            }
        }

        public static void StopService(string serviceName)
        {
            string machineName = Environment.MachineName;

            using (ManagementObject management = new ManagementObject(string.Format(CultureInfo.CurrentCulture, "\\\\{0}{1}'{2}'", machineName, _servicePath, serviceName)))
            {
                try
                {
                    // Only a service whose State is exactly "Running" is stopped, and any other
                    // state returns without action.
                    if (string.Compare(management[_state].ToString(), _running, StringComparison.Ordinal) != 0)
                        return;

                    using (ServiceController service = new ServiceController(serviceName, machineName))
                    {
                        service.Stop();
                        // Blocks without a timeout until the service reports Stopped.
                        service.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                }
                catch(ManagementException)
                {
                    throw new ManagementException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidService, serviceName));
                }
            }
        }

        #endregion
    }
}
