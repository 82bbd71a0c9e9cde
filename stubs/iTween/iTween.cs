// Small replacement for the iTween asset: MoveTo and ScaleTo run over time on the frame loop, through a component
// added to the target, as iTween does.
using UnityEngine;

public class iTween : MonoBehaviour
{
    private bool _isScale;
    private Vector3 _from;
    private Vector3 _to;
    private float _duration;
    private float _elapsed;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        start(target, position, time, false);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        start(target, scale, time, true);
    }

    private static void start(GameObject target, Vector3 to, float time, bool isScale)
    {
        var tween = target.AddComponent<iTween>();
        tween._isScale = isScale;
        tween._from = isScale ? target.transform.localScale : target.transform.position;
        tween._to = to;
        tween._duration = time;
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        float t = _duration > 0f ? _elapsed / _duration : 1f;
        // Moves linearly here; iTween itself eases by default, with easeOutExpo.
        Vector3 value = Vector3.Lerp(_from, _to, t);
        if (_isScale)
        {
            transform.localScale = value;
        }
        else
        {
            transform.position = value;
        }
        if (t >= 1f)
        {
            Destroy(this);
        }
    }
}
