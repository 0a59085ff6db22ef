/*
 * Shows companies in an editable grid: on initialization the whole company list is loaded from the
 * repository into an in-memory list that backs the grid. Each grid edit callback first writes the
 * change to the repository and then mirrors it in that list, so the shown rows match the store
 * without reloading.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DalviLia.repositories.appointment;
using DalviLia.repositories.company;

namespace BradaRex.Pages
{
    [Route("/companies")]
    public partial class Companies
    {
        [Inject]
        protected ICompanyRepository CompanyRepository { get; set; }

        private DataGridEditMode CurrentEditMode
        {
            get; set;
        }

        private List<Company> _dataSource = new List<Company>();


        protected override void OnInitialized()
        {
            // Loaded once, so rows changed elsewhere after this point are not shown until the page
            // is initialized again.
            _dataSource = CompanyRepository.GetAll();
        }

        private void OnRowRemoving(Company dataItem)
        {
            CompanyRepository.Delete(dataItem.Id);
            // The list entry is dropped after the repository delete so the grid no longer shows
            // the row.
            _dataSource.Remove(dataItem);
            

        }

        /// <summary>
        /// Only fields present in the dictionary are copied, so a field missing from it keeps its
        /// current value on the item.
        /// </summary>
        private void OnRowUpdating(Company dataItem, IDictionary<string, object> newValue)
        {
            if (newValue.ContainsKey("Name"))
            {
                dataItem.Name = (string)newValue["Name"];
            }
            if (newValue.ContainsKey("Description"))
            {
                dataItem.Description = (string)newValue["Description"];
            }
            CompanyRepository.Update(dataItem);
        }

        private void OnRowInserting(IDictionary<string, object> newValue)
        {

            // The direct casts expect both keys to be present; OnInitNewRow seeds them with empty
            // strings for a new row.
            var newDataItem = new Company
            {
                Name = (string)newValue["Name"],
                Description = (string)newValue["Description"],
            };
            CompanyRepository.Insert(newDataItem);
            _dataSource.Add(newDataItem);
            // Requests a re-render so the grid picks up the appended item.
            StateHasChanged();
        }

        private Task OnInitNewRow(Dictionary<string, object> values)
        {

            values.Add("Name", "");
            values.Add("Description", "");
            // Id starts at 0 because the new row has not been stored yet.
            values.Add("Id", 0);
            return Task.CompletedTask;
        }

    }
}
