// Stand-in for DevExpress Blazor (not served here): the items of the scheduler's appointment form,
// each a captioned input that edits one part of the appointment under edit.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor
{
    public abstract class SchedulerFormItemBase : ComponentBase
    {
        [CascadingParameter] private SchedulerAppointmentFormInfo FormInfo { get; set; }
        [Parameter] public string Caption { get; set; }

        protected DxSchedulerAppointmentItem Appointment => FormInfo.Appointment;
        protected List<DxSchedulerAppointmentLabelItem> Labels => FormInfo.Labels;

        protected abstract string DefaultCaption { get; }
        protected abstract string InputType { get; }
        protected abstract string Text { get; }
        protected abstract void SetText(string text);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddContent(1, Caption ?? DefaultCaption);
            BuildInput(builder);
            builder.CloseElement();
        }

        /// <summary>
        /// This stub renders a plain HTML label and input, while the DevExpress form items render
        /// DevExpress editors.
        /// </summary>
        protected virtual void BuildInput(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "input");
            builder.AddAttribute(1, "type", InputType);
            builder.AddAttribute(2, "value", Text);
            builder.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetText((string)e.Value)));
            builder.CloseElement();
        }

        protected static DateTime WithDate(DateTime value, string text) =>
            DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date + value.TimeOfDay : value;

        protected static DateTime WithTime(DateTime value, string text) =>
            TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var time) ? value.Date + time : value;
    }

    public class DxSchedulerSubjectFormLayoutItem : SchedulerFormItemBase
    {
        protected override string DefaultCaption => "Subject";
        protected override string InputType => "text";
        protected override string Text => Appointment.Subject;
        protected override void SetText(string text) => Appointment.Subject = text;
    }

    public class DxSchedulerLocationFormLayoutItem : SchedulerFormItemBase
    {
        protected override string DefaultCaption => "Location";
        protected override string InputType => "text";
        protected override string Text => Appointment.Location;
        protected override void SetText(string text) => Appointment.Location = text;
    }

    public class DxSchedulerStartDateFormLayoutItem : SchedulerFormItemBase
    {
        protected override string DefaultCaption => "Start date";
        protected override string InputType => "date";
        protected override string Text => Appointment.Start.ToString("yyyy-MM-dd");
        protected override void SetText(string text) => Appointment.Start = WithDate(Appointment.Start, text);
    }

    public class DxSchedulerStartTimeFormLayoutItem : SchedulerFormItemBase
    {
        protected override string DefaultCaption => "Start time";
        protected override string InputType => "time";
        protected override string Text => Appointment.Start.ToString("HH:mm");
        protected override void SetText(string text) => Appointment.Start = WithTime(Appointment.Start, text);
    }

    public class DxSchedulerEndDateFormLayoutItem : SchedulerFormItemBase
    {
        protected override string DefaultCaption => "End date";
        protected override string InputType => "date";
        protected override string Text => Appointment.End.ToString("yyyy-MM-dd");
        protected override void SetText(string text) => Appointment.End = WithDate(Appointment.End, text);
    }

    public class DxSchedulerEndTimeFormLayoutItem : SchedulerFormItemBase
    {
        protected override string DefaultCaption => "End time";
        protected override string InputType => "time";
        protected override string Text => Appointment.End.ToString("HH:mm");
        protected override void SetText(string text) => Appointment.End = WithTime(Appointment.End, text);
    }

    /// <summary>
    /// A list of the label captions; the chosen label's id becomes the appointment's LabelId.
    /// </summary>
    public class DxSchedulerLabelFormLayoutItem : SchedulerFormItemBase
    {
        protected override string DefaultCaption => "Label";
        protected override string InputType => null;
        protected override string Text => null;

        protected override void SetText(string text)
        {
            if (int.TryParse(text, out var index))
                Appointment.LabelId = Labels[index].Id;
        }

        protected override void BuildInput(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "select");
            builder.AddAttribute(1, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetText((string)e.Value)));
            if (!Labels.Exists(x => Equals(x.Id, Appointment.LabelId)))
            {
                builder.OpenElement(2, "option");
                builder.AddAttribute(3, "value", "");
                builder.AddAttribute(4, "selected", true);
                builder.CloseElement();
            }
            for (var i = 0; i < Labels.Count; i++)
            {
                builder.OpenElement(5, "option");
                builder.AddAttribute(6, "value", i.ToString());
                builder.AddAttribute(7, "selected", Equals(Labels[i].Id, Appointment.LabelId));
                builder.AddContent(8, Labels[i].Caption);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
