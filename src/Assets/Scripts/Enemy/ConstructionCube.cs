using UnityEngine;

// A summon walker's construction cube: it waits at the walker's idle point, then flies to the construction site and
// spawns the voxels it carries there. It is pooled, and goes back to its pool once its voxels are spawned.
public class ConstructionCube : MonoBehaviour
{
    public float Acceleration;

    private bool _isIdle;
    private float _accelerationMultiplier = 1f;
    private float _speed;
    private Vector3 _flyTarget;
    private VoxelVolumeConstructor _constructor;
    private int _voxelCount;

    // Waits where it is, moving along with the idle point
    public void EnterIdleMode(Transform idlePoint)
    {
        transform.SetParent(idlePoint, true);
        gameObject.SetActive(true);
        _isIdle = true;
    }

    public bool IsIdle()
    {
        return _isIdle;
    }

    public void SetAccelerationMultiplier(float m)
    {
        _accelerationMultiplier = m;
    }

    public void FlyToPositionAndSpawnVoxels(Vector3 target, VoxelVolumeConstructor constructor, int voxelCount)
    {
        gameObject.SetActive(true);
        _isIdle = false;
        _speed = 0f;
        _flyTarget = target;
        _constructor = constructor;
        _voxelCount = voxelCount;
    }

    private void Update()
    {
        if (_isIdle)
        {
            return;
        }

        _speed += Acceleration * _accelerationMultiplier * Time.deltaTime;

        Vector3 toTarget = _flyTarget - transform.position;
        float moveDistance = _speed * Time.deltaTime;

        if (moveDistance < toTarget.magnitude)
        {
            transform.position += toTarget.normalized * moveDistance;
            return;
        }

        transform.position = _flyTarget;
        _constructor.SpawnVoxels(_voxelCount);
        GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject);
    }
}
