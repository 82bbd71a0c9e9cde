/*
 * Passes one speed multiplier to the move area and to every scrolling material, so the belt's
 * motion and its visuals change together.
 */
using UnityEngine;

public class ConveyorBelt : MonoBehaviour
{
    public ConveyorMoveArea MoveArea;
    public ScrollMaterial[] ScrollMaterials;

    public void SetSpeedMultiplier(float speedMultiplier)
    {
        MoveArea.SetSpeedMultiplier(speedMultiplier);

        for (int i = 0; i < ScrollMaterials.Length; i++)
        {
            ScrollMaterials[i].SetSpeedMultiplier(speedMultiplier);
        }
    }
}
