using UnityEngine;

// Mouth and Head are pivots whose rest rotation is the identity.
public class CommentatorAnimator : ISpeechAnimator
{
    public Transform Mouth;
    public float MouthOpenAngle;
    public Transform Head;

    private bool _isLookAtPlayerEnabled = true;

    public override void PlaySpeechAnimation(float duration)
    {
        // The mouth follows SetIntensity; the commentator has no other talking animation.
    }

    public override void SetIntensity(float intensity)
    {
        // Intensity 0 closes the mouth; intensity 1 opens it to MouthOpenAngle about x, so 0.5
        // with an angle of 30 gives 15.
        Mouth.localEulerAngles = new Vector3(intensity * MouthOpenAngle, 0f, 0f);
    }

    public void SetLookAtPlayerEnabled(bool isEnabled)
    {
        _isLookAtPlayerEnabled = isEnabled;
    }

    private void Update()
    {
        Transform player = Singleton<CharacterTracker>.Instance.GetPlayerTransform();
        if (_isLookAtPlayerEnabled && player != null)
        {
            Head.LookAt(player);
        }
        else
        {
            // With looking off, or with no player, the head returns to rest every frame.
            Head.localRotation = Quaternion.identity;
        }
    }
}
