using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class AudienceSectionAnimated : MonoBehaviour
{
    public List<Transform> AudienceMembers;

    /// <summary>
    /// Indexes into AudienceMembers of the members in use; one index can appear twice when every
    /// member was already busy.
    /// </summary>
    private List<int> _animatedIndexes;
    private AudienceSectionStatic _staticSectionReplaced;

    private void Awake()
    {
        _animatedIndexes = new List<int>();
    }

    public void SetStaticSectionReplaced(AudienceSectionStatic sectionReplaced)
    {
        _staticSectionReplaced = sectionReplaced;
    }

    public bool IsAnyoneAnimated()
    {
        return _animatedIndexes.Count > 0;
    }

    public bool CanCheer()
    {
        return _animatedIndexes.Count < AudienceMembers.Count;
    }

    public void StartCheering(float cheerTime, int numBits, string username, string message)
    {
        Transform audienceMember = claimAudienceMemberAvailableForAnimation();

        Transform cheerAnimatorTransform = Singleton<AudienceRoot>.Instance.AudienceCheerAnimatorPool.InstantiateNewObject(false);
        AudienceCheerAnimator cheerAnimator = cheerAnimatorTransform.GetComponent<AudienceCheerAnimator>();

        // Aligning the animator to the member first lets the member be reparented under it without
        // moving.
        cheerAnimator.transform.position = audienceMember.transform.position;
        cheerAnimator.transform.rotation = audienceMember.transform.rotation;
        cheerAnimator.transform.localScale = audienceMember.transform.localScale;

        cheerAnimator.AnimateCheering(audienceMember, this, cheerTime, numBits, username, message);
    }

    public void SpawnEnemy(Character enemyPrefab, Vector3 spawnPosition, string userName)
    {
        Transform audienceMember = claimAudienceMemberAvailableForAnimation();

        Transform spawnEnemyAnimatorTransform = Singleton<AudienceRoot>.Instance.AudienceSpawnEnemyAnimatorPool.InstantiateNewObject(false);
        AudienceSpawnEnemyAnimator spawnEnemyAnimator = spawnEnemyAnimatorTransform.GetComponent<AudienceSpawnEnemyAnimator>();

        spawnEnemyAnimator.transform.position = audienceMember.transform.position;
        spawnEnemyAnimator.transform.rotation = audienceMember.transform.rotation;
        spawnEnemyAnimator.transform.localScale = audienceMember.transform.localScale;

        spawnEnemyAnimator.StartFlyingToEnemySpawnPoint(audienceMember, this, enemyPrefab, spawnPosition, userName);
    }

    private Transform claimAudienceMemberAvailableForAnimation()
    {
        List<Transform> availableMembers = new List<Transform>();

        for (int i = 0; i < AudienceMembers.Count; i++)
        {
            if (!_animatedIndexes.Contains(i))
            {
                availableMembers.Add(AudienceMembers[i]);
            }
        }

        // With indexes 0 and 2 of three members claimed, only member 1 is offered; when all are
        // busy, any member can be claimed again.
        if (availableMembers.Count == 0)
        {
            availableMembers.AddRange(AudienceMembers);
        }

        Transform result = availableMembers[Random.Range(0, availableMembers.Count)];
        int index = AudienceMembers.IndexOf(result);
        _animatedIndexes.Add(index);
        return result;
    }

    public void OnAudienceAnimationFinished(Transform animatedAudienceMember)
    {
        int index = AudienceMembers.IndexOf(animatedAudienceMember);
        // List.Remove drops a single occurrence, so a member claimed twice needs two finish calls
        // before the section can be released.
        _animatedIndexes.Remove(index);

        if (!IsAnyoneAnimated())
        {
            // The section goes back to the pool before the static section is shown again.
            GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(this.gameObject, true);
            _staticSectionReplaced.onAnimatedSectionDestroyed();
        }
    }
}
