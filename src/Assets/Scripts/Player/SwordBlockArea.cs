/*
 * Detects two swords' block areas touching while this sword is cutting. It tells both hit areas
 * about the opposing owner and spawns a block effect between the blades.
 */
using UnityEngine;

public class SwordBlockArea : MonoBehaviour
{
    public SwordHitArea SwordHitArea;

	private void OnTriggerEnter(Collider otherCollider)
	{
		// Only a sword with cutting enabled starts a block, so an idle sword passing through
		// another does nothing from this side.
		if (!SwordHitArea.IsCuttingEnabled())
		{
			return;
		}
		
		SwordBlockArea otherSwordBlockArea = otherCollider.GetComponent<SwordBlockArea>();
		if (otherSwordBlockArea != null)
		{
            FirstPersonMover otherMover = otherSwordBlockArea.SwordHitArea.Owner;

            if (otherMover == null || !otherMover.IsAlive() || otherMover.HasFallenDown() 
                    || SwordHitArea.Owner.HasFallenDown()) {
                return;
            }
            
            SwordHitArea.OnCollidedWithSword(otherMover);
            otherSwordBlockArea.SwordHitArea.OnCollidedWithSword(SwordHitArea.Owner);

            // The effect spawns at the midpoint of the four edge points, two from each sword.
            Vector3 vfxPosition = (SwordHitArea.EdgePoint1.position + SwordHitArea.EdgePoint2.position +
                                  otherSwordBlockArea.SwordHitArea.EdgePoint1.position +
                                  otherSwordBlockArea.SwordHitArea.EdgePoint2.position) * 0.25f;
            Singleton<AttackManager>.Instance.CreateSwordBlockVFX(vfxPosition);
		}
	}
}
