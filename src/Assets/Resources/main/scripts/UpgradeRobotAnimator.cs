/*
 * Relays its public calls to the linked UpgradeStation, which moves the camera and releases the
 * player. Also plays the welding clip placed at this object's transform.
 */
using UnityEngine;

public class UpgradeRobotAnimator : MonoBehaviour
{
    //-----------------------------------------------------------------------------
    // Inspector
    //-----------------------------------------------------------------------------
    public UpgradeStation UpgradeStation;

    //-----------------------------------------------------------------------------
    // Public Methods
    //-----------------------------------------------------------------------------
    public void ReparentPlayerCamera()
    {
        // Starts the camera move whose completion opens the upgrade UI.
        UpgradeStation.ReparentPlayerCamera();
    }

    public void StartWelding()
    {
        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.Welding, transform);
    }

    public void StopWelding()
    {
    }

    public void ReleasePlayerAfterUpgrade()
    {
        UpgradeStation.ReleasePlayerAfterUpgrade();
    }

    public void ReleasePlayerAfterClone()
    {
        UpgradeStation.ReleasePlayerAfterClone();
    }
}
