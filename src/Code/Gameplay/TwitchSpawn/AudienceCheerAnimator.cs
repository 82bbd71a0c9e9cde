/*
 * Shows a viewer's cheer by borrowing an audience member. AnimateCheering stores the member's pose
 * and parents it under Container, so it follows this object's Animator. It also sets the labels,
 * particles and materials for the bits tier. Update waits out the cheer duration, hands the member
 * back to its section with its pose restored and reports the finish. This pooled object then
 * returns to its pool 0.25 s later; both timers use -1 to mean off.
 */
using UnityEngine;

public class AudienceCheerAnimator : MonoBehaviour
{
    public Transform Container;
    public TextMesh UsernameLabel;
    public TextMesh CheerAmountLabel;

    public GameObject Particles1;
    public GameObject Particles100;
    public GameObject Particles1000;
    public GameObject Particles5000;
    public GameObject Particles10000;

    public Material CheerBG1;
    public Material CheerBG100;
    public Material CheerBG1000;
    public Material CheerBG5000;
    public Material CheerBG10000;

    public Renderer CheerBGRenderer;

    public Material CheerGem1;
    public Material CheerGem100;
    public Material CheerGem1000;
    public Material CheerGem5000;
    public Material CheerGem10000;

    public Renderer CheerGemRenderer;

    private AudienceSectionAnimated _ownerSection;
    private Transform _audienceMember;

    /// <summary>
    /// Position is stored in world space, but rotation and scale are stored as local values, which
    /// are applied after the member is back under its section.
    /// </summary>
    private Vector3 _originalPosition;
    private Vector3 _originalRotation;
    private Vector3 _originalScale;

    private float _timeToStopCheering;
    private float _timeToDestroy;

    public void AnimateCheering(Transform audienceMember, AudienceSectionAnimated audienceSectionAnimated, float cheerDuration, int numBits, string username, string message)
    {
        UsernameLabel.text = username;

        _ownerSection = audienceSectionAnimated;
        _audienceMember = audienceMember;
        _originalPosition = _audienceMember.position;
        _originalRotation = _audienceMember.localEulerAngles;
        _originalScale = _audienceMember.localScale;

        // World position is kept, so the member starts exactly where it stood; StartCheering has
        // already aligned this object to it.
        _audienceMember.transform.SetParent(Container, true);
        GetComponent<Animator>().Play("Cheer1", 0, 0.0f);

        _timeToStopCheering = Time.time + cheerDuration;
        _timeToDestroy = -1.0f;

        // Clearing every tier first leaves exactly one particle set active below.
        Particles1.SetActive(false);
        Particles100.SetActive(false);
        Particles1000.SetActive(false);
        Particles5000.SetActive(false);
        Particles10000.SetActive(false);

        // Tiers are under 100, 100-999, 1000-4999, 5000-9999 and 10000 up. For example, 250 bits
        // picks the 100 tier, and zero or negative counts fall into the lowest tier.
        if (numBits < 100)
        {
            Particles1.SetActive(true);
        }
        else if (numBits < 1000)
        {
            Particles100.SetActive(true);
        }
        else if (numBits < 5000)
        {
            Particles1000.SetActive(true);
        }
        else if (numBits < 10000)
        {
            Particles5000.SetActive(true);
        }
        else
        {
            Particles10000.SetActive(true);
        }

        // Uses the same thresholds as the particles, so background, gem and particles always
        // agree.
        if (numBits < 100)
        {
            CheerBGRenderer.sharedMaterial = CheerBG1;
        }
        else if (numBits < 1000)
        {
            CheerBGRenderer.sharedMaterial = CheerBG100;
        }
        else if (numBits < 5000)
        {
            CheerBGRenderer.sharedMaterial = CheerBG1000;
        }
        else if (numBits < 10000)
        {
            CheerBGRenderer.sharedMaterial = CheerBG5000;
        }
        else
        {
            CheerBGRenderer.sharedMaterial = CheerBG10000;
        }

        CheerAmountLabel.text = numBits.ToString();

        if (numBits < 100)
        {
            CheerGemRenderer.sharedMaterial = CheerGem1;
        }
        else if (numBits < 1000)
        {
            CheerGemRenderer.sharedMaterial = CheerGem100;
        }
        else if (numBits < 5000)
        {
            CheerGemRenderer.sharedMaterial = CheerGem1000;
        }
        else if (numBits < 10000)
        {
            CheerGemRenderer.sharedMaterial = CheerGem5000;
        }
        else
        {
            CheerGemRenderer.sharedMaterial = CheerGem10000;
        }
    }

    void Update()
    {
        // Runs once: the stop time is set to -1 at once, so later frames skip this block.
        if (_timeToStopCheering > 0.0f && Time.time > _timeToStopCheering)
        {
            _timeToStopCheering = -1.0f;
            // The member is reparented before its pose is restored, so the stored local rotation
            // and scale apply relative to the section again.
            _audienceMember.transform.SetParent(_ownerSection.transform, true);

            _audienceMember.position = _originalPosition;
            _audienceMember.localEulerAngles = _originalRotation;
            _audienceMember.localScale = _originalScale;

            _ownerSection.OnAudienceAnimationFinished(_audienceMember);

            GetComponent<Animator>().Play("Idle", 0, 0.0f);

            // The object stays for 0.25 s after the member is released before going back to its
            // pool.
            _timeToDestroy = Time.time + 0.25f;
            Particles1.SetActive(false);
            Particles100.SetActive(false);
            Particles1000.SetActive(false);
            Particles5000.SetActive(false);
            Particles10000.SetActive(false);
        }

        if (_timeToDestroy > 0.0f && Time.time > _timeToDestroy)
        {
            _timeToDestroy = -1.0f;
            GetComponent<PooledPrefabReference>().OwnerPool.DestroyObject(this.gameObject, true);
        }
    }
}
