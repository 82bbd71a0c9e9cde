/*
 * AudioClipDefinition pairs a clip with the mixer group it should be routed through. AudioLibrary
 * is a singleton whose inspector-assigned fields hold the game's music and sound effects, grouped
 * by feature: combat, projectiles, footsteps, rounds, machinery and stream interaction. Array
 * fields fit the array overloads of PlaySoundOnHitGround.SetClip and
 * AudioManager.PlayClipAtTransform, and single definitions fit the single-clip ones.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// SpeechAudioManager also builds these at runtime, pairing a loaded speech clip with its speaker's
/// mixer group.
/// </summary>
[Serializable]
public class AudioClipDefinition
{
    public AudioClip Clip;
    public AudioMixerGroup MixerGroup;
}

/// <summary>
/// Holds only references; playback and routing happen in whatever receives these definitions.
/// </summary>
public class AudioLibrary : Singleton<AudioLibrary>
{
    // Music
    public AudioClipDefinition[] CombatMusic;
    public AudioClipDefinition[] VictoryMusic;
    public AudioClipDefinition[] UpgradeRoomMusic;
    public AudioClipDefinition EmperorSpeechMusic;
    public AudioClipDefinition EmperorSpeechEndRiser;
    public AudioClipDefinition GhostSpeechMusic;

    public AudioClipDefinition[] BeginSwordSwings;
    public AudioClipDefinition[] SwordSwingsVertical;
    public AudioClipDefinition SwordSwingHorizontal;
    public AudioClipDefinition SwordSwingAirCleave;

    /// <summary>
    /// SwordHitGround and BodyPartsHitGround match the single and array forms that
    /// PlaySoundOnHitGround accepts.
    /// </summary>
    public AudioClipDefinition[] SwordImpacts;
    public AudioClipDefinition[] SwordBlocks;
    public AudioClipDefinition SwordHitGround;
    public AudioClipDefinition[] BodyPartsHitGround;
    public AudioClipDefinition JumpUp;

    public AudioClipDefinition[] ArrowFlyBy;
    public AudioClipDefinition BowDraw;
    public AudioClipDefinition BowRelease;
    public AudioClipDefinition[] ArrowImpactCut;
    public AudioClipDefinition[] ArrowImpactGround;
    public AudioClipDefinition[] ArrowHitSword;

    public AudioClipDefinition[] Footstep;
    public AudioClipDefinition[] FootstepMetal;
    public AudioClipDefinition[] FootstepRobot;

    public AudioClipDefinition RoundStart;
    public AudioClipDefinition RoundVictory;
    public AudioClipDefinition RoundDefeat;

    public AudioClipDefinition[] MortarProjectileLand;
    public AudioClipDefinition[] MortarExplosion;
    public AudioClipDefinition[] MortarFire;
    public AudioClipDefinition[] MortarWalkerExplosion;

    public AudioClipDefinition LiftTravel;
    public AudioClipDefinition LiftArrived;
    public AudioClipDefinition LiftStarted;

    public AudioClipDefinition ForcefieldHum;
    public AudioClipDefinition ForcefieldRepulse;
    public AudioClipDefinition ForcefieldOverload;

    public AudioClipDefinition GarbageHelicopterLoop;

    public AudioClipDefinition EmperorLand;
    public AudioClipDefinition SpiderLand;

    public AudioClipDefinition GhostWin1HumansEscapedSound;

    public AudioClipDefinition ActivateClone;
    public AudioClipDefinition[] Welding;
    public AudioClipDefinition PushEnergy;

    public AudioClipDefinition CloneDroneRiser;
    public AudioClipDefinition CloneDroneIntro;

    public AudioClipDefinition[] UpgradeButtonClicked;

    public AudioClipDefinition JetpackActivate;
    public AudioClipDefinition JetpackLoop;
    public AudioClipDefinition JetpackDisengage;

    public AudioClipDefinition DifficultyShiftHorn;
    public AudioClipDefinition[] SoundVolumeTest;

    public AudioClipDefinition[] KickSwoosh;
    public AudioClipDefinition[] KickImpact;
    public AudioClipDefinition JumpPadAcivate;

    public AudioClipDefinition[] TwitchEmoteActivationSound;
    public AudioClipDefinition[] TwitchBetSettledSound;
    public AudioClipDefinition[] TwitchBetSettledUsernameSound;

}
