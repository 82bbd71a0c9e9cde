using UnityEngine;

public class AudienceSectionStatic : MonoBehaviour
{
    private AudienceSectionAnimated _replacedByAnimatedRow;

    public AudienceSectionAnimated ReplaceByAnimatedVersion()
    {
        if (_replacedByAnimatedRow == null)
        {
            Transform animatedSectionTransform = Singleton<AudienceRoot>.Instance.AudienceAnimatedSectionPool.InstantiateNewObject(false);

            animatedSectionTransform.position = transform.position;
            animatedSectionTransform.rotation = transform.rotation;
            animatedSectionTransform.localScale = transform.localScale;

            this.gameObject.SetActive(false);

            _replacedByAnimatedRow = animatedSectionTransform.GetComponent<AudienceSectionAnimated>();
            _replacedByAnimatedRow.SetStaticSectionReplaced(this);
        }

        return _replacedByAnimatedRow;
    }

    public void onAnimatedSectionDestroyed()
    {
        _replacedByAnimatedRow = null;
        this.gameObject.SetActive(true);
    }
}
