/*
 * Holds a subset of the combo box's items, admitting only objects in its Items list and skipping
 * duplicates.
 */
using System.Collections.ObjectModel;

internal class FilteredComboItems : ObservableCollection<object>
{
  private C1.WPF.C1ComboBox _comboBox;

  public FilteredComboItems(C1.WPF.C1ComboBox comboBox)
  {
    _comboBox = comboBox;
  }

  protected override void ClearItems()
  {
    lock (this)
    {
      // Removing items one at a time raises a Remove notification per item rather than one Reset.
      while(this.Count > 0)
      {
        this.RemoveAt(0);
      }
      
    }
  }

  protected override void InsertItem(int index, object item)
  {
    if (_comboBox.Items.Contains(item) && !this.Contains(item))
      base.InsertItem(index, item);
  }
}
