/*
 * Kinds of dictionary events: separation, provider change or update, culture change and value
 * change.
 */
namespace WPFLocalizeExtension.Engine
{
    internal enum DictionaryEventType
    {
        SeparationChanged,
        ProviderChanged,
        ProviderUpdated,
        CultureChanged,
        ValueChanged
    }
}
