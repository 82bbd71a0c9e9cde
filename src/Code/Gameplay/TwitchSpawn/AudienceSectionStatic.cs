/*
 * Swaps itself for a pooled animated section placed at the same position, rotation and scale, then
 * hides itself. Repeated calls return that same animated section until onAnimatedSectionDestroyed
 * clears the link and shows the static section again.
 */
using UnityEngine;

public class AudienceSectionStatic : MonoBehaviour
{
    private AudienceSectionAnimated _replacedByAnimatedSection;

    public AudienceSectionAnimated ReplaceByAnimatedVersion()
    {
        if (_replacedByAnimatedSection == null)
        {
            Transform animatedSectionTransform = Singleton<AudienceRoot>.Instance.AudienceAnimatedSectionPool.InstantiateNewObject(false);

            animatedSectionTransform.position = transform.position;
            animatedSectionTransform.rotation = transform.rotation;
            animatedSectionTransform.localScale = transform.localScale;

            // Hidden while the animated copy stands in its place.
            this.gameObject.SetActive(false);

            _replacedByAnimatedSection = animatedSectionTransform.GetComponent<AudienceSectionAnimated>();
            _replacedByAnimatedSection.SetStaticSectionReplaced(this);
        }

        return _replacedByAnimatedSection;
    }

    public void onAnimatedSectionDestroyed()
    {
        _replacedByAnimatedSection = null;
        this.gameObject.SetActive(true);
    }
}
