/*
 * Holds the rig of one character: its animators, body transforms, weapon parts and voxel volumes.
 * Animation calls go to the upper-body and legs animators and are skipped when one is missing.
 * Sword events are passed up to the owning FirstPersonMover. SetOwner must come before the sword
 * events and before CreateKickProbes, since both use the owner.
 */
using UnityEngine;
using PicaVoxel;

public class CharacterModel : MonoBehaviour 
{
    public Animator UpperAnimator;
    public Animator LegsAnimator;

    public Transform TorsoTransform;
    public Transform SpineTransform;
	public Transform LegsTransform;
    public Transform FloorCollider;
    public Transform LowerLegRight;
    public Transform LowerLegLeft;

    public Color PatternColor;

    public Transform SwordTransform;
    public SwordHitArea SwordHitArea;
    public Transform BowTransform;
    public Transform ArrowHolder;
    public JetpackVFX JetpackVFX;

    public ConstructionProps ConstructionProps;

    private FirstPersonMover _owner;

    private KickTriggerProbe _kickProbeRight;
    private KickTriggerProbe _kickProbeLeft;

    public void SetOwner(FirstPersonMover owner)
    {
        _owner = owner;
        SwordHitArea.Owner = owner;
    }

    public void OnSwordCutFinished()
    {
        _owner.OnSwordCutFinished();
    }

    public void OnSwordSwingStarted()
    {
        _owner.OnSwordSwingStarted();
    }

    /// <summary>
    /// Playing on layer 0 at normalized time 0 restarts the state from its first frame, even if it
    /// is already playing.
    /// </summary>
    public void PlayUpper(string animationName)
    {
        if (UpperAnimator != null)
        {
            UpperAnimator.Play(animationName, 0, 0);
        }
    }

    public void PlayLegs(string animationName)
    {
        if (LegsAnimator != null)
        {
            LegsAnimator.Play(animationName, 0, 0);
        }
    }

    public void SetUpperBool(string property, bool value)
    {
        if (UpperAnimator != null)
        {
            UpperAnimator.SetBool(property, value);
        }
    }

    public void SetUpperFloat(string property, float value)
    {
        if (UpperAnimator != null)
        {
            UpperAnimator.SetFloat(property, value);
        }
    }

    public void SetLegsBool(string property, bool value)
    {
        if (LegsAnimator != null)
        {
            LegsAnimator.SetBool(property, value);
        }
    }

    public Vector3 GetCenterOfChestPosition()
    {
        // The chest point sits 0.2 units above the torso transform.
        Vector3 result = TorsoTransform.position;
        result.y += 0.2f;
        return result;
    }

    public void DestroyConstructionProps()
    { 
        if (ConstructionProps != null)
        {
            Destroy(ConstructionProps.gameObject);
        }
    }

    /// <summary>
    /// Replaces PatternColor with newColor in every child voxel volume. PatternColor itself is not
    /// changed, so a second call still looks for the original colour.
    /// </summary>
    public void OverridePatternColor(Color newColor)
    {
        Volume[] volumes = transform.GetComponentsInChildren<Volume>();
        for (int i = 0; i < volumes.Length; i++)
        {
            ReplaceVoxelColor.ReplaceColors(volumes[i], PatternColor, newColor);
        }
    }

    /// <summary>
    /// Turns every child volume's collider into a solid convex mesh collider.
    /// </summary>
    public void MakeAllCollidersNonTriggers()
    { 
        Volume[] volumes = transform.GetComponentsInChildren<Volume>();
        for (int i = 0; i < volumes.Length; i++)
        {
            volumes[i].CollisionTrigger = false;
            volumes[i].ChangeCollisionMode(CollisionMode.MeshColliderConvex);
        }
    }

    /// <summary>
    /// Each probe is parented with worldPositionStays false, so its prefab's local offset applies
    /// relative to the lower leg. Each starts disabled until SetRightLegKickProbeEnabled or
    /// SetLeftLegKickProbeEnabled turns it on.
    /// </summary>
    public void CreateKickProbes()
    {
        _kickProbeRight = Instantiate(Singleton<EnemyFactory>.Instance.KickTriggerProbePrefab);
        _kickProbeRight.transform.SetParent(LowerLegRight, false);
        _kickProbeRight.Initialize(_owner);
        _kickProbeRight.gameObject.SetActive(false);

        _kickProbeLeft = Instantiate(Singleton<EnemyFactory>.Instance.KickTriggerProbePrefab);
        _kickProbeLeft.transform.SetParent(LowerLegLeft, false);
        _kickProbeLeft.Initialize(_owner);
        _kickProbeLeft.gameObject.SetActive(false);
    }

    /// <summary>
    /// No-op before CreateKickProbes has run; the left-leg setter below behaves the same.
    /// </summary>
    public void SetRightLegKickProbeEnabled(bool value)
    {
        if (_kickProbeRight != null)
        {
            _kickProbeRight.gameObject.SetActive(value);
        }
    }

    public void SetLeftLegKickProbeEnabled(bool value)
    {
        if (_kickProbeLeft != null)
        {
            _kickProbeLeft.gameObject.SetActive(value);
        }
    }
}
