/*
 * Forwards leg events to the owning character model. It plays a robot footstep sound at the
 * model's position and switches each leg's kick probe on or off.
 */
using UnityEngine;

public class MechLegsAnimator : MonoBehaviour
{
    public CharacterModel OwnerModel;

    /// <summary>
    /// Plays at the model's transform rather than this object's, so the sound's position follows
    /// the model root.
    /// </summary>
    public void OnFootDown() {
        Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.FootstepRobot, OwnerModel.transform.position, 0f, false, 1f);
    }

    public void EnableRightLegKickProbe()
    {
        OwnerModel.SetRightLegKickProbeEnabled(true);
    }

    public void DisableRightLegKickProbe()
    {
        OwnerModel.SetRightLegKickProbeEnabled(false);
    }

    public void EnableLeftLegKickProbe()
    {
        OwnerModel.SetLeftLegKickProbeEnabled(true);
    }

    public void DisableLeftLegKickProbe()
    {
        OwnerModel.SetLeftLegKickProbeEnabled(false);
    }
}
