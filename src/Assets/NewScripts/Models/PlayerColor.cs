/// <summary>
/// Colour of a player's pieces. NoColor (also named None and NotAssigned) means "no colour chosen";
/// the five playable colours are 1..5 (PlayerInfo.GetIndexFromPlayerColor is (int)color - 1, avatars
/// PlayerFace1..5), Orange the last of them (colour pickers wrap after it).
/// </summary>
public enum PlayerColor
{
    NoColor = 0,
    None = NoColor,
    NotAssigned = NoColor,
    Blue = 1,
    Red = 2,
    Green = 3,
    Yellow = 4,
    Orange = 5,
    // Six colour names for five slots: Purple gets no slot. No path reaches it: it is named only in
    // AIPlayground's colorsArray, which is never read; pickers and casts only produce 0..5.
    Purple = 6
}
