using UnityEngine;

// The blade of a character's sword; its owner hears about swords and opponents it hits.
public class SwordHitArea : BladeCutArea
{
    public FirstPersonMover Owner;

    public void OnCollidedWithSword(FirstPersonMover other)
    {
        Owner.OnSwordHitSword(other);
    }

    protected override void onStruckOpponent(FirstPersonMover limbOwner)
    {
        Owner.OnStruckOpponent(limbOwner, _attackID);
    }
}
