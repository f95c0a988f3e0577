/*
 * Combines cloning, typed equality and validation for each model.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace JalveTec.Model.Interfaces
{
    public interface IModelBase<T> : ICloneable, IEquatable<T>, IValidatableObject
    {
        T TypedClone();
    }
}
