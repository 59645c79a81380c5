/// <summary>
/// The three race modes a player chooses in mode selection: a race against computer cars, a run
/// against the clock and a knock-out race.
/// </summary>
public enum GameMode
{
    RACE,
    TIME,
    KO
}
