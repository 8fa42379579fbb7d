using UnityEngine.UI;

namespace Pigeon
{
    /// <summary>A UI graphic drawn as the outline of its rect, thickness units wide.</summary>
    public class RectOutline : MaskableGraphic
    {
        public float thickness;
    }
}
