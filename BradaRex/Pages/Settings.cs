/*
 * Routable settings page that builds its render tree in code: a DevExpress form layout holding one
 * group with three combo-box items, bound to a settings object. On initialization it loads the
 * settings and both option lists from the repositories. Each combo edits through the layout's
 * ValueEditContext. The layout's ItemUpdating callback writes the new int to the matching property
 * and saves the whole settings object at once.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DevExpress.Blazor;
using DalviLia.repositories.settings;
using DalviLia.repositories.time;
using DalviLia.repositories.time.models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BradaRex.Pages
{
    [Route("/settings")]
    public class Settings : ComponentBase
    {
        // Inject services
        [Inject] private  ITimeRepository TimeRepository { get; set; }
        [Inject] private  ISettingsRepository SettingsRepository { get; set; }

        private SettingsData _settingsData;
        /// <summary>
        /// Empty lists give the combo boxes a non-null source until OnInitializedAsync replaces
        /// them with repository data.
        /// </summary>
        private List<TimeItem> _comboTimeItems = new List<TimeItem>();
        private List<TimeItem> _comboTimeScales = new List<TimeItem>();


        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxFormLayout>(0);
            builder.AddAttribute(1, "Data", _settingsData);
            // Each form item update arrives as a field-name and value pair and is forwarded to
            // OnItemUpdating.
            builder.AddAttribute(2, "ItemUpdating", EventCallback.Factory.Create<KeyValuePair<string, object>>(this,
                pair => OnItemUpdating(pair.Key, pair.Value)));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(groupBuilder =>
            {
                groupBuilder.OpenComponent<DxFormLayoutGroup>(0);
                groupBuilder.AddAttribute(1, "Caption", "Time registration editor");
                groupBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    // The field strings must match the case labels in OnItemUpdating. Start and
                    // end share the quarter list, so they offer the same choices, while the time
                    // scale has its own list.
                    AddComboBoxItem(itemBuilder, 0, "WorkDayStart", "Work day start", _comboTimeItems);
                    AddComboBoxItem(itemBuilder, 1, "WorkDayEnd", "Work day end", _comboTimeItems);
                    AddComboBoxItem(itemBuilder, 2, "TimeScale", "Time scale", _comboTimeScales);
                }));
                groupBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void AddComboBoxItem(RenderTreeBuilder builder, int sequence, string field, string caption, List<TimeItem> items)
        {
            // The region gives each call its own sequence space, so all three calls can reuse
            // numbers 0 to 4 inside it.
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxFormLayoutItem>(0);
            builder.AddAttribute(1, "Field", field);
            builder.AddAttribute(2, "Caption", caption);
            builder.AddAttribute(3, "ColSpanMd", 4);
            builder.AddAttribute(4, "Template", (RenderFragment<object>)(context => comboBuilder =>
            {
                ValueEditContext editContext = (ValueEditContext)context;
                comboBuilder.OpenComponent<DxComboBox<TimeItem, int>>(0);
                // The combo matches items by Id and shows Name. The cast requires the bound
                // property to hold an int.
                comboBuilder.AddAttribute(1, "Value", (int)editContext.Value);
                comboBuilder.AddAttribute(2, "TextFieldName", "Name");
                comboBuilder.AddAttribute(3, "ValueFieldName", "Id");
                comboBuilder.AddAttribute(4, "Data", items);
                // A selection is handed back to the layout's edit context rather than written to
                // the settings directly.
                comboBuilder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<int>(this,
                    value => editContext.OnChanged(value)));
                comboBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            _settingsData = SettingsRepository.Load();

            _comboTimeItems = TimeRepository.GetQuarters();
            _comboTimeScales = TimeRepository.GetTimeScales();
        }

        void OnItemUpdating(string fieldName, object newValue)
        {
            // For example, ("TimeScale", 2) sets TimeScale to 2. An unknown name changes nothing
            // but still saves. A non-int value makes the cast throw.
            switch (fieldName)
            {
                case nameof(_settingsData.WorkDayStart):
                    _settingsData.WorkDayStart = (int)newValue;
                    break;
                case nameof(_settingsData.WorkDayEnd):
                    _settingsData.WorkDayEnd = (int)newValue;
                    break;
                case nameof(_settingsData.TimeScale):
                    _settingsData.TimeScale = (int)newValue;
                    break;
            }
            // Every combo change is persisted immediately, with no separate save step.
            SettingsRepository.Save(_settingsData);
        }
    }
}
