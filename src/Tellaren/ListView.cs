using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tellaren
{
  /// <summary>
  /// A list of rows, one ListItem under the list's object for each object of its source, showing
  /// it as text. A click on a row selects it when the list is selectable and raises
  /// SelectionChanged.
  /// </summary>
  public class ListView : MonoBehaviour
  {
    public bool reorderable;
    public bool selectable;
    public event ListViewEvent SelectionChanged;

    private IEnumerable _source = new object[0];
    private readonly List<ListItem> _items = new List<ListItem>();

    public ListItem SelectedItem { get; set; }

    public List<ListItem> Items
    {
      get { return _items; }
    }

    /// <summary>Shows the source's objects, read again at each Refresh.</summary>
    public void Bind(IEnumerable source)
    {
      _source = source;
      SelectedItem = null;
      Refresh();
    }

    /// <summary>Rebuilds the rows from the source; the selection stays on its object if it is still there.</summary>
    public void Refresh()
    {
      object selected = SelectedItem == null ? null : SelectedItem.Data;
      foreach (ListItem item in _items)
        Destroy(item.gameObject);
      _items.Clear();
      SelectedItem = null;
      foreach (object data in _source)
      {
        ListItem item = AddItem(data);
        if (data.Equals(selected))
          SelectedItem = item;
      }
    }

    private ListItem AddItem(object data)
    {
      GameObject row = new GameObject(data.ToString());
      row.transform.SetParent(transform, false);
      row.AddComponent<Text>().text = data.ToString();
      ListItem item = row.AddComponent<ListItem>();
      item.Data = data;
      item.Clicked += eventData => OnItemClicked(item, eventData);
      _items.Add(item);
      return item;
    }

    private void OnItemClicked(ListItem item, PointerEventData eventData)
    {
      if (!selectable)
        return;
      SelectedItem = item;
      if (SelectionChanged != null)
        SelectionChanged();
    }
  }
}
