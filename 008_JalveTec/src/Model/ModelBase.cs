/*
 * Gives models cloning, equality, hashing and a text form by serializing them with
 * Newtonsoft.Json. Equals, GetHashCode and ToString share settings that sort properties by name
 * and ignore reference loops, so equal property values always give the same string whatever the
 * declaration order. Clone instead round-trips through default settings and deserializes as T;
 * TypedClone casts that result. Subclasses may override Equals(T) or Clone to compare or copy
 * directly, and the object-typed Equals routes to the override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using JalveTec.Model.Interfaces;

namespace JalveTec.Model
{
    public class ModelBase<T> : IModelBase<T>
        where T : ModelBase<T>
    {
        /// <summary>
        /// Built once per instance, on the first comparison, hash or ToString.
        /// </summary>
        private readonly Lazy<JsonSerializerSettings> _lazySerializerSettings = new Lazy<JsonSerializerSettings>(() =>
            new JsonSerializerSettings
            {
                ContractResolver = new OrderedContractResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            });

        public virtual object Clone()
        {
            // Uses default settings, not the ordered ones; deserializing as T gives the copy the
            // concrete subclass type.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(this));
        }

        public virtual bool Equals(T other)
        {
            // A null other serializes to "null", which never matches an object's JSON, so the
            // result is false.
            var aSerialized = JsonConvert.SerializeObject(this, Formatting.None,
                _lazySerializerSettings.Value);
            var bSerialized = JsonConvert.SerializeObject(other, Formatting.None,
                _lazySerializerSettings.Value);

            return string.Equals(aSerialized, bSerialized);
        }

        public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Always reports success; subclasses override to add checks.
            yield return ValidationResult.Success;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only instances of T reach the typed Equals; other types are unequal even with
            // matching JSON.
            return obj is T && Equals((T)obj);
        }

        public override int GetHashCode()
        {
            var json = JsonConvert.SerializeObject(this, Formatting.None,
                _lazySerializerSettings.Value);
            // The hash changes whenever any serialized property changes.
            return json.GetHashCode();
        }

        public T TypedClone()
        {
            // Yields null if an overriding Clone returns something other than T.
            return Clone() as T;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None, _lazySerializerSettings.Value);
        }

        private class OrderedContractResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(
                Type type, MemberSerialization memberSerialization)
            {
                // Sorting by name makes the JSON independent of the order reflection reports
                // properties.
                return base.CreateProperties(type, memberSerialization).OrderBy(p => p.PropertyName).ToList();
            }
        }
    }
}
