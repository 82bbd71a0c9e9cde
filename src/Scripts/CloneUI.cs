/*
 * Shows one icon child per clone. The icons are rebuilt from CloneManager's count when the UI is
 * shown and on clone creation, clone destruction and player death events.
 */
using UnityEngine;

public class CloneUI : MonoBehaviour
{
    public CloneUIIcon IconPrefab;

    public void Show()
    { 
        gameObject.SetActive(true);
        recreateCloneIcons();
    }

    public void Hide()
    { 
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Listeners are added here rather than on enable, so they stay registered while the object is
    /// hidden; Show rebuilds the icons anyway.
    /// </summary>
    private void OnPostStart()
    {
        recreateCloneIcons();
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.CloneCreated, recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.CloneDestroyed, recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.PlayerKilled, recreateCloneIcons);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.CloneCreated, recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.CloneDestroyed, recreateCloneIcons);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.PlayerKilled, recreateCloneIcons);
    }

    /// <summary>
    /// Destroys all children first, so any other child of this object is removed as well; a count
    /// of 0 leaves it empty.
    /// </summary>
    private void recreateCloneIcons()
    {
        TransformUtils.DestroyAllChildren(transform);
        int numClones = Singleton<CloneManager>.Instance.GetNumClones();

        for (int i = 0; i < numClones; i++)
        {
            CloneUIIcon icon = Instantiate(IconPrefab);
            icon.transform.SetParent(transform, false);
        }
    }
}
