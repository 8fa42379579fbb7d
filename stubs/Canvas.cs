// Stand-in for UnityEngine.Canvas: a marker; a root Canvas lays its RectTransform out on the screen
// (see RectTransform). Leaves out render modes, sorting and rendering.
namespace UnityEngine;

public sealed class Canvas : Behaviour { }
