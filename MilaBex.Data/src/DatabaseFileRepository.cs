using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using MilaBex.Core.Entity;

namespace MilaBex.Data
{
    /// <summary>
    /// This class using for getting the latest database path.
    /// </summary>
    public class DatabaseFileRepository
    {
        List<string> databasePaths;
        public string databaseName = "Evmeria.mdb";

        /// <summary>
        /// This method using for getting the latest database path
        /// </summary>
        public string GetLatestDatabase()
        {
            databasePaths = new List<string>();
            List<DatabaseFileInfo> databaseFile = new List<DatabaseFileInfo>();
            string latestDBPath = string.Empty;

            // The key is opened read-only; when it exists, the recursive search under Software is
            // skipped.
            RegistryKey mainKey = Registry.LocalMachine.OpenSubKey(@"Software\Evmeria\Evmeria PC Manager", false);

            if (mainKey != null)
            {
                if (mainKey.ValueCount > 0)
                {
                    foreach (string valueName in mainKey.GetValueNames())
                    {
                        // Each value's data is taken as a file path, and the last one that exists
                        // wins, so the result follows the registry's value order, not file dates.
                        if (File.Exists(mainKey.GetValue(valueName).ToString()))
                        {
                            latestDBPath = mainKey.GetValue(valueName).ToString();
                        }
                    }
                }
            }
            else
            {
                // The fallback walks every key under HKLM\Software, which can be slow on large
                // registries.
                RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(@"Software\", false);
                if (rootKey != null)
                    databasePaths = Search_For_Registry_Keys(rootKey, databaseName);

                if (databasePaths != null && databasePaths.Count > 0)
                    databaseFile = GetDatabaseFileList(databasePaths);

                if (databaseFile != null && databaseFile.Count > 0)
                    latestDBPath = GetLatestDatabasePath(databaseFile);
            }

            // An empty string means no existing database file was found.
            return latestDBPath;
        }

        /// <summary>
        /// This access database registry keys are taking each sub key values and checks inside Software folder in LocalMachine, 
        /// if that values contains the evmeria.mdb string, then we will be storing that path to variable.
        /// </summary>
        /// <param name="registryKey"></param>
        /// <param name="searchValue"></param>
        /// <returns></returns>
        public List<string> Search_For_Registry_Keys(RegistryKey registryKey, string searchValue)
        {
            if (registryKey.SubKeyCount > 0)
            {
                foreach (string subkeyName in registryKey.GetSubKeyNames())
                {
                    try
                    {
                        // Keys that cannot be opened throw here and are skipped silently by the
                        // empty catch.
                        if (registryKey.OpenSubKey(subkeyName).SubKeyCount > 0)
                        {
                            // The result of the recursive call is dropped, but matches still
                            // collect in the shared databasePaths field.
                            Search_For_Registry_Keys(registryKey.OpenSubKey(subkeyName), searchValue);
                            Search_For_Registry_Value(registryKey.OpenSubKey(subkeyName), searchValue);
                        }
                        else
                        {
                            // Leaf keys, those with no subkeys, have their values searched here.
                            databasePaths = Search_For_Registry_Value(registryKey.OpenSubKey(subkeyName), searchValue);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                databasePaths = Search_For_Registry_Value(registryKey, searchValue);
            }
            return databasePaths;
        }

        /// <summary>
        /// This method taking each registry key value and storing the matching valaue and return to caller.
        /// </summary>
        /// <param name="subKey"></param>
        /// <param name="searchValue"></param>
        /// <returns></returns>
        public List<string> Search_For_Registry_Value(RegistryKey subKey, string searchValue)
        {
            if (subKey.ValueCount > 0)
            {
                foreach (string valueName in subKey.GetValueNames())
                {
                    // The match is on the value name, not its data, and ignores case, so a value
                    // named with a full path containing Evmeria.mdb is what gets collected.
                    if (valueName.ToLower().Contains(searchValue.ToLower()))
                    {
                        databasePaths.Add(valueName);
                    }
                }
            }
            return databasePaths;
        }

        /// <summary>
        /// This method using for getting the created date in database list
        /// </summary>
        public List<DatabaseFileInfo> GetDatabaseFileList(List<string> databasePaths)
        {
            List<DatabaseFileInfo> databaseFile = new List<DatabaseFileInfo>();
            DatabaseFileInfo file;
            foreach (string databasePath in databasePaths)
            {
                // Paths whose file no longer exists are dropped, so the result can be empty.
                if (File.Exists(databasePath))
                {
                    file = new DatabaseFileInfo();
                    file.DatabasePath = databasePath;
                    file.CreatedDate = File.GetCreationTime(databasePath);
                    file.ModifiedDate = File.GetLastWriteTime(databasePath);
                    databaseFile.Add(file);
                }
            }
            return databaseFile;
        }

        /// <summary>
        /// This method using for getting the latest database path to execute the query in that database path which
        /// means user can execute the uploaded application.
        /// </summary>
        public string GetLatestDatabasePath(List<DatabaseFileInfo> databaseList)
        {
            // The newest file is chosen by creation time, not last write time; an empty list makes
            // FirstOrDefault return null and this line throw.
            return databaseList.OrderByDescending(data => data.CreatedDate).ToList().FirstOrDefault().DatabasePath.ToString();
        }
    }
}
