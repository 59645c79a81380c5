/// <summary>
/// Who drives a car: the player, a computer driver or a recorded ghost.
/// </summary>
public enum TypeOfDriver
{
    PLAYER,
    AI,
    GHOST
}
