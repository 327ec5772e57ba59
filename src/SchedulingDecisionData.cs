/*
 * Records for one scheduling decision. SchedulingInfo holds a score where int.MinValue means "not
 * scored", and its three subclasses add an activity, a building or a relationship.
 * SchedulingDecisionData bundles one of each with the chosen ScheduleActivity, and its two reset
 * methods clear either just the inputs or everything.
 */
using UnityEngine;

public abstract class SchedulingInfo {
    public abstract SchedulingInfoType InfoType { get; }
    public abstract bool IsEmpty { get; }

    /// <summary>
    /// int.MinValue is the sentinel read by IsInvalid, so any real score, even a negative one,
    /// counts as valid.
    /// </summary>
    public int score = int.MinValue;

    protected SchedulingInfo() {
    }

    public bool IsInvalid {
        get { return score == int.MinValue; }
    }

    public void Reset() {
        this.score = int.MinValue;
    }

    /// <summary>
    /// Subclasses override this to also blank their own fields, calling base first so the score is
    /// reset too.
    /// </summary>
    public virtual void Clear() {
        Reset();
    }
}

public class ActivitySchedulingInfo : SchedulingInfo {
    public ScheduleActivityType activityType = ScheduleActivityType.Other;
    public string activityKey;
    public string associatedKey;

    public ActivitySchedulingInfo() {
    }

    public ActivitySchedulingInfo(ScheduleActivityType activityType, string activityKey) {
        this.activityType = activityType;
        this.activityKey = activityKey;
    }
    
    public override SchedulingInfoType InfoType {
        get { return SchedulingInfoType.Activity; }
    }

    public override bool IsEmpty {
        // Other is also the field's default, so an instance made with the parameterless
        // constructor stays empty until both a type other than Other and a non-empty key are set.
        get { return activityType == ScheduleActivityType.Other || string.IsNullOrEmpty(activityKey); }
    }
    
    public override void Clear() {
        base.Clear();
        this.activityType = ScheduleActivityType.Other;
        this.activityKey = string.Empty;
        this.associatedKey = string.Empty;
    }
}

public class LocationSchedulingInfo : SchedulingInfo {
    public Building building;

    public LocationSchedulingInfo() {
    }

    public override SchedulingInfoType InfoType {
        get { return SchedulingInfoType.Location; }
    }

    public override bool IsEmpty {
        // A building whose spreadsheetKey is null or empty counts as empty, the same as no
        // building at all.
        get { return building == null || string.IsNullOrEmpty(building.spreadsheetKey); }
    }

    public override void Clear() {
        base.Clear();
        this.building = null;
    }
}

public class PersonSchedulingInfo : SchedulingInfo {
    public CharacterRelationship relationship;

    public PersonSchedulingInfo() {
    }

    public override SchedulingInfoType InfoType {
        get { return SchedulingInfoType.Person; }
    }

    public override bool IsEmpty {
        get { return relationship == null; }
    }

    public override void Clear() {
        base.Clear();
        this.relationship = null;
    }
}

public class SchedulingDecisionData {
    public ActivitySchedulingInfo activityInfo;
    public PersonSchedulingInfo personInfo;
    public LocationSchedulingInfo locationInfo;

    public ScheduleActivity activity;

    public SchedulingDecisionData() {
    }

    public bool HasPlanningInfo {
        get { return activityInfo != null|| personInfo != null || locationInfo != null; }
    }

    /// <summary>
    /// Drops the three info objects but keeps the chosen activity; Reset below clears both.
    /// </summary>
    public void ResetPlanningInfo() {
        this.activityInfo = null;
        this.personInfo = null;
        this.locationInfo = null;
    }

    public void Reset() {
        ResetPlanningInfo();
        this.activity = null;
    }

}
