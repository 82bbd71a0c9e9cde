/*
 * Component for the clone icon prefab, which CloneUI instantiates once per clone.
 */
using UnityEngine;

public class CloneUIIcon : MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }
}
