/// <summary>
/// Goods on cards and tokens. GoodInfo's index maths needs NoGood below Universal (1) and the five basic goods 2..6, Ruby last.
/// </summary>
public enum GoodType
{
    NoGood = 0,
    Universal = 1,
    Tree = 2,
    Carrot = 3,
    Iron = 4,
    Coal = 5,
    Ruby = 6
}
