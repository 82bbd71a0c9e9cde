/*
 * Turns a body part into an explosive charge. The first damage event on the attached MechBodyPart,
 * or an explicit Explode call, spawns the explosion effect and sound, hides the listed parts and
 * blasts voxels out of other parts. The owner is killed only if every component in
 * OthersRequiredToKill has already exploded, so several charges can form a kill condition
 * together. Each instance acts once.
 */
using UnityEngine;
using System.Collections.Generic;
using PicaVoxel;

public class ExplodeWhenCut : MonoBehaviour
{
    public Transform ExplosionVFXPrefab;
    public Transform ExplosionSpawnPoint;
    public Character OwnerCharacter;
    public float ExplosionRadius;
    public float KillingExplosionRadius = -1;
    public MechBodyPart[] BodyPartsToExplode;
    public MechBodyPart[] BodyPartsToHide;
    public ExplodeWhenCut[] OthersRequiredToKill;

    private bool _isExploded;

    private void Start()
    {
        var mechBodyPart = GetComponent<MechBodyPart>();

        mechBodyPart.BodyPartDamaged += onBodyPartDamaged;
    }

    /// <summary>
    /// Lets other code, such as MortarWalker when it loses a power crystal, run the same path as a
    /// damage event.
    /// </summary>
    public void Explode(int attackID, Vector3 impactDirection, Character damageOrigin)
    {
        onBodyPartDamaged(attackID, impactDirection, damageOrigin);
    }

    public bool IsExploded()
    {
        return _isExploded;
    }

    private void onBodyPartDamaged(int attackID, Vector3 impactDirection, Character damageOrigin)
    {
        // After the first explosion, further damage or Explode calls do nothing.
        if(_isExploded)
        {
            return;
        }

        _isExploded = true;

        var mechBodyPart = GetComponent<MechBodyPart>();
        mechBodyPart.BodyPartDamaged -= onBodyPartDamaged;

        // With an empty OthersRequiredToKill this stays true, so the first explosion kills the
        // owner. This instance's flag is already set at this point, so if two charges list each
        // other, the one that explodes second kills.
        bool othersExploded = true;

        for (int i = 0; i < OthersRequiredToKill.Length; i++)
        {
            if (!OthersRequiredToKill[i].IsExploded())
            {
                othersExploded = false;
            }
        }

        if (othersExploded)
        {
            OwnerCharacter.Kill(damageOrigin);
        }

        var explosionVFX = Instantiate(ExplosionVFXPrefab);
        explosionVFX.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, true);
        explosionVFX.position = ExplosionSpawnPoint.position;
        Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.MortarWalkerExplosion, ExplosionSpawnPoint.position);

        for (int i = 0; i < BodyPartsToHide.Length; i++)
        {
            BodyPartsToHide[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < BodyPartsToExplode.Length; i++)
        {
            // The killing radius is used only when it is positive and this explosion kills. For
            // example, with 3 against 1.5 a killing blast uses 3. The default of -1 always falls
            // back to ExplosionRadius.
            float radius = KillingExplosionRadius > 0 && othersExploded ? KillingExplosionRadius : ExplosionRadius;

            // Removes voxels within the radius around the effect's position. Their array positions
            // are passed on so the part can split off pieces that are no longer connected.
            Batch explosionResult = BodyPartsToExplode[i].GetComponent<PicaVoxel.Volume>().Explode(explosionVFX.position, radius, 0, Exploder.ExplodeValueFilterOperation.GreaterThanOrEqualTo);
            List<PicaVoxelPoint> explodedPoints = new List<PicaVoxelPoint>();

            for (int r = 0; r < explosionResult.Voxels.Count; r++)
            {
                explodedPoints.Add(explosionResult.Voxels[r].ArrayPosition);
            }

            BodyPartsToExplode[i].DisconnectSegmentsAfterCut(explodedPoints, attackID, impactDirection, true, damageOrigin);
        }
    }
}
