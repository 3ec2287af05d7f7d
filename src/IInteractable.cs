// Anything a player can interact with (trigger, item, portal), called with the player's NetworkIdentity.
using Mirror;

public interface IInteractable
{
    void OnInteract(NetworkIdentity _netID);
}
