/*
 * Serves the projects page as an editable grid of projects. OnInitialized loads projects,
 * companies, colors and settings into fields. The grid shows the project list directly, and the
 * company and color columns are combo boxes that store Ids and display names. Each insert, update
 * or delete is written to the repository, and the same list object is changed so the grid matches.
 * Every insert or update saves the project's company as LastSelectedCompany. GetDefaultCompanyId
 * reads that value to prefill new rows, which also get a random color.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DalviLia.repositories.color;
using DalviLia.repositories.company;
using DalviLia.repositories.project;
using DalviLia.repositories.settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BradaRex.Pages
{
    [Route("/projects")]
    public class Projects : ComponentBase
    {
        [Inject]
        protected IProjectRepository ProjectRepository { get; set; }

        [Inject]
        protected ICompanyRepository CompanyRepository { get; set; }

        [Inject]
        protected IColorRepository ColorRepository { get; set; }

        [Inject]
        protected ISettingsRepository SettingsRepository { get; set; }

        private DataGridEditMode CurrentEditMode { get; set; }

        /// <summary>
        /// This same list instance is passed to the grid, so OnRowRemoving and OnRowInserting
        /// change the grid's rows by editing it.
        /// </summary>
        private List<Project> _dataSource = new List<Project>();
        private List<Company> _companies = new List<Company>();
        private List<ColorItem> _colors = new List<ColorItem>();

        private SettingsData _settingsData;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Projects</h3>");
            builder.OpenComponent<DxDataGrid<Project>>(1);
            builder.AddAttribute(2, "Data", _dataSource);
            builder.AddAttribute(3, "PageSize", 20);
            builder.AddAttribute(4, "RowRemoving", new Action<Project>(OnRowRemoving));
            // The handler takes IDictionary, and it still binds to this Dictionary-typed Action
            // because delegate parameters are contravariant.
            builder.AddAttribute(5, "RowUpdating", new Action<Project, Dictionary<string, object>>(OnRowUpdating));
            builder.AddAttribute(6, "RowInserting", new Action<Dictionary<string, object>>(OnRowInserting));
            builder.AddAttribute(7, "InitNewRow", new Func<Dictionary<string, object>, Task>(OnInitNewRow));
            builder.AddAttribute(8, "CssClass", "mw-1100");
            builder.AddAttribute(9, "EditMode", CurrentEditMode);
            builder.AddAttribute(10, "Columns", (RenderFragment)BuildColumns);
            builder.CloseComponent();
        }

        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DxDataGridCommandColumn>(0);
            builder.AddAttribute(1, "Width", "100px");
            builder.CloseComponent();

            builder.OpenComponent<DxDataGridColumn>(2);
            builder.AddAttribute(3, "Field", "Name");
            builder.AddAttribute(4, "Caption", "Name");
            builder.CloseComponent();

            builder.OpenComponent<DxDataGridColumn>(5);
            builder.AddAttribute(6, "Field", "Description");
            builder.AddAttribute(7, "Caption", "Description");
            builder.CloseComponent();

            // Stores the chosen company's Id in the project's CompanyId and shows the company Name
            // in the grid.
            builder.OpenComponent<DxDataGridComboBoxColumn<Company>>(8);
            builder.AddAttribute(9, "Field", "CompanyId");
            builder.AddAttribute(10, "Caption", "Company");
            builder.AddAttribute(11, "Data", _companies);
            builder.AddAttribute(12, "ValueFieldName", "Id");
            builder.AddAttribute(13, "TextFieldName", "Name");
            builder.AddAttribute(14, "FilteringMode", DataGridFilteringMode.Contains);
            builder.CloseComponent();

            // Works like the company column, but for ColorId. This color is the one the
            // time-registration calendar uses for cards of this project.
            builder.OpenComponent<DxDataGridComboBoxColumn<ColorItem>>(15);
            builder.AddAttribute(16, "Field", "ColorId");
            builder.AddAttribute(17, "Caption", "Color (in time registration)");
            builder.AddAttribute(18, "Data", _colors);
            builder.AddAttribute(19, "ValueFieldName", "Id");
            builder.AddAttribute(20, "TextFieldName", "Name");
            builder.AddAttribute(21, "FilteringMode", DataGridFilteringMode.Contains);
            builder.CloseComponent();
        }

        /// <summary>
        /// Loads everything synchronously, so all fields are filled before the first render.
        /// </summary>
        protected override void OnInitialized()
        {
            _dataSource = ProjectRepository.GetAll();
            _companies = CompanyRepository.GetAll();
            _colors = ColorRepository.GetAll();

            // Get default company selection from settings.
            _settingsData = SettingsRepository.Load();
        }

        private void OnRowRemoving(Project dataItem)
        {
            // The repository delete comes first. Removing the item from the bound list then makes
            // the grid drop the row.
            ProjectRepository.Delete(dataItem.Id);
            _dataSource.Remove(dataItem);
        }

        private void OnRowUpdating(Project dataItem, IDictionary<string, object> newValue)
        {
            // Only fields that appear in newValue are changed, and missing keys keep their current
            // values.
            if (newValue.ContainsKey("Name"))
            {
                dataItem.Name = (string)newValue["Name"];
            }

            if (newValue.ContainsKey("Description"))
            {
                dataItem.Description = (string)newValue["Description"];
            }

            if (newValue.ContainsKey("CompanyId"))
            {
                // This direct cast needs a boxed int. A null or another numeric type here throws
                // an InvalidCastException or NullReferenceException.
                dataItem.CompanyId = (int)newValue["CompanyId"];
                
            }
            if (newValue.ContainsKey("ColorId"))
            {
                dataItem.ColorId = (int)newValue["ColorId"];

            }
            ProjectRepository.Update(dataItem);
            // Runs even when CompanyId did not change, so the settings are saved on every update.
            UpdateLastSelectedCompanyInSettings(dataItem.CompanyId);
        }

        private void OnRowInserting(IDictionary<string, object> newValue)
        {
            // All four keys are read with the indexer, so each must exist. OnInitNewRow adds them.
            // Convert.ToInt32 turns a null CompanyId, which happens when no companies exist, into
            // 0.
            Project newProject = new Project()
            {
                Name = (string)newValue["Name"],
                Description = (string)newValue["Description"],
                CompanyId = Convert.ToInt32(newValue["CompanyId"]),
                ColorId = Convert.ToInt32(newValue["ColorId"]),
            };
            ProjectRepository.Insert(newProject);
            UpdateLastSelectedCompanyInSettings(newProject.CompanyId);
            // Added to the bound list after the insert. StateHasChanged then redraws the grid with
            // the new row.
            _dataSource.Add(newProject);
            StateHasChanged();
        }

        private Task OnInitNewRow(Dictionary<string, object> values)
        {
            Random rnd = new Random();
            // Next(0, Count) gives an index from 0 to Count − 1. At least one color is needed,
            // because with none the index is 0 and _colors[0] throws.
            int index = rnd.Next(0, _colors.Count);
            ColorItem color = _colors[index];

            values.Add("Name", "");
            values.Add("Description", "");
            values.Add("CompanyId", GetDefaultCompanyId());
            values.Add("ColorId", color.Id);
            values.Add("Id", 0);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Uses the last saved company if it still exists. Otherwise it uses the first company in
        /// the list, and returns null when there are no companies.
        /// </summary>
        private int? GetDefaultCompanyId()
        {
            var lastSelectedId = _settingsData.LastSelectedCompany;
            var selectedCompany = _companies.FirstOrDefault(x => x.Id == lastSelectedId);

            if (selectedCompany != null)
                return selectedCompany.Id;
            else
                return _companies.FirstOrDefault()?.Id;
        }

        /// <summary>
        /// Saves the whole settings object each time, so any other values changed in _settingsData
        /// are saved too.
        /// </summary>
        private void UpdateLastSelectedCompanyInSettings(int id)
        {
            _settingsData.LastSelectedCompany = id;
            SettingsRepository.Save(_settingsData);
        }
    }

}
