/*
 * Jitters this object's local position and rotation every frame by a shake amount. That amount is
 * a constant part plus a temporary part that fades out linearly. ShakeCamera starts a temporary
 * shake and replaces any running one, and SetConstantShakeAmount sets the lasting part.
 */
using UnityEngine;

public class CameraShaker : Singleton<CameraShaker>
{
    private float _constantShakeAmount;

    private float _temporaryShakeAmount;
    private float _temporaryShakeStartTime;
    private float _temporaryShakeDuration;

	public void SetConstantShakeAmount(float constantShakeAmount)
    {
        _constantShakeAmount = constantShakeAmount;
        transform.localPosition = Vector3.zero;
    }

    private void Update()
    {
        float shakeAmount = _constantShakeAmount;

        // Real time is used, so the fade keeps its length while the time scale is lowered.
        // Example: amount 0.15 and duration 0.3 add 0.075 half way through. A duration of 0 never
        // enters this branch, so there is no division by zero.
        if (Time.realtimeSinceStartup < _temporaryShakeStartTime + _temporaryShakeDuration)
        {
            float shakePercentage = (Time.realtimeSinceStartup - _temporaryShakeStartTime) / _temporaryShakeDuration;
            shakeAmount += _temporaryShakeAmount * (1f - shakePercentage);
        }

        if (shakeAmount > 0)
        {
            transform.localPosition = new Vector3(UnityEngine.Random.Range(-shakeAmount, shakeAmount),
                                        UnityEngine.Random.Range(-shakeAmount, shakeAmount),
                                            0f * UnityEngine.Random.Range(-shakeAmount, shakeAmount));

            // The rotation range in degrees is five times the position range, so a shake of 0.15
            // gives ±0.75.
            float shakeRot = shakeAmount * 5f;
            transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(-shakeRot, shakeRot),
                                                     UnityEngine.Random.Range(-shakeRot, shakeRot),
                                                     UnityEngine.Random.Range(-shakeRot, shakeRot));
        }
        else
        {
            // Any total of zero or less puts the transform back at rest.
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
        }
    }

    public void ShakeCamera(float amount, float duration)
    {
        _temporaryShakeStartTime = Time.realtimeSinceStartup;
        _temporaryShakeAmount = amount;
        _temporaryShakeDuration = duration;
    }

    private void onShakeScreenComplete()
    {
        transform.localPosition = Vector3.zero;
    }
}
