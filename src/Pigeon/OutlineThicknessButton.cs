namespace Pigeon
{
    /// <summary>A button whose outline grows to show hover and click.</summary>
    public class OutlineThicknessButton : Button
    {
        public RectOutline outline;
        public float normalThickness, hoverThickness, clickThickness;

        protected override void Show()
        {
            base.Show();
            outline.thickness = click ? clickThickness : hover ? hoverThickness : normalThickness;
        }
    }
}
