/// <summary>
/// Parts of a mech's body; None, the first value, is the enum's default.
/// </summary>
public enum MechBodyPartType
{
    None,
    Head,
    Torso,
    Spine,
    LeftArm,
    RightArm,
    LeftLeg,
    RightLeg,
    PowerCrystal
}
