/*
 * Command-line entry point that takes an action number and a service name, then has Service start
 * or stop that service on the local machine.
 */
using System.Globalization;

namespace EnableService
{
    public enum ServiceAction
    {
        Start,
        Stop
    }

    internal static class EnableService
    {
        #region Main Method

        [System.STAThread]
        private static void Main(string[] arguments)
        {
            // Any argument count other than two exits silently.
            if (arguments.Length != 2)
                return;

            // "0" maps to Start and "1" to Stop, and other numbers match no case and do nothing.
            ServiceAction action = (ServiceAction)System.Convert.ToInt32(arguments[0], CultureInfo.CurrentCulture);
            string serviceName = arguments[1];

            switch(action)
            {
                case ServiceAction.Start:
                {
                    Service.StartService(serviceName);
                    break;
                }
                case ServiceAction.Stop:
                {
                    Service.StopService(serviceName);
                    break;
                }
            }
        }

        #endregion
    }
}
