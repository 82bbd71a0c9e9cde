/*
 * Returns a uniformly random section; Sections needs at least one entry.
 */
using UnityEngine;

public class AudienceRow : MonoBehaviour {
public AudienceSectionStatic[] Sections;

    public AudienceSectionStatic GetRandomSection()
    {
        return Sections[Random.Range(0, Sections.Length)];
    }
}
