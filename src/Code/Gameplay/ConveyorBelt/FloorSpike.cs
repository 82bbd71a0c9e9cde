/*
 * Plays one stab. StabUp snaps the spike to MinY and sets an upward velocity, Update reverses it
 * at MaxY, and the spike is hidden once it drops below MinY. The sign of _travelSpeed.y selects
 * the phase.
 */
using UnityEngine;

public class FloorSpike : MonoBehaviour
{
    public float MinY;
    public float MaxY;
    public float UpTime;
    public float DownTime;

    private Vector3 _travelSpeed;
    private bool _goingUp;

    public void StabUp()
    {
        gameObject.SetActive(true);
        transform.localPosition = new Vector3(transform.localPosition.x, MinY, transform.localPosition.z);

        // The speed is chosen so the rise takes UpTime seconds; MinY 0, MaxY 1 and UpTime 0.25
        // give 4 units per second.
        _travelSpeed = new Vector3(0.0f, (MaxY - MinY) / UpTime, 0.0f);
        GetComponent<BladeCutArea>().SetSwordCuttingEnabled(true);
    }

    void Update()
    {
        transform.localPosition += _travelSpeed * Time.deltaTime;

        if (_travelSpeed.y > 0.0f)
        {
            if (transform.localPosition.y > MaxY)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, MaxY, transform.localPosition.z);
                // Cutting is live only while the spike rises.
                _travelSpeed = new Vector3(0.0f, (MinY - MaxY) / DownTime, 0.0f);
                GetComponent<BladeCutArea>().SetSwordCuttingEnabled(false);
            }
        }
        else if (_travelSpeed.y < 0.0f)
        {
            if (transform.localPosition.y < MinY)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
