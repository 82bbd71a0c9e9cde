using UnityEngine;

// The props shown around a character while it is being constructed; CharacterModel destroys them.
public class ConstructionProps : MonoBehaviour
{
}
