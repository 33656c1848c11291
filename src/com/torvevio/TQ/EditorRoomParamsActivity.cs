/*
 * Declares a Unity MonoBehaviour component that has no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.torvevio.TQ
{
public class EditorRoomParamsActivity : MonoBehaviour {

}
}
