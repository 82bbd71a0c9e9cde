using UnityEngine;

/// <summary>
/// Manages the sidebar that gets shown in Twitch mode
/// </summary>
public class TwitchModeSidebar : MonoBehaviour
{
    public RectTransform SelectedUserNameHolder;
    public Vector2 UsernameSpacing;

    /// <summary>
    /// Show and Hide only toggle this GameObject, and no state is kept here.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
