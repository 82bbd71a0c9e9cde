/*
 * Swaps the colour lookup texture on the sibling AmplifyColorBase between three assigned textures;
 * each call replaces whichever one was set before.
 */
using UnityEngine;

public class AmplifyColorSwapper : MonoBehaviour 
{
	public Texture2D ArenaTexture;
	public Texture2D GhostBlueTexture;
	public Texture2D TimeSlowedTexture;

	public void SwapColorToArena()
	{
		GetComponent<AmplifyColorBase>().LutTexture = ArenaTexture;
	}

	public void SwapColorToGhostBlue()
	{
		GetComponent<AmplifyColorBase>().LutTexture = GhostBlueTexture;
	}

	public void SwapColorToTimeSlowed()
	{
		GetComponent<AmplifyColorBase>().LutTexture = TimeSlowedTexture;
	}
}
