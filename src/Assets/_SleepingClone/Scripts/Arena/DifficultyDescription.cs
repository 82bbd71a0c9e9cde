/*
 * Pairs a difficulty tier with the sprite and text colour that show it.
 */
using System;
using UnityEngine;

[Serializable]
public class DifficultyDescription
{
    public DifficultyTier Tier;
    public Sprite LabelSprite;
    public Color TextColor;
}
