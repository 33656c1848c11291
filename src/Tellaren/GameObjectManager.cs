/*
 * Declares delegate types for sprite movement and for list item and list view events, some
 * carrying pointer event data, plus an interface for enumerable collections that raise a
 * state-changed event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public delegate void SpriteMovedEventHandler(UnityEngine.GameObject item);

namespace Tellaren
{
//  handlers for lists

  public delegate void ListItemEvent();

  public delegate void ListItemPointerEvent(UnityEngine.EventSystems.PointerEventData eventData);

  public delegate void ListViewEvent();

  public delegate void ListViewItemEvent(ListItem item);
  public delegate void ListViewPointerEvent(ListItem item, UnityEngine.EventSystems.PointerEventData eventData);


  public interface IObservable : IEnumerable
  {
    event Action StateChangedHandler;
  }

}
