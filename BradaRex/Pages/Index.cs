/*
 * Serves the root route as a time-registration calendar: a DevExpress scheduler whose appointments
 * come from the appointment repository and whose labels are the projects, so an appointment's
 * label Id is a project Id. OnInitializedAsync fills _settingsData, _projects and _dataStorage,
 * and every render path reads them. It has no await, so it finishes before the first render.
 * Inserting, updating or removing an appointment in the scheduler is written straight to the
 * repository. An insert also saves the appointment's project as LastSelectedProject, which
 * OnAppointmentFormShowing then uses to preselect the project on the next empty form.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DalviLia.repositories.appointment;
using DalviLia.repositories.company;
using DalviLia.repositories.project;
using DalviLia.repositories.settings;
using DalviLia.repositories.time;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace BradaRex.Pages
{
    [Route("/")]
    public class Index : ComponentBase
    {
        /// <summary>
        /// Ends in "background-color:" on purpose, so the card templates append the project's color
        /// string from GetBackgroundColor to finish the style.
        /// </summary>
        private const string CardStyle = "overflow: hidden; height: 100%;box-shadow: .125rem .25rem rgba(34,34,34,0.15);background-color:";

        [Inject]
        private ISettingsRepository SettingsRepository { get; set; }

        [Inject]
        private ITimeRepository TimeRepository { get; set; }

        [Inject]
        private ICompanyRepository CompanyRepository { get; set; }

        [Inject]
        private IProjectRepository ProjectRepository { get; set; }

        [Inject]
        private IAppointmentRepository AppointmentRepository { get; set; }

        /// <summary>
        /// Built once in OnInitializedAsync; holds the appointment list and the project labels the
        /// scheduler shows.
        /// </summary>
        private DxSchedulerDataStorage _dataStorage;

        /// <summary>
        /// Also the scheduler's label source, so GetBackgroundColor and GetProjectName look up
        /// label Ids in this same list.
        /// </summary>
        private List<Project> _projects;

        /// <summary>
        /// Shared with SaveLastSelectedProject, which changes LastSelectedProject and saves the
        /// whole object back through the settings repository.
        /// </summary>
        private SettingsData _settingsData;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The company list is loaded again on every render. The warnings only add text, and
            // the scheduler below is rendered in every case.
            if (CompanyRepository.GetAll().Count == 0)
            {
                builder.AddMarkupContent(0, "<div class=\"alert alert-warning\" role=\"alert\">\r\n        Hey, you are new here. Welcome! Add a <a href=\"companies\">Company</a> and a <a href=\"projects\">Project</a> first!\r\n    </div>");
            }
            else if (_projects.Count == 0)
            {
                builder.AddMarkupContent(1, "<div class=\"alert alert-warning\" role=\"alert\">\r\n        You are almost there. Add a <a href=\"projects\">Project</a> and you can start with time registration!\r\n    </div>");
            }

            builder.OpenComponent<DxScheduler>(2);
            builder.AddAttribute(3, "DataStorage", _dataStorage);
            // Wrapped as Action, so the scheduler calls these handlers without awaiting them. The
            // repository calls inside them are synchronous.
            builder.AddAttribute(4, "AppointmentInserted", new Action<DxSchedulerAppointmentItem>(async e => await AppointmentInserted(e)));
            builder.AddAttribute(5, "AppointmentUpdated", new Action<DxSchedulerAppointmentItem>(async e => await AppointmentUpdated(e)));
            builder.AddAttribute(6, "AppointmentRemoved", new Action<DxSchedulerAppointmentItem>(async e => await AppointmentRemoved(e)));
            // Created with this as receiver, so Blazor re-renders this component after
            // OnAppointmentFormShowing sets the default project.
            builder.AddAttribute(7, "AppointmentFormShowing", EventCallback.Factory.Create<SchedulerAppointmentFormEventArgs>(this, OnAppointmentFormShowing));
            builder.AddAttribute(8, "InnerComponentSizeMode", SizeMode.Small);
            // The full and compact forms share one layout. The label field is captioned Project
            // because labels are projects here.
            builder.AddAttribute(9, "AppointmentFormLayout", (RenderFragment<SchedulerAppointmentFormInfo>)BuildAppointmentForm);
            builder.AddAttribute(10, "AppointmentCompactFormLayout", (RenderFragment<SchedulerAppointmentFormInfo>)BuildAppointmentForm);
            builder.AddAttribute(11, "Views", (RenderFragment)BuildViews);
            builder.CloseComponent();
        }

        /// <summary>
        /// The form has fields only for task subject, project label, start and end date and time,
        /// and location. Other mapped fields such as Description get no editor.
        /// </summary>
        private RenderFragment BuildAppointmentForm(SchedulerAppointmentFormInfo formInfo) => builder =>
        {
            builder.OpenComponent<DxSchedulerSubjectFormLayoutItem>(0);
            builder.AddAttribute(1, "Caption", "Task");
            builder.CloseComponent();
            builder.OpenComponent<DxSchedulerLabelFormLayoutItem>(2);
            builder.AddAttribute(3, "Caption", "Project");
            builder.CloseComponent();
            builder.OpenComponent<DxSchedulerStartDateFormLayoutItem>(4);
            builder.CloseComponent();
            builder.OpenComponent<DxSchedulerStartTimeFormLayoutItem>(5);
            builder.CloseComponent();
            builder.OpenComponent<DxSchedulerEndDateFormLayoutItem>(6);
            builder.CloseComponent();
            builder.OpenComponent<DxSchedulerEndTimeFormLayoutItem>(7);
            builder.CloseComponent();
            builder.OpenComponent<DxSchedulerLocationFormLayoutItem>(8);
            builder.CloseComponent();
        };

        /// <summary>
        /// Day and week views use the same work hours and time scale. They differ only in the
        /// appointment card template.
        /// </summary>
        private void BuildViews(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxSchedulerDayView>(0);
            builder.AddAttribute(1, "ShowWorkTimeOnly", true);
            builder.AddAttribute(2, "WorkTime", GetWorkTime());
            // TimeScale is stored in minutes: a setting of 15 gives 15-minute rows.
            builder.AddAttribute(3, "TimeScale", new TimeSpan(0, _settingsData.TimeScale, 0));
            builder.AddAttribute(4, "VerticalAppointmentTemplate", (RenderFragment<DxSchedulerAppointmentView>)BuildDayAppointment);
            builder.CloseComponent();

            builder.OpenComponent<DxSchedulerWeekView>(5);
            builder.AddAttribute(6, "ShowWorkTimeOnly", true);
            builder.AddAttribute(7, "WorkTime", GetWorkTime());
            builder.AddAttribute(8, "TimeScale", new TimeSpan(0, _settingsData.TimeScale, 0));
            builder.AddAttribute(9, "VerticalAppointmentTemplate", (RenderFragment<DxSchedulerAppointmentView>)BuildWeekAppointment);
            builder.CloseComponent();
        }

        /// <summary>
        /// WorkDayStart and WorkDayEnd count quarter hours from midnight. For example, 32 × 15 =
        /// 480 minutes is 08:00, and 68 × 15 = 1020 minutes is 17:00.
        /// </summary>
        private DxSchedulerTimeSpanRange GetWorkTime()
        {
            return new DxSchedulerTimeSpanRange(
                TimeSpan.FromMinutes(_settingsData.WorkDayStart * 15),
                TimeSpan.FromMinutes(_settingsData.WorkDayEnd * 15));
        }

        /// <summary>
        /// Day card: bold subject, then a clock badge with the duration, then a badge with the
        /// project name.
        /// </summary>
        private RenderFragment BuildDayAppointment(DxSchedulerAppointmentView context) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card shadow-sm p-2");
            builder.AddAttribute(2, "style", CardStyle + GetBackgroundColor(context.Label));
            builder.OpenElement(3, "div");

            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "text-dark pl-0 mb-1");
            builder.AddAttribute(6, "style", "font-weight:600; font-size: .925em;");
            builder.AddContent(7, context.Appointment.Subject);
            builder.CloseElement();

            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "badge badge-light");
            builder.AddMarkupContent(10, "<span class=\"oi oi-clock pr-1\"></span>");
            builder.AddContent(11, GetDuration(context.Appointment));
            builder.CloseElement();

            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "badge badge-light mb-1");
            builder.AddContent(14, GetProjectName(context.Label));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Week card: project badge on top, then the subject. The duration badge is pushed to the
        /// bottom of the card.
        /// </summary>
        private RenderFragment BuildWeekAppointment(DxSchedulerAppointmentView context) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card shadow-sm p-2");
            builder.AddAttribute(2, "style", CardStyle + GetBackgroundColor(context.Label));

            builder.OpenElement(3, "div");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "badge badge-light mb-1");
            builder.AddContent(6, GetProjectName(context.Label));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "text-dark pl-0 mb-1");
            builder.AddAttribute(9, "style", "font-weight:600; font-size: .925em;");
            builder.AddContent(10, context.Appointment.Subject);
            builder.CloseElement();

            builder.OpenElement(11, "div");
            // A flex column with flex-end justification places the duration badge at the bottom
            // edge of the full-height card.
            builder.AddAttribute(12, "style", "height: 100%; display: flex; flex-direction: column; justify-content: flex-end;");
            builder.OpenElement(13, "div");
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "badge badge-light");
            builder.AddMarkupContent(16, "<span class=\"oi oi-clock pr-1\"></span>");
            builder.AddContent(17, GetDuration(context.Appointment));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        };

        protected override async Task OnInitializedAsync()
        {
            _settingsData = SettingsRepository.Load();
            _projects = ProjectRepository.GetAll();

            // Mapping values are property names on the repository's appointment objects. For
            // example, the scheduler's Subject reads Caption and its LabelId reads Label, which
            // holds a project Id.
            _dataStorage = new DxSchedulerDataStorage()
            {
                AppointmentsSource = AppointmentRepository.GetAll(),
                AppointmentMappings = new DxSchedulerAppointmentMappings()
                {
                    Type = "AppointmentType",
                    Start = "StartDate",
                    End = "EndDate",
                    Subject = "Caption",
                    AllDay = "AllDay",
                    Location = "Location",
                    Description = "Description",
                    LabelId = "Label",
                    StatusId = "Status",
                    RecurrenceInfo = "Recurrence"
                },
                AppointmentLabelsSource = _projects,
                AppointmentLabelMappings = new DxSchedulerAppointmentLabelMappings()
                {
                    Id = "Id",
                    Caption = "Name",
                    Color = "Color"
                }
            };
        }

        /// <summary>
        /// Falls back to grey "#CCC" when the appointment has no label or its Id matches no loaded
        /// project. The (int) cast expects label Ids to be boxed ints.
        /// </summary>
        protected string GetBackgroundColor(DxSchedulerAppointmentLabelItem label)
        {
            if (label == null)
                return "#CCC";

            var project = _projects.FirstOrDefault(x => x.Id == (int)label.Id);
            if (project == null)
                return "#CCC";
            
            // ColorTranslator.ToHtml gives either a known color name or a "#RRGGBB" string. Both
            // are valid after "background-color:".
            return ColorTranslator.ToHtml(project.Color);
        }

        /// <summary>
        /// Uses the same lookup as GetBackgroundColor, but falls back to "-" instead of grey.
        /// </summary>
        protected string GetProjectName(DxSchedulerAppointmentLabelItem label)
        {
            if (label == null)
                return "-";

            var project = _projects.FirstOrDefault(x => x.Id == (int)label.Id);
            if (project == null)
                return "-";

            return project.Name;
        }

        protected string GetDuration(DxSchedulerAppointmentItem appointmentItem)
        {
            if (appointmentItem == null)
                return "-";

            // Worked example: 09:00 to 10:20 is 1.3333 hours, which rounds to two decimals and
            // shows as "1.33h".
            var diff = appointmentItem.End - appointmentItem.Start;
            return $"{Math.Round(diff.TotalHours, 2)}h";
        }

        private async Task AppointmentInserted(DxSchedulerAppointmentItem e)
        {
            // The scheduler's new item wraps an Appointment, and SaveLastSelectedProject does the
            // repository insert as well as the settings update.
            var appointment = (Appointment)e.SourceObject;
            SaveLastSelectedProject(appointment);
        }

        private async Task AppointmentUpdated(DxSchedulerAppointmentItem e)
        {
            // A null item is ignored, so nothing is written.
            if(e == null)
            {
                return;
            }
            AppointmentRepository.Update((Appointment)e.SourceObject);
        }

        private async Task AppointmentRemoved(DxSchedulerAppointmentItem e)
        {
            // Deletes by the Id of the underlying Appointment, not by the scheduler item.
            AppointmentRepository.Delete(((Appointment)e.SourceObject).Id);
        }

        /// <summary>
        /// A LabelId of null, or an int 0, counts as "no project chosen". Only then is the last
        /// used project filled in, so a form opened on an existing appointment keeps its project.
        /// </summary>
        private void OnAppointmentFormShowing(SchedulerAppointmentFormEventArgs e)
        {
            // Check if values are set
            if (e.Appointment.LabelId == null || (e.Appointment.LabelId is int && (int)e.Appointment.LabelId == 0))
            {
                e.Appointment.LabelId = _settingsData.LastSelectedProject;
            }
        }

        private void SaveLastSelectedProject(Appointment appointment)
        {
            // The appointment is stored before the settings change. If Insert throws,
            // LastSelectedProject stays as it was.
            AppointmentRepository.Insert(appointment);

            // The settings are saved on every insert, even when the project is unchanged.
            _settingsData.LastSelectedProject = appointment.Label;
            SettingsRepository.Save(_settingsData);
        }

    }
}
