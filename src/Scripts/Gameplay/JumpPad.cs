/*
 * Launches any rigidbody carrying a FirstPersonMover that hits the pad, then plays its effect and
 * sound.
 */
using UnityEngine;

public class JumpPad : MonoBehaviour 
{
    public float VelocityMagnitude;
    public ParticleSystem RepulseVFX;
    public Transform LaunchDirecionOverride;

    void OnCollisionEnter(Collision collision)
    {
        if(collision.rigidbody != null)
        {
            FirstPersonMover firstPersonMover = collision.rigidbody.GetComponent<FirstPersonMover>();
            if (firstPersonMover != null)
            {
                Vector3 direction;
                // The override's up axis takes precedence, so the launch angle can differ from the
                // pad's own orientation.
                if(LaunchDirecionOverride != null)
                {
                    direction = LaunchDirecionOverride.up;
                }
                else
                {
                    direction = transform.up;
                }
                // An up of (0,1,0) with a magnitude of 12 passes (0,12,0).
                firstPersonMover.TriggerJump(direction * VelocityMagnitude);

                if(RepulseVFX != null)
                {
                    RepulseVFX.Play();
                }
                Singleton<AudioManager>.Instance.PlayClipAtPosition(Singleton<AudioLibrary>.Instance.JumpPadAcivate, transform.position);
            }
        }
    }
}
