/*
 * Plain data holder for one chat message's sender, text, timestamp and display flags.
 */
using UnityEngine;

public class ChatMessageInfo
{
    public string SenderName = string.Empty;
    public string Message = string.Empty;
    public long Time;

    public bool IsSenderLocal;
    public PlayerColor SenderColor;
    
}
