/*
 * Forwards sword swing start and cut finish to the owning model, and plays the welding sound
 * attached to this transform.
 */
using UnityEngine;

public class UpperBodyAnimator : MonoBehaviour
{
    public CharacterModel OwnerModel;

    public void OnSwordCutFinished() {
        OwnerModel.OnSwordCutFinished();
    }

    public void OnSwordSwingStarted() {
        OwnerModel.OnSwordSwingStarted();
    }

    public void PlayWeldingSound() {
        Singleton<AudioManager>.Instance.PlayClipAtTransform(Singleton<AudioLibrary>.Instance.Welding,
            transform, 0f, false, 1f);
    }
}
