// Stand-in for DevExpress Blazor (not served here): reads the property of a data object that a
// component's Field, field name or mapping names.
namespace DevExpress.Blazor
{
    internal static class PropertyReader
    {
        internal static object ReadProperty(object item, string name) =>
            item == null || name == null ? null : item.GetType().GetProperty(name)?.GetValue(item);
    }
}
