/*
 * Toggles whether the battle cruiser object is active; Initialize starts it hidden.
 */
using UnityEngine;

public class EmperorArrivalManager : Singleton<EmperorArrivalManager>
{
    public GameObject BattleCruiser;

    public void Initialize()
    {
        SetBattleCruiserVisible(false);
    }

    public void SetBattleCruiserVisible(bool visible)
    {
        BattleCruiser.SetActive(visible);
    }
}
