/*
 * At start, swaps itself for an instance of Prefab with its parent, position and rotation, lets
 * subclasses configure it, then destroys itself.
 */
using UnityEngine;

public class PrefabInstantiator : MonoBehaviour 
{
    public Transform Prefab;

    void Start()
    {
        Transform instance = Instantiate(Prefab);
        instance.SetParent(transform.parent);
        instance.position = transform.position;
        instance.eulerAngles = transform.eulerAngles;
        OnPrefabInstantiated(instance);
        Destroy(gameObject);
    }

    protected virtual void OnPrefabInstantiated(Transform instance)
    {

    }
}
