/*
 * Flies a borrowed audience member to an arena point to spawn a viewer's enemy.
 * StartFlyingToEnemySpawnPoint parents the member under Container and tweens this object there. On
 * arrival, a timed coroutine spawns the enemy and its name tag. A return tween then ends in
 * onMoveBackFinished, which gives the member back to its section, and Update returns the object to
 * its pool 0.25 s later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudienceSpawnEnemyAnimator : MonoBehaviour
{
    public ITweenHash MoveToSpawnPositionHash;
    public ITweenHash MoveBackHash;
    public ITweenHash RotateBackHash;
    public Transform Container;
    public float SpawnWaitAfterInstantiateTime;
    public float SpawnInstantiationTime;

    private AudienceSectionAnimated _ownerSection;
    private Transform _audienceMember;

    private Vector3 _originalPosition;
    private Vector3 _originalRotation;
    private Vector3 _originalScale;

    private Vector3 _targetSpawnPosition;
    private Character _enemyPrefab;
    private string _userName;

    /// <summary>
    /// Starts at -1 so Update does nothing until the return trip has finished.
    /// </summary>
    private float _timeToDestroy = -1.0f;

    public void StartFlyingToEnemySpawnPoint(Transform audienceMember, AudienceSectionAnimated audienceSectionAnimated, Character enemyPrefab, Vector3 spawnPosition, string userName)
    {
        _ownerSection = audienceSectionAnimated;
        _audienceMember = audienceMember;

        _enemyPrefab = enemyPrefab;
        _targetSpawnPosition = spawnPosition;
        _userName = userName;

        _originalPosition = _audienceMember.position;
        _originalRotation = _audienceMember.localEulerAngles;
        _originalScale = _audienceMember.localScale;

        _audienceMember.transform.SetParent(Container, true);

        // Faces the target before the flight; the return trip likewise faces the original position
        // first.
        transform.LookAt(spawnPosition);
        GetComponent<ITweenMover>().MoveTo(spawnPosition, MoveToSpawnPositionHash, onMoveToSpawnPositionFinished);
        GetComponent<Animator>().Play("Flying", 0, 0.0f);
    }

    private void onMoveToSpawnPositionFinished()
    {
        GetComponent<Animator>().Play("Spawn", 0, 0.0f);
        StartCoroutine(StartSpawnSequence());
    }

    private IEnumerator StartSpawnSequence()
    {
        yield return new WaitForSeconds(SpawnInstantiationTime);

        Transform playerTransform = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
        Transform enemyTransform = Singleton<EnemyFactory>.Instance.SpawnEnemy(_enemyPrefab.transform, _targetSpawnPosition, playerTransform.position);

        AIController aiController = enemyTransform.GetComponent<AIController>();   
        
        if(aiController != null)
        {
            // The AI is switched on only when the lift target is the Arena; otherwise the enemy
            // still exists but its controller stays disabled.
            aiController.enabled = false;

            if(Singleton<ArenaLiftManager>.Instance.GetLiftTarget() == ArenaLiftPosition.Arena)
            {
                aiController.enabled = true;
            }
        }

        Transform enemyNameTagTransform = Singleton<TwitchEnemySpawnManager>.Instance.TwitchEnemyNameTagPool.InstantiateNewObject(false);
        // Placed under the game UI root with its local transform kept, then bound to the new
        // character and the viewer's name.
        enemyNameTagTransform.SetParent(Singleton<GameUIRoot>.Instance.transform, false);
        enemyNameTagTransform.GetComponent<EnemyNameTag>().Initialize(enemyTransform.GetComponent<Character>(), _userName);

        Singleton<TwitchEnemySpawnManager>.Instance.OnSpawnedEnemyFromAudience();

        yield return new WaitForSeconds(SpawnWaitAfterInstantiateTime);

        transform.LookAt(_originalPosition);
        GetComponent<ITweenMover>().MoveTo(_originalPosition, MoveBackHash, onMoveBackFinished);
        // The rotation tween has no callback, so only the move tween's finish ends the sequence.
        GetComponent<ITweenMover>().RotateTo(_originalRotation, RotateBackHash, null);
    }

    private void onMoveBackFinished()
    {
        // The member is reparented before this object's transform is reset, so the member keeps
        // its world pose.
        _audienceMember.transform.SetParent(_ownerSection.transform, true);

        // Restores this object to the pose captured from the member at the start.
        transform.position = _originalPosition;
        transform.localEulerAngles = _originalRotation;
        transform.localScale = _originalScale;

        _ownerSection.OnAudienceAnimationFinished(_audienceMember);

        GetComponent<Animator>().Play("Idle", 0, 0.0f);

        _timeToDestroy = Time.time + 0.25f;
    }

    private void Update()
    {
        if (_timeToDestroy > 0.0f && Time.time > _timeToDestroy)
        {
            _timeToDestroy = -1.0f;
            GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(this.gameObject, true);
        }
    }
}
