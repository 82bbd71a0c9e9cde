/*
 * Animator state behaviour that only stores an owner reference and a layer hash.
 */
using UnityEngine;

public class IdleAnimationThing : StateMachineBehaviour
{
    private FirstPersonMover _owner;
    private int _idleLayerHash;

}
