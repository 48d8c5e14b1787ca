/*
 * Holds the target and source regions and extra parameters for one move. When serialized, the
 * regions are stored as FullRegionID values. After deserialization the IDs are resolved lazily
 * against the current GameState board on first access, and the result is cached.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;

[Serializable]
public class ActionData: ISerializable {

    public int TargetId = -1;
    public bool Decision;

    private Region targetRegion;
    private Region sourceRegion;

    /// <summary>
    /// Both IDs start as InvalidID, so an object built in code never resolves regions from IDs.
    /// </summary>
    private FullRegionID fullTargetRegionID = FullRegionID.InvalidID;
    private FullRegionID fullSourceRegionID = FullRegionID.InvalidID;

    /// <summary>
    /// The deserialization constructor restores only the IDs. The region fields stay null until the
    /// getters look them up.
    /// </summary>
    public ActionData(SerializationInfo info, StreamingContext context) {
        TargetId = (int)info.GetValue("TargetId", typeof(int));
        Decision = (bool)info.GetValue("Decision", typeof(bool));
        fullTargetRegionID = (FullRegionID)info.GetValue("TargetRegionID", typeof(FullRegionID));
        fullSourceRegionID = (FullRegionID)info.GetValue("SourceRegionID", typeof(FullRegionID));
    }

    public ActionData(Region target) {
        this.TargetRegion = target;
        this.SourceRegion = null;
        this.TargetId = -1;
    }

    public ActionData(Region target, Region source, int targetId, bool decision = false) {
        this.TargetRegion = target;
        this.SourceRegion = source;
        this.TargetId = targetId;
        this.Decision = decision;
    }

    /// <summary>
    /// A null argument leaves the defaults: TargetId -1, no regions and invalid IDs.
    /// </summary>
    public ActionData(ActionData actionData) {
        if (actionData != null) {
            this.TargetRegion = actionData.TargetRegion;
            this.SourceRegion = actionData.SourceRegion;
            this.TargetId = actionData.TargetId;
            this.Decision = actionData.Decision;
            this.fullTargetRegionID = actionData.fullTargetRegionID;
            this.fullSourceRegionID = actionData.fullSourceRegionID;
        }
    }

    /// <summary>
    /// While the field is null and the ID is valid, each read tries the lookup again, so a region
    /// can appear once a game state exists. A null set also clears the ID, so an old region is not
    /// brought back. A non-null set leaves the ID alone; GetObjectData refreshes it.
    /// </summary>
    public Region TargetRegion {
        get {
            if (targetRegion == null) {
                targetRegion = getRegionIfAvailable(fullTargetRegionID);
            }
            return targetRegion;
        }
        set {
            this.targetRegion = value;
            if (targetRegion == null) {
                fullTargetRegionID = FullRegionID.InvalidID;
            }
        }
    }
    public Region SourceRegion {
        get {
            if (sourceRegion == null) {
                sourceRegion = getRegionIfAvailable(fullSourceRegionID);
            }
            return sourceRegion;
        }
        set {
            this.sourceRegion = value;
            if (sourceRegion == null) {
                fullSourceRegionID = FullRegionID.InvalidID;
            }
        }
    }

    /// <summary>
    /// Recomputes the IDs from the current regions before writing them, so the stored IDs match
    /// regions set after construction.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context) {
        info.AddValue("TargetId", TargetId, typeof(int));
        info.AddValue("Decision", Decision, typeof(bool));
        if (TargetRegion != null) {
            fullTargetRegionID = TargetRegion.GetFullRegionID();
        }
        if (SourceRegion != null) {
            fullSourceRegionID = SourceRegion.GetFullRegionID();
        }
        info.AddValue("TargetRegionID", fullTargetRegionID,typeof(FullRegionID));
        info.AddValue("SourceRegionID", fullSourceRegionID,typeof(FullRegionID));
    }

    /// <summary>
    /// Returns null when the ID is invalid or there is no current game state.
    /// </summary>
    private static Region getRegionIfAvailable(FullRegionID regionID) {
        Region region = null;
        if (regionID != FullRegionID.InvalidID) {
            GameState gs = GameState.GameStateInstance;
            if (gs != null) {
                region = gs.Board.GetRegion(regionID);
            }
        }
        return region;
    }
}
