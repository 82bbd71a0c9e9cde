/*
 * Energy pool that refills each frame up to a maximum. Credit also clamps to the maximum, but
 * Consume subtracts without a check, so callers test CanConsume first.
 */
using UnityEngine;

public class EnergySource : MonoBehaviour
{
    public float StartEnergy;
    public float FillRate;

    private float _currentLevel;
    private float _maxEnergy = 1;
    private float _fillRateMultiplier = 1;

    private void Awake()
    {
        _currentLevel = _maxEnergy;
    }

    /// <summary>
    /// A different maximum also refills the level to that value, while the same value leaves the
    /// level alone. MaxEnergyChanged is dispatched either way.
    /// </summary>
    public void SetMaxEnergy(float value)
    {
        if(_maxEnergy != value)
        {
            _currentLevel = value;
        }

        _maxEnergy = value;

        Singleton<GlobalEventManager>.Instance.Dispatch(GlobalEvents.MaxEnergyChanged);
    }

    public void SetFillRateMultiplier(float value)
    {
        _fillRateMultiplier = value;
    }

    public float GetMaxEnergy()
    {
        return _maxEnergy;
    }

    public float GetCurrentEnergy()
    {
        return _currentLevel;
    }

    private void Update()
    {
        // The refill is FillRate × multiplier per second, for example 0.2 × 1.5 = 0.3.
        _currentLevel += _fillRateMultiplier * FillRate * Time.deltaTime;

        if(_currentLevel > _maxEnergy)
        {
            _currentLevel = _maxEnergy;
        }
    }

    public void Credit(float energyAmount)
    {
        _currentLevel += energyAmount;

        if(_currentLevel > _maxEnergy)
        {
            _currentLevel = _maxEnergy;
        }
    }

    public bool CanConsume(float energyLevel)
    {
        return _currentLevel >= energyLevel;
    }

    public void Consume(float energyAmount)
    {
        _currentLevel -= energyAmount;
    }
}
