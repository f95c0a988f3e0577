/*
 * Supplies a member's display name from the shared resource table, looked up by the key given to
 * the constructor.
 */
using System;
using System.Resources;
using System.ComponentModel;

namespace DalroTo.FailOver.MMC.Data.Bindings
{
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
  public class LocalizedDisplayNameAttribute : DisplayNameAttribute
  {
    private readonly string _resourceName;
    
    public override string DisplayName
    {
      get
      {
        // The lookup runs on every read, and a missing key yields the key with a marker prefix
        // instead of null.
        return Resources.ResourceManager.GetString(_resourceName) ?? "NOT LOCALIZED:" + _resourceName;
      }
    }

    public LocalizedDisplayNameAttribute(string name)
    {
      _resourceName = name;
    } 
  }
}
