using Microsoft.ManagementConsole;
using System;
using System.Runtime.InteropServices;
using DalroTo.Common;

namespace DalroTo.VelmeBex.VelvaVelMMC
{
    /// <summary>
    /// The WMI StdRegProv provides a great way to access windows registry locally and remotely. 
    /// This seems the easiest way I have found to access the registry. 
    /// For more details on the parameters passed in to the support functions contained in the StdRegProv to access registry in Win XP and Win 2003 - 
    /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/registry_class_methods.asp
    /// 
    /// This class provides functionality to read REG_SZ (single string REG_TYPE registry keys), REG_DWORD and REG_MULTI_SZ. 
    /// </summary>
    public class WMIRegistry
    {
        /// <summary>
        /// hDefKey of HKEY_LOCAL_MACHINE (0x80000002).
        /// </summary>
        public const int HKEY_LOCAL_MACHINE = unchecked((int)0x80000002);

        /// <summary>
        /// The constructor performs no registry operation, and each method below builds fresh
        /// parameters on every call.
        /// </summary>
        public WMIRegistry(string server)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 25, LogLevel.Info, "WMIRegistry for host '{0}'", server);
            m_server = server;
            // StdRegProv lives in the root\default namespace, so the scope is built from the
            // server name alone, for example \\PRINTSRV\root\default. A local name or "." reaches
            // this computer through the same path. Connection errors surface on the first method
            // call, where each catch block logs them.
            m_myScope = new System.Management.ManagementScope(@"\\" + server + @"\root\default");
            System.Management.ManagementPath p = new System.Management.ManagementPath("StdRegProv");
            m_myPath = p;
            // Every registry operation in this class runs through this one class object, so the
            // scope and path set above apply to all of them.
            m_mc = new System.Management.ManagementClass(m_myScope, p, null);
        }

        /// <summary>
        /// Access rights for reg keys. 
        /// </summary>
        [FlagsAttribute]
        public enum AccessCheckFlags
        {
            /// <summary>
            /// These are the Win32 registry access-right bits. They may be combined, and their sum
            /// is sent to CheckAccess as uRequired.
            /// </summary>
            KEY_QUERY_VALUE = 0x00000001,
            KEY_SET_VALUE = 0x00000002,
            KEY_CREATE_SUB_KEY = 0x00000004,
            KEY_ENUMERATE_SUB_KEYS = 0x00000008,
            KEY_NOTIFY = 0x00000010,
            KEY_CREATE_LINK = 0x00000020,
            DELETE = 0x00010000,
            READ_CONTROL = 0x00020000,
            WRITE_DAC = 0x00040000,
            WRITE_OWNER = 0x00080000,
            /// <summary>
            /// FULL_ACCESS ORs every right listed above, so a check for it succeeds only if each
            /// single right is granted.
            /// </summary>
            FULL_ACCESS = DELETE | READ_CONTROL | WRITE_DAC | WRITE_OWNER | KEY_QUERY_VALUE | KEY_SET_VALUE | KEY_CREATE_SUB_KEY | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY | KEY_CREATE_LINK,
        }

        /// <summary>
        /// Possible accessibility states as result for reg access.
        /// </summary>
        public enum Accessibility
        {
            /// <summary>
            /// granted and denied come from a completed CheckAccess call. inaccessible means the
            /// call itself failed.
            /// </summary>
            granted,
            denied,
            inaccessible,
        }

        /// <summary>
        /// Check to see if say the current user has access to write to a certain reg subKey
        /// </summary>
        /// <param name="RegHive"></param>
        /// <param name="SubKeyName"></param>
        /// <param name="required"></param>
        /// <returns></returns>
        protected Accessibility CheckRegAccess(int RegHive, string SubKeyName, AccessCheckFlags required)
        {
            // Parameters are available at following location-
            //http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/checkaccess_method_in_class_stdregprov.asp

            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 37, LogLevel.Debug, "Checking access 0x{0:X} to '{1}'...", required, SubKeyName);

            // Any WMI or connection failure ends in the catch block, so this method never throws
            // to its caller.
            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("CheckAccess");


                // StdRegProv expects hDefKey as an unsigned 32-bit handle, while callers pass an
                // int. Hive constants have the top bit set, so in an unchecked context the cast
                // restores the bit pattern. For example, -2147483646 becomes 0x80000002
                // (HKEY_LOCAL_MACHINE).
                inParams["hDefKey"] = (uint)RegHive;
                inParams["sSubKeyName"] = SubKeyName;
                inParams["uRequired"] = (uint)required;

                System.Management.ManagementBaseObject outParams = m_mc.InvokeMethod("CheckAccess", inParams, null);

                // A missing or null bGranted converts to false, so an absent answer counts as
                // denied rather than granted.
                if (Convert.ToBoolean(outParams["bGranted"])) {
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 51, LogLevel.Debug, "Access 0x{0:X} to '{1}' granted.", required, SubKeyName);
                    return Accessibility.granted;
                }
                else {
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 55, LogLevel.Debug, "Access 0x{0:X} to '{1}' denied.", required, SubKeyName);
                    return Accessibility.denied;
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 60, LogLevel.Error, "CheckRegAccess failed: " + e.ToString());
                // Kept apart from denied so callers can tell a refused right from a host or key
                // that could not be queried at all.
                return Accessibility.inaccessible;
            }
        }

        /// <summary>
        /// Test for existance of a value by name in a key
        /// </summary>
        /// <param name="RegHive">basekey</param>
        /// <param name="SubKeyName">key name</param>
        /// <param name="ValueName">the name of the value</param>
        /// <returns>true if value exists</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool ValueExists(int RegHive, string SubKeyName, string ValueName)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 69, LogLevel.Debug, "Checking if value '{0}' exists in '{1}'...", ValueName, SubKeyName);

            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("EnumValues");

                inParams["hDefKey"] = (uint)RegHive;
                inParams["sSubKeyName"] = SubKeyName;

                System.Management.ManagementBaseObject outParams = m_mc.InvokeMethod("EnumValues", inParams, null);

                // The output is scanned by property name instead of indexed directly, so an output
                // without sNames simply falls through to false.
                foreach (System.Management.PropertyData dataObject in outParams.Properties)
                {
                    if (dataObject.Name == "sNames")
                    {
                        // StdRegProv leaves sNames null when the key has no values. The loop then
                        // throws, and the catch below also answers false. A missing key or value
                        // therefore always yields false, never an exception.
                        foreach (string pName in (string[])dataObject.Value)
                        {
                            // Registry value and key names are not case sensitive, so the match
                            // ignores case. "Port" finds a value stored as "PORT".
                            if (String.Equals(pName, ValueName, StringComparison.OrdinalIgnoreCase))
                            {
                                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 90, LogLevel.Debug, "Value '{0}' exists in '{1}'.", ValueName, SubKeyName);
                                return true;
                            }
                        }
                    }
                }
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 97, LogLevel.Debug, "Value '{0}' does not exist in '{1}'.", ValueName, SubKeyName);
                return false;
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 103, LogLevel.Error, "ValueExists failed: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Test for existance of a key (subkey) in a key
        /// </summary>
        /// <param name="RegHive">basekey</param>
        /// <param name="SubKeyName">key name</param>
        /// <param name="KeyName">the name of the requested key</param>
        /// <returns>true if key/subkey exists</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool KeyExists(int RegHive, string SubKeyName, string KeyName)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 112, LogLevel.Debug, "Checking if value '{0}' exists in '{1}'...", KeyName, SubKeyName);

            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("EnumKey");

                inParams["hDefKey"] = (uint)RegHive;
                inParams["sSubKeyName"] = SubKeyName;

                System.Management.ManagementBaseObject outParams = m_mc.InvokeMethod("EnumKey", inParams, null);

                foreach (System.Management.PropertyData dataObject in outParams.Properties)
                {
                    if (dataObject.Name == "sNames")
                    {
                        // Same null handling as in ValueExists: a key without subkeys reaches the
                        // catch and reports false.
                        foreach (string pName in (string[])dataObject.Value)
                        {
                            // Compared without regard to case, matching how the registry treats
                            // key names.
                            if (String.Equals(pName, KeyName, StringComparison.OrdinalIgnoreCase))
                            {
                                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 133, LogLevel.Debug, "Key '{0}' exists in '{1}'.", KeyName, SubKeyName);
                                return true;
                            }
                        }
                    }
                }
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 140, LogLevel.Debug, "Key '{0}' does not exists in '{1}'.", KeyName, SubKeyName);
                return false;
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 146, LogLevel.Error, "KeyExists failed: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// CreateKey also creates missing intermediate keys and succeeds when the key already
        /// exists. One call therefore ensures the whole path, for example A\B\C when only A exists.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool EnsurePathExists(int regHive, string path)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 155, LogLevel.Debug, "Ensuring path '{0}' exists...", path);

            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("CreateKey");

                inParams["hDefKey"] = (uint)regHive;
                inParams["sSubKeyName"] = path;

                System.Management.ManagementBaseObject outParams = m_mc.InvokeMethod("CreateKey", inParams, null);

                // StdRegProv reports success as ReturnValue 0. Any other value is a registry or
                // WMI error code, and the method then returns false.
                if (Convert.ToInt32(outParams["ReturnValue"]) == 0)
                {
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 169, LogLevel.Debug, "Ensured path '{0}' exists.", path);
                    return true;
                }
                else
                {
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 173, LogLevel.Debug, "Couldn't ensure that path '{0}' exists. Error 0x{1:x}", path);
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 177, LogLevel.Error, "EnsurePathExists failed: " + e.ToString());
            }
            // Reached on both a nonzero return code and an exception, so false covers every kind
            // of failure.
            return false;
        }


        /// <summary>
        /// Function to delete/remove a registry value.
        /// </summary>
        /// <param name="reg_hive">Typically in most scenarios you will need to pass in [HKEY_LOCAL_MACHINE].
        /// Similarly, as detailed under the support function available at the following location under
        /// parameter hDefKey=http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/enumkey_method_in_class_stdregprov.asp
        /// . All required paramters for calling in to the supporting functions are detailed under the following location. 
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/enumkey_method_in_class_stdregprov.asp
        /// </param>
        /// <param name="reg_path">Path to the registry key, not including the reg_value_name.</param>
        /// <param name="reg_value_name">Value to delete.</param>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool DeleteRegValue(int reg_hive, string reg_path, string reg_value_name)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 187, LogLevel.Info, "Deleting registry value: " + reg_value_name);
            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("DeleteValue");

                inParams["hDefKey"] = (uint)reg_hive;
                inParams["sSubKeyName"] = reg_path;
                inParams["sValueName"] = reg_value_name;

                System.Management.ManagementBaseObject outParams = m_mc.InvokeMethod("DeleteValue", inParams, null);

                // DeleteValue reports failure through ReturnValue rather than by throwing, so the
                // code must be checked here.
                int returnValue = Convert.ToInt32(outParams["ReturnValue"]);

                // Only 0 means the value was removed. Deleting a value that does not exist returns
                // a nonzero code and so gives false.
                if (returnValue == 0)
                {
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 202, LogLevel.Debug, "Successfully deleted registry value " + reg_value_name);
                    return true;
                }
                else
                {
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 206, LogLevel.Error, "Failed to execute DeleteValue. Error: " + returnValue);
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 210, LogLevel.Error, "DeleteValue failed: " + e.ToString());
            }

            // Reached on a nonzero code or an exception. The caller only learns true or false,
            // never the code itself.
            return false;
        }

        /// <summary>
        /// Function to retrieve a REG_DWORD key.
        /// </summary>
        /// <param name="reg_hive">Typically in most scenarios you will need to pass in [HKEY_LOCAL_MACHINE].
        /// Similarly, as detailed under the support function available at the following location under
        /// parameter hDefKey=http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/enumkey_method_in_class_stdregprov.asp
        /// </param>
        /// <param name="reg_path">Path to the registry key, not including the reg_value_name.</param>
        /// <param name="reg_value_name">Value to read.</param>
        /// <returns>A signed integer value.</returns>
        protected int GetRegDWORD(int reg_hive, string reg_path, string reg_value_name)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 220, LogLevel.Info, "Reading REG_DWORD: " + reg_value_name);
            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("GetDWORDValue");
                // Fill in in parameters
                inParams["hDefKey"] = (uint)reg_hive;
                inParams["sSubKeyName"] = reg_path;
                inParams["sValueName"] = reg_value_name;

                System.Management.ManagementBaseObject outParams = m_mc.InvokeMethod("GetDWORDValue", inParams, null);

                // Check to see if it executed sucessfully
                int returnValue = Convert.ToInt32(outParams["ReturnValue"]);
                if (returnValue == 0)
                {
                    // uValue is an unsigned 32-bit number. Stored values above 2147483647, such as
                    // 0xFFFFFFFF, overflow in Convert.ToInt32, are caught below, and come back as
                    // -1.
                    return Convert.ToInt32(outParams["uValue"]);
                }
                else
                {
                    // A missing value is a normal case for this read, so it is logged only at
                    // verbose level.
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 239, LogLevel.Verbose, "Failed to execute GetDWORDValue. Error: " + returnValue);
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 243, LogLevel.Error, "GetRegDWORD failed: " + e.ToString());
            }

            // -1 stands for any failure: a missing value, a wrong type, an unreachable host or an
            // overflow. Callers cannot tell these apart from the result.
            return -1;
        }

        /// <summary>
        /// Function to set a REG_DWORD key.
        /// </summary>
        /// <param name="RegHive">Typically in most scenarios you will need to pass in [HKEY_LOCAL_MACHINE].
        /// Similarly, as detailed under the support function available at the following location under
        /// parameter hDefKey=http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/enumkey_method_in_class_stdregprov.asp
        /// </param>
        /// <param name="SubKeyName">Path to the registry key, not including the ValueName.</param>
        /// <param name="ValueName">Value to write.</param>
        /// <param name="Value">Unsigned 32-bit value.</param>
        protected void SetRegDWORD(int RegHive, string SubKeyName, string ValueName, UInt32 Value)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 253, LogLevel.Info, "Writing REG_DWORD: " + ValueName);
            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("SetDWORDValue");
                // Fill in in parameters
                inParams["hDefKey"] = (uint)RegHive;
                inParams["sSubKeyName"] = SubKeyName;
                inParams["sValueName"] = ValueName;
                // Passed as UInt32 to match the unsigned uValue parameter of SetDWORDValue.
                inParams["uValue"] = Value;

                // The output parameters are not read, so only exceptions are logged. The method
                // reports nothing back to its caller.
                m_mc.InvokeMethod("SetDWORDValue", inParams, null);
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 269, LogLevel.Error, "SetRegDWORD failed: " + e.ToString());
            }
        }


        /// <summary>
        /// Function to retrieve a REG_SZ key.
        /// </summary>
        /// <param name="reg_hive">Typically in most scenarios you will need to pass in [HKEY_LOCAL_MACHINE].
        /// Similarly, as detailed under the support function available at the following location under
        /// parameter hDefKey=http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/enumkey_method_in_class_stdregprov.asp
        /// . All required paramters for calling in to the supporting functions are detailed under the following location. 
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/getstringvalue_method_in_class_stdregprov.asp
        /// </param>
        /// <param name="reg_path">Path to the registry key, not including the reg_value_name.</param>
        /// <param name="reg_value_name">Value to read.</param>
        /// <returns>A string containing the registry key value.</returns>
        protected string GetRegString(int reg_hive, string reg_path, string reg_value_name)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 277, LogLevel.Info, "Reading REG_SZ: " + reg_value_name);
            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("GetStringValue");

                inParams["hDefKey"] = (uint)reg_hive;
                inParams["sSubKeyName"] = reg_path;
                inParams["sValueName"] = reg_value_name;

                System.Management.ManagementBaseObject outParams = m_mc.InvokeMethod("GetStringValue", inParams, null);

                int returnValue = Convert.ToInt32(outParams["ReturnValue"]);
                if (returnValue == 0)
                {
                    // sValue is read only after a zero return code, when the value exists and
                    // holds text.
                    return outParams["sValue"].ToString();
                }
                else
                {
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 296, LogLevel.Error, "Failed to execute GetStringValue. Error: " + returnValue);
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 300, LogLevel.Error, "GetRegString failed: " + e.ToString());
            }

            // null marks any failure, either a nonzero code or an exception, and is kept apart
            // from an empty string that was actually stored.
            return null;
        }

        /// <summary>
        /// Sets regular string
        /// </summary>
        /// <param name="RegHive">Typically in most scenarios you will need to pass in [HKEY_LOCAL_MACHINE]</param>
        /// <param name="SubKeyName">Path to the registry key, not including ValueName</param>
        /// <param name="ValueName">Value to write</param>
        /// <param name="Value">String to write</param>
        protected void SetRegString(int RegHive, string SubKeyName, string ValueName, string Value)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 310, LogLevel.Info, "Writing REG_SZ: " + ValueName);
            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("SetStringValue");

                inParams["hDefKey"] = (uint)RegHive;
                inParams["sSubKeyName"] = SubKeyName;
                inParams["sValueName"] = ValueName;
                inParams["sValue"] = Value;

                // As with SetRegDWORD, the result is not inspected, and only thrown exceptions
                // reach the log.
                m_mc.InvokeMethod("SetStringValue", inParams, null);

            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 326, LogLevel.Error, "SetRegString failed: " + e.ToString());
            }
        }



        /// <summary>
        /// Function to retrieve a REG_MULTI_SZ key.
        /// </summary>
        /// <param name="reg_hive">Typically in most scenarios you will need to pass in [HKEY_LOCAL_MACHINE].
        /// Similarly, as detailed under the support function available at the following location under
        /// parameter hDefKey=http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/enumkey_method_in_class_stdregprov.asp
        /// . All required paramters for calling in to the supporting functions are detailed under the following location. 
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/getmultistringvalue_method_in_class_stdregprov.asp
        /// </param>
        /// <param name="reg_path">Path to the registry key, not including the reg_value_name.</param>
        /// <param name="reg_value_name">Value to read.</param>
        /// <returns>A string array containing the registry key value.</returns>
        protected string[] ReadRegMultiSZ(int reg_hive, string reg_path, string reg_value_name)
        {
            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 334, LogLevel.Info, "Reading REG_MULTI_SZ: " + reg_value_name);
            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("GetMultiStringValue");

                inParams["hDefKey"] = (uint)reg_hive;
                inParams["sSubKeyName"] = reg_path;
                inParams["sValueName"] = reg_value_name;

                System.Management.ManagementBaseObject outParams = m_mc.InvokeMethod("GetMultiStringValue", inParams, null);

                // Check to see if it executed sucessfully
                int returnValue = Convert.ToInt32(outParams["ReturnValue"]);
                if (returnValue == 0)
                {
                    // GetMultiStringValue returns the list as a string array, one element per
                    // string, in stored order.
                    string[] value = (string[])outParams["sValue"];
                    return value;
                }
                else
                {
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 353, LogLevel.Error, "Failed to execute GetMultiStringValue. Error: " + returnValue);
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 357, LogLevel.Error, "ReadRegMultiSZ failed: " + e.ToString());
            }

            // null means failure. A value that was read successfully comes back as an array
            // instead.
            return null;
        }

        /// <summary>
        /// Function to write a multi sz registry key.
        /// </summary>
        /// <param name="reg_hive">Typically in most scenarios you will need to pass in [HKEY_LOCAL_MACHINE].
        /// Similarly, as detailed under the support function available at the following location under
        /// parameter hDefKey=http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/enumkey_method_in_class_stdregprov.asp
        /// . All required paramters for calling in to the supporting functions are detailed under the following location. 
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/regprov/regprov/getmultistringvalue_method_in_class_stdregprov.asp
        /// </param>
        /// <param name="reg_path">Path to the registry key, not including the reg_value_name.</param>
        /// <param name="reg_key">Value to set.</param>
        /// <param name="new_value">A multi string array containing the new value of the registry key.</param>
        protected void WriteRegMultiSZ(int reg_hive, string reg_path, string reg_key, string[] new_value)
        {

            CDbgLog.GetInstance().Log("WMIRegistry.cpp", 368, LogLevel.Info, "Writing REG_MULTI_SZ: " + reg_key);
            try
            {
                System.Management.ManagementBaseObject inParams = m_mc.GetMethodParameters("SetMultiStringValue");

                inParams["hDefKey"] = (uint)reg_hive;
                inParams["sSubKeyName"] = reg_path;
                inParams["sValueName"] = reg_key;
                // Each array element becomes one string of the REG_MULTI_SZ value, in array order.
                inParams["sValue"] = new_value;

                System.Management.ManagementBaseObject outParams = m_mc.InvokeMethod("SetMultiStringValue", inParams, null);

                // Check to see if it executed sucessfully
                int returnValue = Convert.ToInt32(outParams["ReturnValue"]);
                // Unlike the other setters, this one checks the return code, but it only logs a
                // failure and does not report it to the caller.
                if (returnValue != 0)
                {
                    CDbgLog.GetInstance().Log("WMIRegistry.cpp", 384, LogLevel.Error, "Failed to execute SetMultiStringValue. Error: " + returnValue);
                }
            }
            catch (Exception e)
            {
                CDbgLog.GetInstance().Log("WMIRegistry.cpp", 389, LogLevel.Error, "SetMultiStringValue failed: " + e.ToString());
            }
        }


        #region members

        /// <summary>
        /// These fields are protected so derived classes can reuse the same connection for their
        /// own StdRegProv calls.
        /// </summary>
        protected String m_server;
        protected System.Management.ManagementScope m_myScope = null;
        protected System.Management.ManagementPath m_myPath = null;
        protected System.Management.ManagementClass m_mc = null;

        #endregion
    }
}
