/*
 * Plays an impact sound through AudioManager at this object's transform when it collides with
 * something tagged Environment, preferring the clip array over the single clip when both are set.
 * The first such hit always plays; later hits within 0.33 units of where the last one happened
 * stay silent.
 */
using UnityEngine;

public class PlaySoundOnHitGround : MonoBehaviour
{
    AudioClipDefinition _audioClip;
    AudioClipDefinition[] _audioClips = null;
    Vector3 _positionOfLastCollision;
    bool _hasCollided = false;

    public void SetClip(AudioClipDefinition audioClipToPlay)
    {
        _audioClip = audioClipToPlay;
    }

    public void SetClip(AudioClipDefinition[] audioClipsToPlay)
    {
        _audioClips = audioClipsToPlay;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == Tags.Environment)
        {
            if (_hasCollided)
            {
                // The stored position moves even on silent hits, so a sliding object whose
                // contacts come 0.2 units apart stays silent for as long as it keeps sliding.
                if ((transform.position - _positionOfLastCollision).magnitude < 0.33f)
                {
                    _positionOfLastCollision = transform.position;
                    return;
                }
            }
            _positionOfLastCollision = transform.position;
            _hasCollided = true;
            if (_audioClips != null)
            {
                Singleton<AudioManager>.Instance.PlayClipAtTransform(_audioClips, transform);
            }
            else if (_audioClip != null)
            {
                Singleton<AudioManager>.Instance.PlayClipAtTransform(_audioClip, transform);
            }
        }
    }
}
