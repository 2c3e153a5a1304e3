using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;
using System.IO;

namespace C1.WPF.DataGrid
{
  /// <summary>
  /// Row that contains the group content. These rows are created automatically and usually cannot be 
  /// modified by the users of the grid.
  /// </summary>
  public class DataGridGroupRow : DataGridRow
  {
    #region members

    private Visibility _groupRowsVisibility;
    private EventHandler<PropertyChangedEventArgs<Visibility>> _groupRowsVisibilityChanged;
    private object[] _groupKeys;
    private DataGridRowCollection _rows;
    private DataGridColumn _column;
    #endregion

    #region methods

    /// <summary>
    /// Called when the row becomes visible in the presenter.
    /// </summary>
    protected internal override void OnLoaded()
    {
      base.OnLoaded();

      // Group rows are read-only and take the grid's group styles each time they load.
      this.IsEditable = false;
      this.ShowVerticalFreezingSeparator = false;

      this.RowStyle = this.DataGrid.GroupRowStyle;
      this.RowHeaderStyle = this.DataGrid.GroupRowHeaderStyle;
    }

    /// <summary>
    /// Occurs after visibility of rows in group changed.
    /// </summary>
    public event EventHandler<PropertyChangedEventArgs<Visibility>> GroupRowsVisibilityChanged
    {
      add
      {
        // A lock-free add: the delegate is recombined until no other thread has changed the field
        // between the read and the swap.
        EventHandler<PropertyChangedEventArgs<Visibility>> initial;
        EventHandler<PropertyChangedEventArgs<Visibility>> newvalue;
        do
        {
          initial = _groupRowsVisibilityChanged;
          newvalue = (EventHandler<PropertyChangedEventArgs<Visibility>>)Delegate.Combine(initial,
              value);
        } while (initial != Interlocked.CompareExchange(ref _groupRowsVisibilityChanged, newvalue, initial));
      }
      remove
      {
        // A lock-free remove using the same compare and swap retry as add.
        EventHandler<PropertyChangedEventArgs<Visibility>> initial;
        EventHandler<PropertyChangedEventArgs<Visibility>> newvalue;
        do
        {
          initial = _groupRowsVisibilityChanged;
          newvalue = (EventHandler<PropertyChangedEventArgs<Visibility>>)Delegate.Remove(initial, value);
        } while (initial != Interlocked.CompareExchange(ref _groupRowsVisibilityChanged, newvalue, initial));
      }
    }

    /// <summary>
    /// Gets or sets the visibility of rows in the group.
    /// </summary>
    public Visibility GroupRowsVisibility
    {
      get { return _groupRowsVisibility; }
      set
      {
        Visibility old = _groupRowsVisibility;
        // Raised only on an actual change, so the checkbox two-way binding does not loop.
        if (old != value)
        {
          _groupRowsVisibility = value;
          if (_groupRowsVisibilityChanged != null)
          {
            _groupRowsVisibilityChanged(this, new PropertyChangedEventArgs<Visibility>()
            {
              OldValue = old,
              NewValue = value
            });
          }
          OnPropertyChanged("GroupRowsVisibility");
        }
      }
    }

    /// <summary>
    /// Gets the group keys that are used to determine whether the row belongs to the group.
    /// </summary>
    public object[] GroupKeys
    {
      get { return _groupKeys; }
      internal set { _groupKeys = value; }
    }

    /// <summary>
    /// Gets the collection of rows that belong to this group.
    /// </summary>
    public DataGridRowCollection Rows
    {
      get
      {
        return _rows;
      }
      internal set
      {
        _rows = value;
      }
    }

    /// <summary>
    /// Gets or sets the column that is used to generate the group headers.
    /// </summary>
    public DataGridColumn Column
    {
      get { return _column; }
      internal set { _column = value; }
    }

    /// <summary>
    /// Gets the default for the <see cref="DataGridRow.Height"/> property.
    /// </summary>
    protected override DataGridLength DefaultHeight
    {
      get
      {
        // Falls back to 25 before the row is attached to a grid.
        return this.DataGrid == null ? new DataGridLength(25) : this.DataGrid.GroupRowHeight;
      }
    }

    /// <summary>
    /// Makes the GroupRow use <see cref="DataGridGroupRowPresenter"/> control.
    /// </summary>
    /// <returns>Type of the <see cref="DataGridGroupRowPresenter"/> control/</returns>
    protected internal override object GetRowPresenterRecyclingKey()
    {
      return typeof(DataGridGroupRowPresenter);
    }

    /// <summary>
    /// Creates new presenter for the row.
    /// </summary>
    /// <returns>New instance of <see cref="DataGridGroupRowPresenter"/> control.</returns>
    protected internal override DataGridRowPresenter CreateRowPresenter()
    {
      // The button colors follow the grid's header brushes.
      DataGridGroupRowPresenter result = new DataGridGroupRowPresenter();
      result.SetBinding(DataGridGroupRowPresenter.ButtonBackgroundProperty,
          this.DataGrid, x => x.HeaderBackground);
      result.SetBinding(DataGridGroupRowPresenter.ButtonForegroundProperty,
          this.DataGrid, x => x.HeaderForeground);

      return result;
    }

    internal override Style GetRowPresenterStyle()
    {
      return RowStyle ?? this.DataGrid.GroupRowStyle;
    }

    /// <summary>
    /// Binds the <see cref="DataGridGroupRow"/> to <see cref="DataGridGroupRowPresenter"/> control.
    /// </summary>
    /// <param name="presenter">Presenter to modify.</param>
    protected internal override void BindRowPresenter(DataGridRowPresenter presenter)
    {
      DataGridGroupRowPresenter groupRowPresenter = presenter as DataGridGroupRowPresenter;

      if (groupRowPresenter != null)
      {
        // Reuses the presenter's previous GroupContent, which may be a string, a template or an
        // element, to build fresh content for this row.
        groupRowPresenter.GroupContent = CreatePresenterContent(groupRowPresenter);
        // The checkbox is bound two-way to GroupRowsVisibility through VisibilityConverter, so
        // toggling it expands or collapses the group.
        groupRowPresenter.SetBinding(DataGridGroupRowPresenter.IsCheckedProperty,
            Extensions.From(new Binding { Mode = BindingMode.TwoWay, Converter = new VisibilityConverter() }, this, x => x.GroupRowsVisibility, null));
      }
      // Set after the group content is built, so the content binds against the row's data item.
      presenter.DataContext = DataItem;
    }

    private object CreatePresenterContent(DataGridGroupRowPresenter groupRowPresenter)
    {
      var content = groupRowPresenter.GroupContent;
      var str = content as string;
      if (str != null)
      {
        if (Column == null)
        {
          return new TextBlock { Text = str };
        }

        // The cast assumes the column's group content is a TextBlock. Its Text binding is cleared
        // so the fixed string is not overwritten.
        var container = (TextBlock)Column.CreateGroupContent();
        BindingOperations.ClearBinding(container, TextBlock.TextProperty);
        container.Text = str;
        return container;
      }

      var template = content as DataTemplate;
      if(template != null)
      {
        return template.LoadContent() as FrameworkElement;
      }
      else if (content != null)
      {
        // Any other element is cloned through a XAML save and load, because one element cannot
        // have two parents. If that fails, the default content is used.
        try
        {
          return XamlReader.Load(XmlReader.Create(new StringReader(XamlWriter.Save(groupRowPresenter.GroupContent))));
        }
        catch (Exception)
        {
        }
      }

      return CreateDefaultPresenterContent();
    }

    private FrameworkElement CreateDefaultPresenterContent()
    {
      if (Column != null)
      {
        return Column.CreateGroupContent();
      }
      // Without a column, the data item's text is shown, or empty text for a null item.
      return new TextBlock { Text = DataItem == null ? "" : DataItem.ToString() };
    }

    /// <summary>
    /// Removes data dependencies for this row.
    /// </summary>
    /// <param name="presenter">Presenter that is being unbound.</param>
    protected internal override void UnbindRowPresenter(DataGridRowPresenter presenter)
    {
      (presenter as DataGridGroupRowPresenter).ClearValue(DataGridGroupRowPresenter.IsCheckedProperty);
      (presenter as DataGridGroupRowPresenter).ClearValue(DataGridGroupRowPresenter.GroupContentProperty);
      presenter.DataContext = null;
    }

    /// <summary>
    /// Should always return false: group rows don't share cells.
    /// </summary>
    /// <param name="column">Column to check.</param>
    protected internal override bool HasCellPresenter(DataGridColumn column)
    {
      return false;
    }
    #endregion end of methods

    #region Group level and text

    /// <summary>
    /// Gets the Level of the group. This is the distance from the root group and based on this distance indents are calculated.
    /// </summary>
    public override int Level
    {
      get
      {
        // A root group is level 0. A nested group's level equals its parent's key count; for
        // example, a parent with 2 keys gives level 2.
        if (this.ParentGroup != null)
        {
          return this.ParentGroup.GroupKeys.Length;
        }
        return 0;
      }
    }

    /// <summary>
    /// Gets the text to use for headers and footers. This text is based on the column used for this grouping.
    /// </summary>
    /// <returns>Text represenation of the group row.</returns>
    public string GetGroupText()
    {
      // Throws if Column is null.
      return this.Column.GetGroupText(this);
    }

    /// <summary>
    /// Gets the text represenation of the cell for a column.
    /// </summary>
    /// <param name="column">The column to get the text for.</param>
    /// <returns>The text for the cell.</returns>
    protected internal override string GetCellText(DataGridColumn column)
    {
      // Group rows have no per-cell text.
      return "";
    }

    #endregion
  }
}
