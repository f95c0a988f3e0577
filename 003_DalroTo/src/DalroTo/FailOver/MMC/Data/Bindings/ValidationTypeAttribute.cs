/*
 * Tags a property with a ValidationType, which DataEntityValidator reads through reflection to
 * choose the checks it runs.
 */
using System;

namespace DalroTo.FailOver.MMC.Data.Bindings
{
  [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
  public class ValidationTypeAttribute : Attribute
  {
    public ValidationType Type { get; private set; }
    public ValidationTypeAttribute(ValidationType type)
    {
      Type = type;
    }
  }
}
