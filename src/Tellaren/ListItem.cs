using UnityEngine;

namespace Tellaren
{
  /// <summary>
  /// One row of a ListView, bound to the object it shows.
  /// </summary>
  public class ListItem : MonoBehaviour
  {
    public object Data;
  }
}
