/*
 * Stands in for registry reads, answering five fixed category\name paths with integer values and
 * returning the caller's default for any other path.
 */
using System.Diagnostics.CodeAnalysis;
using JalveTec.Backend.Interfaces;

namespace JalveTec.Backend.Mock
{


    [ExcludeFromCodeCoverage]
    public class MockDalroToRegistryBackend : IDalroToRegistryBackend
    {
        public T GetValue<T>(string category, string name, T defaultValue = default(T))
        {
            var path = $"{category}\\{name}";
            switch (path)
            {
                case @"GardeRel\PrinterSelfService":
                    // The value is boxed as int and unboxed to T, so any T other than int, int? or
                    // object throws InvalidCastException. For example, GetValue("JalveTec",
                    // "PrnSelLimit", 0) returns 7.
                    return (T)(object)1;
                case @"JalveTec\IsGroupingEnabled":
                    return (T)(object)1;
                case @"JalveTec\ShowCloseButton":
                    return (T)(object)1;
                case @"JalveTec\HidePrintserverNames":
                    return (T)(object)1;
                case @"JalveTec\PrnSelLimit":
                    return (T)(object)7;
                default:
                    return defaultValue;
            }
        }
    }
}
