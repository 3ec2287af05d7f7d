// Animator layers of the player model's upper body.
public enum UpperBodyEnum
{
    /// <summary>
    /// The value 4 is set explicitly, so reordering members leaves it unchanged.
    /// </summary>
    Interact = 4
}
