/*
 * Creates, removes, checks and lists ODBC data sources by writing the registry keys that ODBC
 * itself reads, under HKEY_LOCAL_MACHINE in the Wow6432Node branch, where 32-bit ODBC settings are
 * kept on 64-bit Windows. Every method opens its keys with CreateSubKey, which creates a missing
 * key instead of failing, so each method needs write access to HKLM. A DSN lives in two places: a
 * name-to-driver entry in the ODBC Data Sources list and a key of its own settings.
 */
using Microsoft.Win32;
using System.Collections.Generic;

namespace Wpf.Ui.Gallery
{
    public static class ODBCManager
    {
        const string ODBC_INI_REG_PATH = "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI\\";
        const string ODBCINST_INI_REG_PATH = "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI\\";
        /// <summary>
        /// First reads the driver's library path from the driver's ODBCINST.INI key. It then adds
        /// dsnName, with driverName as its value, to the data sources list, and finally writes the
        /// DSN's own key. That key's Driver value holds the path read first, not the driver name.
        /// </summary>
        public static void CreateDSN(string dsnName, string description, string server, string driverName, bool trustedConnection, string database)
        {
            // Determine driver name
            RegistryKey driverKey = Registry.LocalMachine.CreateSubKey(ODBCINST_INI_REG_PATH + driverName);
            if (driverKey == null) { throw new System.Exception(string.Format("ODBC Registry key for driver '{0}' does not exist", driverName)); }
            var sDriverName = driverKey.GetValue("Driver").ToString();

            // Add linked driver to data source list
            RegistryKey dataSourceKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI\\ODBC Data Sources");
            if (dataSourceKey == null) { throw new System.Exception("ODBC Registry key for datasources does not exist"); }
            dataSourceKey.SetValue(dsnName, driverName);

            //Create DSN information
            RegistryKey dsnKey = Registry.LocalMachine.CreateSubKey(ODBC_INI_REG_PATH + dsnName);
            if (dsnKey == null) { throw new System.Exception("ODBC Registry key for DSN was not created"); }
            // When Globals.Replicate is set, the trustedConnection argument is ignored:
            // Trusted_Connection is always written as Yes and no LastUser value is written.
            // Otherwise LastUser takes Globals.ODBCUser.
            if (Globals.Replicate)
            {
                dsnKey.SetValue("Description", description);
                dsnKey.SetValue("Driver", sDriverName);
                dsnKey.SetValue("Server", server);
                dsnKey.SetValue("Database", database);
                trustedConnection = true;
                dsnKey.SetValue("Trusted_Connection", trustedConnection ? "Yes" : "No");
            }
            else
            {
                dsnKey.SetValue("Description", description);
                dsnKey.SetValue("Driver", sDriverName);
                dsnKey.SetValue("LastUser", Globals.ODBCUser);
                dsnKey.SetValue("Server", server);
                dsnKey.SetValue("Database", database);
                dsnKey.SetValue("Trusted_Connection", trustedConnection ? "Yes" : "No");
            }
        }

        /// <summary>
        /// Deletes the DSN's settings key before its list entry. Registry DeleteSubKeyTree and
        /// DeleteValue throw if the key or value is missing, so removing a DSN that does not exist
        /// raises an exception, and a failure in the first step leaves the list entry in place.
        /// </summary>
        public static void RemoveDSN(string dsnName)
        {
            Registry.LocalMachine.DeleteSubKeyTree(ODBC_INI_REG_PATH + dsnName);

            RegistryKey dataSourceKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI\\ODBC Data Sources");
            if (dataSourceKey == null) { throw new System.Exception("ODBC Registry key for datasources does not exist"); }
            dataSourceKey.DeleteValue(dsnName);
        }
        public static bool DSNExists(string dsnName)
        {
            RegistryKey dataSourceKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI\\ODBC Data Sources");
            if (dataSourceKey == null) { throw new System.Exception("ODBC Registry key for datasources does not exist"); }

            // Only the list entry is checked; a settings key without a list entry reports false.
            return dataSourceKey.GetValue(dsnName) != null;
        }
        /// <summary>
        /// Retrieves the installed SQL drivers on a system.
        /// </summary>
        /// <returns>The installed sql server drivers.</returns>
        public static string[] GetInstalledDrivers()
        {
            RegistryKey driversKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI\\ODBC Drivers");
            if (driversKey == null) { throw new System.Exception("ODBC Registry key for drivers does not exist"); }
            var InstalledDrivers = driversKey.GetValueNames();
            var ret_val = new List<string>();
            foreach (var InstalledDriver in InstalledDrivers)
            {
                // The default value is skipped by its name "(Default)"; each remaining value name
                // is a driver name, and with none installed an empty array is returned.
                if (InstalledDriver != "(Default)")
                {
                    ret_val.Add(InstalledDriver);
                }
            }
            return ret_val.ToArray();
        }
    }
}
