using System;
using System.Collections.Generic;

namespace DalroTo.MMC.CoreUI.Types
{
    //! This attribute can provide a hint to the MMC server, which type to interpret the given property as
    //!
    //! The Attribute is analyzed during collect object type calls on the server side
    //! For MMC GUI handling, this hint effects to ignore one variablly typed property independently of its static type
    //!
    [AttributeUsage(AttributeTargets.Property)]
    public class InterpretAsTypeAttribute : Attribute
    {
        public Type TargetType { get; private set; }


        //! Constructor for simple value columns
        public InterpretAsTypeAttribute(Type targetType)
        {
            this.TargetType = targetType;
        }
    }

    //! This attribute can provide a hint to the MMC server, which type it is supposed to collect during getOType
    //!
    //! The attribute is analyzed during collect object type calls on the server.
    //! As a result, additional collections of sub objects can be determined.
    //!
    //! For MMC GUI handling, this hint informs the MMC GUI what kind of objects it needs to request fitting the filter logic

    [AttributeUsage(AttributeTargets.Property)]
    public class TypeFilterAttribute : Attribute
    {
        public Type FilterType { get; private set; }

        //! Constructor for reference list columns
        public TypeFilterAttribute(Type filterType)
        {
            this.FilterType = filterType;
        }
    }

    /// <summary>
    /// Property hint naming two types: one that generates filters and one that supplies selection
    /// sources for an editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EditorSelectionHelperAttribute : Attribute
    {
        public Type FilterGenerator { get; set; }
        public Type SourceGenerator { get; set; }

        public EditorSelectionHelperAttribute(Type filterGenerator, Type sourceGenerator)
        {
            this.FilterGenerator = filterGenerator;
            this.SourceGenerator = sourceGenerator;
        }
    }

    /// <summary>
    /// Property hint that splits one property into several named parts, with a filter type and the
    /// type of each part.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SplitPropertyAttribute : Attribute
    {
        public IEnumerable<string> Names { get; private set; }
        public Type SplitFilter { get; private set; }
        public Type AtomicType { get; private set; }

        public SplitPropertyAttribute(Type filterType, Type atomicType, params string[] names)
        {
            this.SplitFilter = filterType;
            this.AtomicType = atomicType;
            this.Names = names;
        }
    }

    /// <summary>
    /// Property hint naming a type and one of its properties by name, used when gathering a
    /// collection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AccumulateCollectionAttribute : Attribute
    {
        public Type Type { get; private set; }
        public string PropertyName { get; private set; }

        public AccumulateCollectionAttribute(Type type, string propertyName)
        {
            this.Type = type;
            this.PropertyName = propertyName;
        }
    }

    /// <summary>
    /// Marker with no data; applying it is the whole hint.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ReferencedAttribute : Attribute
    {
        public ReferencedAttribute()
        { }
    }

    /// <summary>
    /// Names the type and property name this property refers to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ReferencesAttribute : Attribute
    {
        public Type Type { get; set; }
        public string Property { get; set; }

        public ReferencesAttribute(Type type, string property)
        {
            this.Type = type;
            this.Property = property;
        }
    }

    //! Attributes describing column layout

    [AttributeUsage(AttributeTargets.Property)]
    public class DefaultColumnWidthAttribute : Attribute
    {
        /// <summary>
        /// Width in pixels, stored as given without checking.
        /// </summary>
        public int Width { get; private set; }

        public DefaultColumnWidthAttribute(int width)
        {
            this.Width = width;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class MinimumColumnWidthAttribute : Attribute
    {
        /// <summary>
        /// Lower bound on column width in pixels, stored unchecked.
        /// </summary>
        public int Width { get; private set; }

        public MinimumColumnWidthAttribute(int width)
        {
            this.Width = width;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DefaultColumnVisibilityAttribute : Attribute
    {
        /// <summary>
        /// Whether the column starts visible.
        /// </summary>
        public bool Visible { get; private set; }

        public DefaultColumnVisibilityAttribute(bool bVisible)
        {
            this.Visible = bVisible;
        }
    }

    //! Cell content information

    [AttributeUsage(AttributeTargets.Property)]
    public class DefaultCellValueAttribute : Attribute
    {
        /// <summary>
        /// Value to put in a new cell; attribute arguments restrict it to constants, typeof results
        /// or arrays of them.
        /// </summary>
        public object Value { get; private set; }

        public DefaultCellValueAttribute(object value)
        {
            this.Value = value;
        }
    }

    /// <summary>
    /// Names the cell type for the column; Parameter and Discriminator match the properties of the
    /// cell templates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MappingGridCellTemplate : Attribute
    {
        public Type Type { get; private set; }
        public object Parameter { get; set; }
        public object Discriminator { get; set; }

        public MappingGridCellTemplate(Type type)
        {
            this.Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DefaultRowHeightAttribute : Attribute
    {
        /// <summary>
        /// Row height in pixels, stored unchecked.
        /// </summary>
        public int Height { get; private set; }

        public DefaultRowHeightAttribute(int height)
        {
            this.Height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ValidationAttribute : Attribute
    {
        /// <summary>
        /// Type used to check values of this property.
        /// </summary>
        public Type Type { get; private set; }

        public ValidationAttribute(Type type)
        {
            this.Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CueBannerAttribute : Attribute
    {
        /// <summary>
        /// Hint text shown in an empty input field.
        /// </summary>
        public string Text { get; set; }

        public CueBannerAttribute(string text)
        {
            this.Text = text;
        }
    }

    /// <summary>
    /// Key under which this property is filtered; the filter type is optional.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FilterKeyAttribute : Attribute
    {
        public string Key { get; set; }
        public Type FilterType { get; set; }

        public FilterKeyAttribute(string key, Type type = null)
        {
            this.Key = key;
            this.FilterType = type;
        }
    }

    /// <summary>
    /// May be applied several times, one key and mask per column name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class BitmaskFilterKeyAttribute : Attribute
    {
        public string Key { get; set; }
        public int Bitmask { get; set; }
        public string ColumnName { get; set; }
        public Type FilterType { get; set; }

        public BitmaskFilterKeyAttribute(string key, int bitmask, string columnName, Type type = null)
        {
            this.Key = key;
            this.Bitmask = bitmask;
            this.ColumnName = columnName;
            this.FilterType = type;
        }
    }

    /// <summary>
    /// The only attribute here placed on classes rather than properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GroupEditorHintAttribute : Attribute
    {
        public Type HintType { get; set; }

        public GroupEditorHintAttribute(Type hintType)
        {
            this.HintType = hintType;
        }
    }

    /// <summary>
    /// Type holding the callback that checks a field value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldValidatorCallbackAttribute : Attribute
    {
        public Type CallbackType { get; set; }

        public FieldValidatorCallbackAttribute(Type callbackType)
        {
            this.CallbackType = callbackType;
        }
    }
}
