/*
 * When a living character's rigidbody enters the trigger, fires the panel's spikes one after
 * another. It then ignores entries until the sequence and a cooldown have passed. Nothing fires
 * once the round is won.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class FloorSpikePanel : MonoBehaviour
{
    public FloorSpike[] Spikes;
    public float WaitBetweenSpikes;
    public float WaitBeforeNextActivation;

    private float _timeToEnableActivationAgain;

    public void OnTriggerEnter(Collider otherCollider)
    {
        if(Time.time > _timeToEnableActivationAgain 
            && !Singleton<GameFlowManager>.Instance.HasWonRound() 
            && otherCollider.attachedRigidbody != null)
        {
            Character character = otherCollider.attachedRigidbody.GetComponent<Character>();

            if (character != null && character.IsAlive())
            {
                // Example: a cooldown of 2, WaitBetweenSpikes of 0.25 and 4 spikes block new
                // activations for 3 seconds.
                _timeToEnableActivationAgain = Time.time + WaitBeforeNextActivation + (WaitBetweenSpikes * Spikes.Length);
                StartCoroutine(activateSpikes());
            }
        }
    }

    private IEnumerator activateSpikes()
    {
        for (int i = 0; i < Spikes.Length; i++)
        {
            Spikes[i].StabUp();
            yield return new WaitForSeconds(WaitBetweenSpikes);
        }
    }
}
