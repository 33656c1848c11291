using UnityEngine;

namespace Tellaren
{
  /// <summary>
  /// Builds the list views of the editor's screens.
  /// </summary>
  public static class UITool
  {
    public static ListView CreateDefaultListView()
    {
      return new GameObject("ListView").AddComponent<ListView>();
    }
  }
}
