// Stand-in for the DevExpress WPF data grid (namespace DevExpress.Xpf.Grid), which is not served.
// A plain WPF DataGrid shell: rows are addressed by handles, which here are the rows' positions
// in the grid; the view (TableView) carries the view options, the row events and the row
// editing calls, and the grid hands its mouse and context-menu events on to it. Only the
// members ProxyManager (011) uses in code and XAML are here.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DevExpress.Xpf.Grid
{
    public enum MultiSelectMode
    {
        None,
        Row,
        Cell,
    }

    public enum NewItemRowPosition
    {
        None,
        Top,
        Bottom,
    }

    public enum SortOrder
    {
        None,
        Ascending,
        Descending,
    }

    public abstract class DataControlBase : DataGrid
    {
        /// <summary>Lets grids measure in unbounded space; the WPF DataGrid under this shell always may.</summary>
        public static bool AllowInfiniteGridSize { get; set; }

        public const int InvalidRowHandle = int.MinValue;
    }

    public class GridControl : DataControlBase
    {
        /// <summary>The handle of the row where new rows are typed in.</summary>
        public const int NewItemRowHandle = -2;

        public static readonly new DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(MultiSelectMode), typeof(GridControl), new FrameworkPropertyMetadata(MultiSelectMode.None,
                (d, e) => ((GridControl)d).ApplySelectionMode((MultiSelectMode)e.NewValue)));

        TableView _view;
        IDisposable _deferred;

        public GridControl()
        {
            AutoGenerateColumns = false;
            ApplySelectionMode(MultiSelectMode.None);
            MouseDoubleClick += (s, e) => _view?.RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton) { RoutedEvent = Control.MouseDoubleClickEvent, Source = _view });
            ContextMenuOpening += (s, e) => _view?.RaiseEvent(e);
            AddingNewItem += (s, e) =>
            {
                var args = new AddingNewEventArgs();
                _view?.OnAddingNewRow(args);
                if (args.NewObject != null)
                    e.NewItem = args.NewObject;
            };
            InitializingNewItem += (s, e) => _view?.OnInitNewRow(new InitNewRowEventArgs(Items.IndexOf(e.NewItem)));
        }

        public new MultiSelectMode SelectionMode
        {
            get { return (MultiSelectMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        /// <summary>The view that shows the rows; its options and events apply to this grid.</summary>
        public TableView View
        {
            get { return _view; }
            set
            {
                _view = value;
                _view.Attach(this);
            }
        }

        public object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < Items.Count ? Items[rowHandle] : null;
        }

        public int GetRowHandleByVisibleIndex(int visibleIndex) => visibleIndex;

        public int GetRowVisibleIndexByHandle(int rowHandle) => rowHandle;

        /// <summary>The handle of the first row whose fieldName value equals value.</summary>
        public int FindRowByValue(string fieldName, object value)
        {
            for (int i = 0; i < Items.Count; i++)
                if (Equals(FieldOf(Items[i], fieldName)?.GetValue(Items[i]), value))
                    return i;
            return InvalidRowHandle;
        }

        public void SetCellValue(int rowHandle, string fieldName, object value)
        {
            var row = GetRow(rowHandle);
            FieldOf(row, fieldName)?.SetValue(row, value);
        }

        public int[] GetSelectedRowHandles() => SelectedItems.Cast<object>().Select(i => Items.IndexOf(i)).ToArray();

        public void SelectNone()
        {
            UnselectAll();
        }

        /// <summary>Holds back refreshing the rows until EndDataUpdate.</summary>
        public void BeginDataUpdate()
        {
            if (_deferred == null)
                _deferred = Items.DeferRefresh();
        }

        public void EndDataUpdate()
        {
            _deferred?.Dispose();
            _deferred = null;
        }

        static PropertyDescriptor FieldOf(object row, string fieldName) =>
            row == null ? null : TypeDescriptor.GetProperties(row)[fieldName];

        void ApplySelectionMode(MultiSelectMode mode)
        {
            base.SelectionMode = mode == MultiSelectMode.None ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            SelectionUnit = mode == MultiSelectMode.Cell ? DataGridSelectionUnit.Cell : DataGridSelectionUnit.FullRow;
        }
    }

    /// <summary>A grid column showing the row property named FieldName.</summary>
    public class GridColumn : DataGridTextColumn
    {
        string _fieldName;

        public string FieldName
        {
            get { return _fieldName; }
            set
            {
                _fieldName = value;
                Binding = new Binding(value);
            }
        }

        public bool AllowEditing
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }

        public bool FixedWidth
        {
            get { return !CanUserResize; }
            set { CanUserResize = !value; }
        }
    }

    public class InitNewRowEventArgs : EventArgs
    {
        public InitNewRowEventArgs(int rowHandle)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; private set; }
    }

    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    /// <summary>The table layout of a grid: its options, row events and row editing.</summary>
    public class TableView : Control
    {
        bool _allowEditing = true;
        NewItemRowPosition _newItemRowPosition;

        public event InitNewRowEventHandler InitNewRow;

        public event AddingNewEventHandler AddingNewRow;

        public GridControl Grid { get; private set; }

        public bool AllowEditing
        {
            get { return _allowEditing; }
            set
            {
                _allowEditing = value;
                if (Grid != null)
                    Grid.IsReadOnly = !value;
            }
        }

        /// <summary>Grouping is not offered, so the group panel never shows.</summary>
        public bool ShowGroupPanel { get; set; }

        public NewItemRowPosition NewItemRowPosition
        {
            get { return _newItemRowPosition; }
            set
            {
                _newItemRowPosition = value;
                if (Grid != null)
                    Grid.CanUserAddRows = value != NewItemRowPosition.None;
            }
        }

        /// <summary>The focused row; NewItemRowHandle focuses the row for new entries.</summary>
        public int FocusedRowHandle
        {
            get { return Grid == null ? DataControlBase.InvalidRowHandle : Grid.SelectedIndex; }
            set { Grid.SelectedIndex = value == GridControl.NewItemRowHandle ? Grid.Items.Count - 1 : value; }
        }

        public new bool Focus() => Grid != null && Grid.Focus();

        public void ShowEditor()
        {
            Grid?.BeginEdit();
        }

        public void DeleteRow(int rowHandle)
        {
            var row = Grid.GetRow(rowHandle);
            if (Grid.ItemsSource is IList list)
                list.Remove(row);
            else
                Grid.Items.Remove(row);
        }

        internal void Attach(GridControl grid)
        {
            Grid = grid;
            AllowEditing = _allowEditing;
            NewItemRowPosition = _newItemRowPosition;
            SetBinding(DataContextProperty, new Binding("DataContext") { Source = grid });
            if (ContextMenu != null && grid.ContextMenu == null)
                grid.ContextMenu = ContextMenu;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ContextMenuProperty && Grid != null && Grid.ContextMenu == null)
                Grid.ContextMenu = ContextMenu;
        }

        internal void OnInitNewRow(InitNewRowEventArgs e) => InitNewRow?.Invoke(this, e);

        internal void OnAddingNewRow(AddingNewEventArgs e) => AddingNewRow?.Invoke(this, e);
    }
}
