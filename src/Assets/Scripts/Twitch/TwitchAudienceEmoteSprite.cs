/*
 * Animates an emote sprite. It drifts at a constant velocity and grows linearly from StartScale to
 * TargetScale over TimeToScaleUp. It then swings back and forth between TargetScale and
 * TargetScale2 every WobbleTime until its pooled lifetime ends.
 */
using UnityEngine;

public class TwitchAudienceEmoteSprite : MonoBehaviour
{
    public Vector3 Speed;
    public float TargetScale;
    public float TargetScale2;
    public float StartScale;
    public float TimeToLive;
    public float TimeToScaleUp;
    public float WobbleTime;

    private float _startScaleTime;
    private float _startWobbleTime;
    private bool _isWobblingToFirst;

    public void StartAnimating() {
        GetComponent<DestroyPooledAfterWait>().StartCountdown(TimeToLive);
        transform.localScale = Vector3.one * StartScale;
        _startScaleTime = Time.time;
        _isWobblingToFirst = true;
    }

    public void OnSpriteLoaded(Sprite sprite) {
        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    private void Update()
    {
        transform.position += Speed*Time.deltaTime;

        if (Time.time < _startScaleTime + TimeToScaleUp) {
            // Growth is linear: with a start of 0, a target of 1 and 0.5 s of growth, the scale is
            // 0.5 at 0.25 s.
            transform.localScale = Vector3.one*(StartScale + (Time.time - _startScaleTime)/TimeToScaleUp
                                   *(TargetScale - StartScale));
        }
        else {
            // On a fresh sprite the wobble start is 0, so the first frame after growth flips the
            // flag to false. The first swing therefore starts at TargetScale, continuing from
            // where growth ended.
            if (Time.time > _startWobbleTime + WobbleTime) {
                _isWobblingToFirst = !_isWobblingToFirst;
                _startWobbleTime = Time.time;
            }

            if (_isWobblingToFirst) {
                float scale = TargetScale2 + (TargetScale - TargetScale2)*(Time.time - _startWobbleTime)/WobbleTime;
                transform.localScale = Vector3.one*scale;
            }
            else {
                float scale = TargetScale + (TargetScale2 - TargetScale)*(Time.time - _startWobbleTime)/WobbleTime;
                transform.localScale = Vector3.one*scale;
            }
        }
    }
}
