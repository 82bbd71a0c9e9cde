/*
 * Routes sword trail points for each attack ID to one pooled line renderer. It uses the renderer
 * already holding that ID, else the first free one (ID zero or below), else the first renderer,
 * which is taken over.
 */
using UnityEngine;

public class SwordLineRenderManager : Singleton<SwordLineRenderManager>
{
    public SwordLineRenderer[] Renderers;

    public void AddPoints(int attackID, Vector3 point1, Vector3 point2) {
        SwordLineRenderer renderer = getRenderer(attackID);
        renderer.AddPoints(point1, point2);
    }

    private SwordLineRenderer getRenderer(int attackID) {
        for (int i = 0; i < Renderers.Length; i++) {
            if (Renderers[i].AttackID == attackID) {
                return Renderers[i];
            }
        }

        // Renderers reset their own ID to -1 when their trail empties, and that is what makes them
        // free here.
        for (int i = 0; i < Renderers.Length; i++) {
            if (Renderers[i].AttackID <= 0) {
                Renderers[i].AttackID = attackID;
                return Renderers[i];
            }
        }

        // If you get here, then.. uhh.. something's bonkers!
        Renderers[0].AttackID = attackID;
        return Renderers[0];
    }
}
