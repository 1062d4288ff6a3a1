/// <summary>
/// Identifies each card type, where a card currently sits, and whether play is still running or
/// over.
/// </summary>
public enum CardName
{
    Chicken,
    LawnMower,
    WelcomeMat,
    Can,
    Bread,
    WalkingStick,
    Johnathan,
    Toaster,
    Lipstick,
    WindChimes,
    PileOfMoldyGrapes,
    Deer,
    AlphabetSoup,
    BreadWinner,
    BasicGuy
}

public enum CardState
{
    DrawPile,
    Hand,
    DiscardPile,
    Field
}

public enum GameState
{
    Playing,
    GameOver
}
