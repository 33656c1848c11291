// ReSharper disable All

public enum MotionEvent {
/// <summary>
/// MOVE is 0, so a default-initialised value reads as a move.
/// </summary>
ACTION_MOVE	= 0,
ACTION_DOWN	= 1,
ACTION_UP	= 2,

}
