// Stand-in for DevExpress Blazor (not served here): the grid's non-generic base, its enums and
// the base of its columns, written from the Companies and Projects pages.
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;

namespace DevExpress.Blazor
{
    public enum DataGridEditMode { EditForm }

    public enum DataGridFilteringMode { Contains }

    public abstract class DataGridBase : ComponentBase
    {
        internal List<DataGridColumnBase> ColumnList { get; } = new List<DataGridColumnBase>();

        internal void AddColumn(DataGridColumnBase column)
        {
            ColumnList.Add(column);
            StateHasChanged();
        }

        internal void RemoveColumn(DataGridColumnBase column) => ColumnList.Remove(column);
    }

    public abstract class DataGridColumnBase : ComponentBase, IDisposable
    {
        [CascadingParameter] private DataGridBase Grid { get; set; }

        protected override void OnInitialized() => Grid.AddColumn(this);

        public void Dispose() => Grid.RemoveColumn(this);
    }

    public class DxDataGridCommandColumn : DataGridColumnBase
    {
        [Parameter] public string Width { get; set; }
    }
}
