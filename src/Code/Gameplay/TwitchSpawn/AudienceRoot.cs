/*
 * Entry point for audience reactions: picks a random section from a random row, swaps that section
 * for its animated version and passes the cheer or enemy spawn to it.
 */
using UnityEngine;

public class AudienceRoot : Singleton<AudienceRoot>
{
    public AudienceRow[] AudienceRows;

    public PooledPrefab AudienceCheerAnimatorPool;
    public PooledPrefab AudienceAnimatedSectionPool;
    public PooledPrefab AudienceSpawnEnemyAnimatorPool;

    public AudienceSectionStatic GetRandomAudienceSection()
    {
        // Integer Random.Range excludes its upper bound, so every row index is valid; at least one
        // row is needed.
        AudienceRow row = AudienceRows[Random.Range(0, AudienceRows.Length)];
        return row.GetRandomSection();
    }

    public void MakeRandomAudienceMemberCheer(float cheerTime, int numBits, string username, string message)
    {
        AudienceSectionStatic staticSection = GetRandomAudienceSection();
        // A section that is already animated is reused, so several reactions can share one
        // section.
        AudienceSectionAnimated animatedSection = staticSection.ReplaceByAnimatedVersion();

        animatedSection.StartCheering(cheerTime, numBits, username, message);
    }

    public void MakeRandomAudienceMemberSpawnEnemy(Character enemyPrefab, Vector3 spawnPosition, string userName)
    {
        AudienceSectionStatic staticSection = GetRandomAudienceSection();
        AudienceSectionAnimated animatedSection = staticSection.ReplaceByAnimatedVersion();

        animatedSection.SpawnEnemy(enemyPrefab, spawnPosition, userName);
    }
}
