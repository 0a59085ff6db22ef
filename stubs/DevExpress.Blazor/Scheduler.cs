// Stand-in for DevExpress Blazor (not served here): the scheduler's data storage, mappings, items,
// event arguments and views, written from the calendar page (Index.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using static DevExpress.Blazor.PropertyReader;

namespace DevExpress.Blazor
{
    public enum SizeMode { Small }

    public class DxSchedulerDataStorage
    {
        public IEnumerable AppointmentsSource { get; set; }
        public DxSchedulerAppointmentMappings AppointmentMappings { get; set; }
        public IEnumerable AppointmentLabelsSource { get; set; }
        public DxSchedulerAppointmentLabelMappings AppointmentLabelMappings { get; set; }

        /// <summary>
        /// This stub reads and writes only Start, End, Subject, LabelId and Location. DevExpress's
        /// storage also maps AllDay, Description, StatusId, Type and RecurrenceInfo.
        /// </summary>
        internal List<DxSchedulerAppointmentItem> GetAppointments() =>
            AppointmentsSource.Cast<object>().Select(source => new DxSchedulerAppointmentItem
            {
                SourceObject = source,
                Start = (DateTime)ReadProperty(source, AppointmentMappings.Start),
                End = (DateTime)ReadProperty(source, AppointmentMappings.End),
                Subject = (string)ReadProperty(source, AppointmentMappings.Subject),
                LabelId = ReadProperty(source, AppointmentMappings.LabelId),
                Location = (string)ReadProperty(source, AppointmentMappings.Location)
            }).ToList();

        /// <summary>
        /// The label's Color mapping is never read here. DevExpress uses it to colour appointments
        /// by label.
        /// </summary>
        internal List<DxSchedulerAppointmentLabelItem> GetLabels() =>
            AppointmentLabelsSource.Cast<object>().Select(source => new DxSchedulerAppointmentLabelItem
            {
                Id = ReadProperty(source, AppointmentLabelMappings.Id),
                Caption = Convert.ToString(ReadProperty(source, AppointmentLabelMappings.Caption))
            }).ToList();

        /// <summary>
        /// A new appointment becomes a new object of the source's element type, added to the source.
        /// </summary>
        internal void Insert(DxSchedulerAppointmentItem item)
        {
            var type = AppointmentsSource.GetType().GetInterface("IEnumerable`1").GetGenericArguments()[0];
            item.SourceObject = Activator.CreateInstance(type);
            Write(item);
            ((IList)AppointmentsSource).Add(item.SourceObject);
        }

        internal void Write(DxSchedulerAppointmentItem item)
        {
            Write(item.SourceObject, AppointmentMappings.Start, item.Start);
            Write(item.SourceObject, AppointmentMappings.End, item.End);
            Write(item.SourceObject, AppointmentMappings.Subject, item.Subject);
            Write(item.SourceObject, AppointmentMappings.LabelId, item.LabelId);
            Write(item.SourceObject, AppointmentMappings.Location, item.Location);
        }

        internal void Remove(DxSchedulerAppointmentItem item) => ((IList)AppointmentsSource).Remove(item.SourceObject);

        private static void Write(object source, string name, object value)
        {
            var property = name == null ? null : source.GetType().GetProperty(name);
            property?.SetValue(source, value == null ? null : Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
        }
    }

    /// <summary>
    /// Each member names the property of the source objects that holds that part of an appointment.
    /// </summary>
    public class DxSchedulerAppointmentMappings
    {
        public string Type { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Subject { get; set; }
        public string AllDay { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        public string LabelId { get; set; }
        public string StatusId { get; set; }
        public string RecurrenceInfo { get; set; }
    }

    public class DxSchedulerAppointmentLabelMappings
    {
        public string Id { get; set; }
        public string Caption { get; set; }
        public string Color { get; set; }
    }

    public class DxSchedulerTimeSpanRange
    {
        public DxSchedulerTimeSpanRange(TimeSpan start, TimeSpan end)
        {
            Start = start;
            End = end;
        }

        public TimeSpan Start { get; }
        public TimeSpan End { get; }
    }

    public class DxSchedulerAppointmentItem
    {
        public object SourceObject { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public object LabelId { get; set; }
        public string Location { get; set; }
    }

    public class DxSchedulerAppointmentLabelItem
    {
        public object Id { get; set; }
        public string Caption { get; set; }
    }

    public class DxSchedulerAppointmentView
    {
        public DxSchedulerAppointmentItem Appointment { get; set; }
        public DxSchedulerAppointmentLabelItem Label { get; set; }
    }

    /// <summary>
    /// What the form layout is rendered for: the appointment under edit and the labels to pick from.
    /// </summary>
    public class SchedulerAppointmentFormInfo
    {
        internal DxSchedulerAppointmentItem Appointment { get; set; }
        internal List<DxSchedulerAppointmentLabelItem> Labels { get; set; }
    }

    public class SchedulerAppointmentFormEventArgs
    {
        public DxSchedulerAppointmentItem Appointment { get; set; }
    }

    public abstract class SchedulerViewBase : ComponentBase
    {
        [CascadingParameter] private DxScheduler Scheduler { get; set; }
        [Parameter] public bool ShowWorkTimeOnly { get; set; }
        [Parameter] public DxSchedulerTimeSpanRange WorkTime { get; set; }
        [Parameter] public TimeSpan TimeScale { get; set; } = TimeSpan.FromMinutes(30);
        [Parameter] public RenderFragment<DxSchedulerAppointmentView> VerticalAppointmentTemplate { get; set; }

        internal abstract string Name { get; }

        /// <summary>
        /// The days shown around a date; moving back or forward goes by their count.
        /// </summary>
        internal abstract List<DateTime> Days(DateTime date);

        internal IEnumerable<TimeSpan> Slots()
        {
            var end = ShowWorkTimeOnly ? WorkTime.End : TimeSpan.FromDays(1);
            for (var slot = ShowWorkTimeOnly ? WorkTime.Start : TimeSpan.Zero; slot < end; slot += TimeScale)
                yield return slot;
        }

        protected override void OnInitialized() => Scheduler.AddView(this);
    }

    public class DxSchedulerDayView : SchedulerViewBase
    {
        internal override string Name => "Day";

        internal override List<DateTime> Days(DateTime date) => new List<DateTime> { date.Date };
    }

    public class DxSchedulerWeekView : SchedulerViewBase
    {
        internal override string Name => "Week";

        internal override List<DateTime> Days(DateTime date)
        {
            var first = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            var start = date.Date.AddDays(-((7 + date.DayOfWeek - first) % 7));
            return Enumerable.Range(0, 7).Select(x => start.AddDays(x)).ToList();
        }
    }
}
