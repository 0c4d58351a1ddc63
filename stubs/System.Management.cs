// Stand-in for the Windows service manager (WMI's Win32_Service), built into the program off Windows.
// Its services are the lines Name,State,StartMode of services.txt in the working directory.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    internal static class ServiceTable
    {
        #region Constant and Fields

        private const string _fileName = "services.txt";
        private static readonly string[] _columns = { "Name", "State", "StartMode" };

        #endregion

        #region Methods

        /// <summary>
        /// Returns the column of the named service, or null when the table lacks either.
        /// </summary>
        internal static string Read(string serviceName, string column)
        {
            int index = ColumnIndex(column);
            foreach (string line in File.ReadAllLines(_fileName))
            {
                string[] fields = line.Split(',');
                if (string.Equals(fields[0], serviceName, StringComparison.OrdinalIgnoreCase))
                    return index < 0 ? null : fields[index];
            }

            return null;
        }

        internal static void Write(string serviceName, string column, string value)
        {
            int index = ColumnIndex(column);
            string[] lines = File.ReadAllLines(_fileName);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split(',');
                if (string.Equals(fields[0], serviceName, StringComparison.OrdinalIgnoreCase))
                {
                    fields[index] = value;
                    lines[i] = string.Join(",", fields);
                }
            }

            File.WriteAllLines(_fileName, lines);
        }

        private static int ColumnIndex(string column)
        {
            return Array.FindIndex(_columns, name => string.Equals(name, column, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public virtual object this[string propertyName]
        {
            get { object value; return _properties.TryGetValue(propertyName, out value) ? value : null; }
            set { _properties[propertyName] = value; }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One Win32_Service; its name is the quoted part of the path.
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        private const string _startMode = "StartMode";
        private const string _returnValue = "ReturnValue";
        private const int _invalidParameter = 21;
        private readonly string _serviceName;

        public ManagementObject(string path)
        {
            _serviceName = path.Split('\'')[1];
        }

        public override object this[string propertyName]
        {
            get
            {
                string value = ServiceTable.Read(_serviceName, propertyName);
                if (value == null)
                    throw new ManagementException("Not found");
                return value;
            }
        }

        /// <summary>
        /// methodName is ignored here and an empty object comes back, unlike WMI, which returns the
        /// parameter object of the named method.
        /// </summary>
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }

        /// <summary>
        /// ChangeStartMode: writes the given StartMode; without one it changes nothing and
        /// returns ReturnValue 21 (invalid parameter).
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            // methodName and options are ignored, so every call acts as ChangeStartMode, unlike
            // WMI, which runs the method it is named.
            ManagementBaseObject outParameters = new ManagementBaseObject();
            string startMode = inParameters[_startMode] as string;
            if (startMode != null)
                ServiceTable.Write(_serviceName, _startMode, startMode);
            outParameters[_returnValue] = startMode == null ? _invalidParameter : 0;
            return outParameters;
        }
    }
}
