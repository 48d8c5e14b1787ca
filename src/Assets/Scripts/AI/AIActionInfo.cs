using System;

/// <summary>
/// A part of a big card action split by the AI; IsLast tells whether it is the final part.
/// </summary>
[Serializable]
public class AIActionInfo : ActionInfo
{
    public bool IsLast { get; set; }

    public AIActionInfo(ActionType type, int amount) : base(type, amount)
    {
    }
}
