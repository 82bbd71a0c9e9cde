/*
 * Ping-pongs a value between 0 and 1, taking PulseDuration seconds per sweep, and writes the
 * blended glow to a shared material's _GlowAmount on each UpdateGlowValue call.
 */
using System;
using UnityEngine;
using PicaVoxel;

[Serializable]
public class VoxelMaterialGlowPulse
{
	public Material SharedMaterial;
	
	public float GlowIntensity1;
	public float GlowIntensity2;
	
	public float PulseDuration;
	
	private float _pulseValue;
	private int _pulseDirection = 1;
	
	public void UpdateGlowValue()
	{
		_pulseValue += _pulseDirection * Time.deltaTime / PulseDuration;
		
		if (_pulseValue > 1.0f)
		{
			_pulseDirection = -1;
			_pulseValue = 1.0f;
		}
		else if (_pulseValue < 0.0f)
		{
			_pulseDirection = 1;
			_pulseValue = 0.0f;
		}
		
		// A value of 1 gives GlowIntensity1 and 0 gives GlowIntensity2; 0.25 with intensities 4
		// and 0 gives 1.
		SharedMaterial.SetFloat("_GlowAmount", (GlowIntensity1 * _pulseValue) + GlowIntensity2 * (1.0f - _pulseValue));
	}
}
