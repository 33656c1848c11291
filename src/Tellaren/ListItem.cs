using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tellaren
{
  /// <summary>
  /// One row of a ListView, bound to the object it shows in Data.
  /// </summary>
  public class ListItem : MonoBehaviour
  {
    public object Data;
    public event ListItemPointerEvent Clicked;

    public string Label
    {
      get { return GetComponent<Text>().text; }
    }

    /// <summary>A click on the row, as the event system reports it.</summary>
    public void OnPointerClick(PointerEventData eventData)
    {
      if (Clicked != null)
        Clicked(eventData);
    }
  }
}
