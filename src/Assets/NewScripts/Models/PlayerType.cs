/// <summary>
/// Who plays a seat. The menus cycle Human..AIHard and stop at Count; AITest (balancing runs only) lies past Count.
/// </summary>
public enum PlayerType
{
    Human = 0,
    AIEasy = 1,
    AIMedium = 2,
    AIHard = 3,
    Count = 4,
    AITest = 5
}
