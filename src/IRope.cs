/// <summary>Owns a VertletRope, so the options menu can rebuild every rope when quality changes.</summary>
public interface IRope
{
    VertletRope GetRope();
    void ResetupRope();
}
