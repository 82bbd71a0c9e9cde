/*
 * Shows a viewer's name on a label that follows its character. The label returns itself to its
 * pool once the character is destroyed or dead.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyNameTag : MonoBehaviour
{
    public Text NameText;
    private Character _character;

    public void Initialize(Character character, string userName) {
        _character = character;
        GetComponent<FollowWorldTransform>().TargetTransform = _character.transform;
        NameText.text = userName;
    }

    private void Update()
    {
		// The null check also catches a destroyed character, because destroyed Unity objects
		// compare equal to null.
		if (_character == null || !_character.IsAlive())
		{
			GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(gameObject);
		}
	}
}
