using System;
using UnityEngine;

/// <summary>
/// Klasa do reprezentacji połączenia pomiędzy regionami. Służy za kontener informacji o startRegion, targetRegion i czy połączenie jest przez wodę
/// </summary>
[Serializable]
public class Connection
{
    [SerializeField]
    private bool isOverWaterConnection;
    [SerializeField]
    private Region targetRegion;
    /// <summary>
    /// Unlike the other two fields this one is not serialized by Unity. It must be set through
    /// StartRegion after creation or deserialization.
    /// </summary>
    private Region startRegion;

    /// <summary>
    /// Konstruktor Connection
    /// </summary>
    /// <param name="targetRegion"></param>
    /// <param name="overWaterConnection"></param>
    public Connection(Region targetRegion, bool overWaterConnection)
    {
        TargetRegion = targetRegion;
        IsOverWaterConnection = overWaterConnection;
        // A null target is only logged. The connection is still created.
        if (object.ReferenceEquals(targetRegion, null))
        {
            Debug.LogError("Podano null jako targetRegion przy tworzeniu nowego połączenia");
        }
    }
    /// <summary>
    /// Copy Constructor
    /// </summary>
    /// <param name="connectionToCopy"></param>
    public Connection(Connection connectionToCopy)
    {
        // The start region is not copied. The copy shares the same target Region object and needs
        // its own StartRegion.
        TargetRegion = connectionToCopy.targetRegion;
        isOverWaterConnection = connectionToCopy.isOverWaterConnection;
    }

    public bool IsOverWaterConnection
    {
        get { return isOverWaterConnection; }
        private set { isOverWaterConnection = value; }
    }

    public Region TargetRegion
    {
        get { return targetRegion; }
        private set { targetRegion = value; }
    }

    public Region StartRegion
    {
        get { return startRegion; }
        set { startRegion = value; }
    }
}
