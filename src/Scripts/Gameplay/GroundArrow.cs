/*
 * Swaps the arrow renderer's shared material between an active and an inactive look.
 */
using UnityEngine;

public class GroundArrow : MonoBehaviour
{
    public Material ActiveMaterial;
    public Material NotActiveMaterial;
    public Renderer ArrowRenderer;

    public void SetActiveMaterial(bool isActive)
    {
        ArrowRenderer.sharedMaterial = isActive ? ActiveMaterial : NotActiveMaterial;
    }
}
