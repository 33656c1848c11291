using System;
using UnityEngine;

namespace Tellaren
{
  /// <summary>
  /// A selectable list of items. Written by the issue 'Room editor'.
  /// </summary>
  public class ListView : MonoBehaviour
  {
    public bool reorderable;
    public bool selectable;
    public event ListViewEvent SelectionChanged;
    public ListItem SelectedItem { get; set; }

    public void Refresh()
    {
      throw new NotImplementedException("issue 'Room editor'");
    }
  }
}
