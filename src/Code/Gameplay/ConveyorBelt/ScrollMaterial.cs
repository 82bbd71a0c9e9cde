using UnityEngine;

// Scrolls the texture of its renderer's material, e.g. the surface of a conveyor belt.
public class ScrollMaterial : MonoBehaviour
{
    public Vector2 ScrollSpeed;

    private float _speedMultiplier = 1f;
    private Vector2 _offset;

    public void SetSpeedMultiplier(float speedMultiplier)
    {
        _speedMultiplier = speedMultiplier;
    }

    private void Update()
    {
        _offset += ScrollSpeed * (_speedMultiplier * Time.deltaTime);
        // material gives this renderer its own copy, so other renderers sharing the material don't
        // scroll. The offset grows without bound.
        GetComponent<Renderer>().material.mainTextureOffset = _offset;
    }
}
