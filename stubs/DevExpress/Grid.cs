/*
 * Plain WPF stand-in for the DevExpress grid (not served here), written from the program's
 * callers: GridControl is a WPF DataGrid that raises CustomSummary whenever its rows change; the
 * handler computes the summary from the rows and sets TotalValue, which the grid keeps in
 * TotalSummary for the view to show.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Data;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Data
{
    public class CustomSummaryEventArgs : EventArgs
    {
        public CustomSummaryEventArgs(IList rows)
        {
            Rows = rows;
        }

        /// <summary>The rows the summary is computed from.</summary>
        public IList Rows { get; }

        /// <summary>The summary value, set by the handler.</summary>
        public object TotalValue { get; set; }
    }
}

namespace DevExpress.Xpf.Grid
{
    public delegate void CustomSummaryEventHandler(object sender, CustomSummaryEventArgs e);

    public class GridControl : DataGrid
    {
        public static readonly DependencyProperty TotalSummaryProperty =
            DependencyProperty.Register("TotalSummary", typeof(object), typeof(GridControl));

        public event CustomSummaryEventHandler CustomSummary;

        public object TotalSummary
        {
            get { return GetValue(TotalSummaryProperty); }
            private set { SetValue(TotalSummaryProperty, value); }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            var args = new CustomSummaryEventArgs(Items.Cast<object>().Where(row => row != CollectionView.NewItemPlaceholder).ToList());
            CustomSummary?.Invoke(this, args);
            TotalSummary = args.TotalValue;
        }
    }
}
