using UnityEngine;

// A weapon held by a character model. Dropped, its model (the children) falls off as a piece of garbage.
public class WeaponModel : MonoBehaviour
{
    public WeaponType WeaponType;

    private bool _isDropped;

    public bool IsWeaponDropped()
    {
        return _isDropped;
    }

    public void DropWeapon()
    {
        _isDropped = true;

        // A weapon that isn't held has nothing to drop
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        GameObject droppedWeapon = new GameObject("Dropped" + WeaponType);
        droppedWeapon.transform.SetParent(Singleton<LevelSpecificWorldRoot>.Instance.transform, false);
        droppedWeapon.transform.position = transform.position;
        droppedWeapon.transform.rotation = transform.rotation;
        droppedWeapon.AddComponent<Rigidbody>();

        GarbageTarget garbageTarget = droppedWeapon.AddComponent<GarbageTarget>();
        garbageTarget.State = GarbageState.ReadyToCollect;
        garbageTarget.SortingWeaponType = WeaponType;

        while (transform.childCount > 0)
        {
            transform.GetChild(0).SetParent(droppedWeapon.transform, true);
        }
    }
}
