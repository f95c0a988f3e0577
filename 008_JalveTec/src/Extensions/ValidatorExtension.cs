/*
 * Validates a value with DataAnnotations. It either checks the value against the attributes of one
 * property of instance, or, when the property name is null, validates the value as a whole object.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace JalveTec.Extensions
{
    public static class ValidatorExtension
    {
        public static void Validiate(this object value, object instance, [System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            if (property == null)
            {
                var context = new ValidationContext(instance);
                Validator.ValidateObject(value, context);
                return;
            }
            // When this is called from a property setter, CallerMemberName supplies that
            // property's name. Validator throws ValidationException when any of the property's
            // attributes rejects value.
            var propertyInfo = instance.GetType().GetProperty(property);
            var validationAttributes = propertyInfo.GetCustomAttributes(false).OfType<ValidationAttribute>().ToArray();
            var context1 = new ValidationContext(instance);
            Validator.ValidateValue(value, context1, validationAttributes);
        }
    }
}
