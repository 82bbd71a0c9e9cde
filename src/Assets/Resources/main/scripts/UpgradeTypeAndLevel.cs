/*
 * Serializable upgrade type and level pair, Level defaulting to 1.
 */
using System;

[Serializable]
public class UpgradeTypeAndLevel
{
    public UpgradeType UpgradeType;
    public int Level = 1;

    public UpgradeTypeAndLevel()
    {
    }
}
