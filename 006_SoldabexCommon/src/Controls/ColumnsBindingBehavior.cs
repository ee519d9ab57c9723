/*
 * Keeps the attached DataGrid's own Columns collection in step with a bindable sequence of
 * columns. When the Columns property gets a new value, the change callback removes the old
 * sequence's columns from the grid and appends the new ones. It also moves the CollectionChanged
 * subscription to the new sequence if that sequence raises change notifications. Later adds,
 * removes, replacements, moves and resets in that sequence are then replayed on the grid.
 * OnAttached must run before Columns receives a value, because both the callback and the handler
 * use the grid collection stored there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Collections.ObjectModel;
using Soldabex.Common;
using System.Collections.Specialized;
using System.Diagnostics;

namespace Soldabex.Common.Controls
{
    public class ColumnsBindingBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// The grid's own Columns collection, captured in OnAttached and null until then.
        /// </summary>
        private ObservableCollection<DataGridColumn> _dataGridColumns;
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns",
                                        typeof(IEnumerable<DataGridColumn>),
                                        typeof(ColumnsBindingBehavior),
                                        new PropertyMetadata(OnDataGridColumnsPropertyChanged));
        public IEnumerable<DataGridColumn> Columns
        {
            get
            {
                return (IEnumerable<DataGridColumn>)GetValue(ColumnsProperty);
            }
            set
            {
                SetValue(ColumnsProperty, value);
            }
        }
        /// <summary>
        /// Old columns are removed by reference before new ones are appended, so a column present
        /// in both sequences ends up at the end of the grid's list.
        /// </summary>
        private static void OnDataGridColumnsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColumnsBindingBehavior behavior = (ColumnsBindingBehavior)d;

            var oldColumns = e.OldValue as IEnumerable<DataGridColumn>;
            if (oldColumns != null)
            {
                foreach (var column in oldColumns)
                {
                    // Columns the grid does not hold are ignored by Remove, so the grid's other
                    // columns are left alone.
                    behavior._dataGridColumns.Remove(column);
                }

                var notifyCollectionChanged = oldColumns as INotifyCollectionChanged;
                if (notifyCollectionChanged != null)
                {
                    notifyCollectionChanged.CollectionChanged -= behavior.CollectionChanged;
                }
            }

            var newColumns = e.NewValue as IEnumerable<DataGridColumn>;
            if (newColumns != null)
            {
                foreach (var column in newColumns)
                {
                    behavior._dataGridColumns.Add(column);
                }

                var notifyCollectionChanged = newColumns as INotifyCollectionChanged;
                if (notifyCollectionChanged != null)
                {
                    notifyCollectionChanged.CollectionChanged += behavior.CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Index-based cases assume the bound sequence and the grid's columns line up position for
        /// position, for example when the grid has no other columns.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewStartingIndex >= 0)
                    {
                        // Items are inserted at consecutive positions: a two-item add at
                        // NewStartingIndex 2 places them at 2 and 3, keeping their order.
                        int index = e.NewStartingIndex;
                        foreach (DataGridColumn item in e.NewItems.OfType<DataGridColumn>())
                        {
                            _dataGridColumns.Insert(index++, item);
                        }
                    }
                    else
                    {
                        foreach (DataGridColumn item in e.NewItems.OfType<DataGridColumn>())
                        {
                            _dataGridColumns.Add(item);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DataGridColumn item in e.OldItems.OfType<DataGridColumn>())
                    {
                        _dataGridColumns.Remove(item);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    // Only the first new item is written into the slot, so the check expects
                    // exactly one.
                    Trace.Assert(e.NewItems.Count == 1);
                    _dataGridColumns[e.NewStartingIndex] = e.NewItems[0] as DataGridColumn;
                    break;
                case NotifyCollectionChangedAction.Move:
                    Trace.Assert(e.NewItems.Count == 1);
                    _dataGridColumns.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset such as the one raised by ObservableCollection.Clear carries no
                    // NewItems, so the grid is usually left with no columns.
                    _dataGridColumns.Clear();
                    {
                        if (e.NewItems != null)
                        {
                            foreach (DataGridColumn item in e.NewItems.OfType<DataGridColumn>())
                            {
                                _dataGridColumns.Add(item);
                            }
                        }
                    }
                    break;
                default:
                    // Actions outside the five handled cases are rejected rather than silently
                    // ignored.
                    throw new ArgumentOutOfRangeException();
            }
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            // Keeps the grid's live collection, so later edits apply directly to the displayed
            // columns.
            _dataGridColumns = AssociatedObject.Columns;
        }
    }
}
