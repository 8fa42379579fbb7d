/// <summary>The texts of the info panel shown when a player aims at the object; GetTextLines sets its height.</summary>
public interface IInteractInfo
{
    string GetTitleText();
    string GetTextLeft();
    string GetTextRight();
    int GetTextLines();
}
