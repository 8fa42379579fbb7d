/// <summary>Something a player holds a lasting interaction with, begun and ended by the primary interact.</summary>
public interface IInspectable
{
    void BeginInteract(PlayerInteract playerInteract);
    void EndInteract(PlayerInteract playerInteract);
}
