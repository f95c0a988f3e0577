/*
 * Reads string and int? settings from the registry, preferring policy keys over ordinary ones.
 * GetValue tries four keys in a fixed order and returns the first value found, or the caller's
 * default if none is found. If anything on that path throws, it retries through
 * GetValueLocalMachine, which reads only the two SOFTWARE\DalroTo keys. GetValueIntern does the
 * single-key read that both methods build on.
 */
using System;
using System.Linq;
using Microsoft.Win32;

namespace JalveTec.Backend
{
    public class DalroToRegistryBackend : IDalroToRegistryBackend
    {
        private const string registryGroup = @"SOFTWARE\Policies\DalroTo\";
        private const string registryClass = @"SOFTWARE\DalroTo\";

        public T GetValue<T>(string category, string name, T defaultValue = default(T))
        {
            try
            {
                // Only these two types are accepted. A REG_SZ value reads back as string, and a
                // REG_DWORD reads back as a boxed int, which also passes the `is T` check for
                // int?.
                var allowedTypes = new[] {typeof(String), typeof(int?)};
                var dataIsAlsoReadableFromLocalMachine = allowedTypes.Contains(typeof(T));
                if (!dataIsAlsoReadableFromLocalMachine)
                {
                    throw new Exception($"The type {typeof(T).Name} is not supported.");
                }

                // The lookup order is current-user policy, machine policy, current-user settings,
                // then machine settings. The ?? chain stops at the first key that yields a
                // non-null value.
                var genericPolicyData = GetValueIntern(Registry.CurrentUser, $@"{registryGroup}{category}", name) ??
                                        GetValueIntern(Registry.LocalMachine, $@"{registryGroup}{category}", name) ??
                                        GetValueIntern(Registry.CurrentUser, $@"{registryClass}{category}", name) ??
                                        GetValueIntern(Registry.LocalMachine, $@"{registryClass}{category}", name);

                if (genericPolicyData != null)
                {
                    if (!(genericPolicyData is T))
                    {
                        throw new Exception($@"Expected type {typeof(T).Name}, received type {genericPolicyData.GetType().Name}");
                    }
                }

                var result = genericPolicyData;
                // For both allowed types default(T) is null, so a missing value becomes
                // defaultValue. For example, GetValue<int?>("Print", "Max", 5) returns 5 when no
                // key holds Max.
                result = Equals(result, default(T)) ? defaultValue : genericPolicyData;
                return (T)result;
            }
            catch (Exception)
            {
                defaultValue = default(T);
                // An unsupported T, a value of the wrong type and a rethrown read error all land
                // here. The retry reads only the SOFTWARE\DalroTo keys, and GetValueLocalMachine
                // reports its own failures as null.
                var result = GetValueLocalMachine<T>(category, name, defaultValue);
                result = Equals(result, default(T)) ? defaultValue : result;
                return (T)result;
            }
        }

        public object GetValueLocalMachine<T>(string category, string name, T defaultValue = default(T))
        {
            try
            {
                var allowedTypes = new[] { typeof(String), typeof(int?) };
                var dataIsAlsoReadableFromLocalMachine = allowedTypes.Contains(typeof(T));
                if (!dataIsAlsoReadableFromLocalMachine)
                {
                    throw new Exception($"The type {typeof(T).Name} is not supported.");
                }

                var genericLocalData = GetValueIntern(Registry.CurrentUser, $@"{registryClass}{category}", name) ??
                                       GetValueIntern(Registry.LocalMachine, $@"{registryClass}{category}", name);

                if (genericLocalData != null)
                {
                    if (!(genericLocalData is T))
                    {
                        throw new Exception($@"Expected type {typeof(T).Name}, received type {genericLocalData.GetType().Name}");
                    }
                }

                return genericLocalData;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private object GetValueIntern(RegistryKey branch, string root, string name)
        {
            // This removes the trailing backslash that the roots leave behind when category is
            // empty.
            root = root.TrimEnd('\\');

            try
            {
                using (var subkey = branch.OpenSubKey(root))
                {
                    // OpenSubKey yields null for a missing key and GetValue yields null for a
                    // missing value. Either case reads as "not here", so the ?? chain in the
                    // callers moves on to the next key.
                    return subkey?.GetValue(name);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
