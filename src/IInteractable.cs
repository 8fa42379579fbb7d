/// <summary>Something that reacts once to the primary interact.</summary>
public interface IInteractable
{
    void Interact(PlayerInteract playerInteract);
}
