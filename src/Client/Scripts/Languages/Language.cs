/// <summary>
/// Game languages: 0 = not chosen yet, then the languages of the Localization file in its column order.
/// </summary>
public enum Language
{
    NotSet = 0,
    English,
    Polish,
    German,
    French,
    Spanish,
    Italian,
    Russian,
    Chinese,
    Japanese,
    Korean
}
