// Stand-in for DevExpress Blazor (not served here): what a DxFormLayoutItem's Template gets, the
// item's current value and the way to report a new one.
using System;
using System.Threading.Tasks;

namespace DevExpress.Blazor
{
    public class ValueEditContext
    {
        private readonly Func<object, Task> _changed;

        public ValueEditContext(object value, Func<object, Task> changed)
        {
            Value = value;
            _changed = changed;
        }

        public object Value { get; }

        public Task OnChanged(object value) => _changed(value);
    }
}
