/*
 * Login form for the in-game Twitch connection. It collects a username and auth token, passes them
 * to TwitchManager.LogIn, then waits for the TwitchLoginSuccess or TwitchLoginFailed global events
 * that TwitchManager raises from server replies. The spinner and login button swap visibility
 * while a login is in progress, and success hands control to the setup screen.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Let's the player log into twitch within the game
/// </summary>
public class TwitchLoginScreen : MonoBehaviour
{
    public InputField UsernameInput;
    public InputField AuthTokenInput;
    public GameObject LoginFailedMessage;
    public ITweenHash FailedMessageHash;
    public float FailedMessageStartScale;
    public GameObject LoadingSpinner;
    public GameObject LoginButton;
    public TwitchSetupScreen SetupScreen;

    bool _hasSubscribedToEvents;

    public void Show()
    {
        gameObject.SetActive(true);
        LoginFailedMessage.SetActive(false);
        LoadingSpinner.SetActive(false);
        LoginButton.SetActive(true);
        UsernameInput.text = string.Empty;
        AuthTokenInput.text = string.Empty;

        // Subscribes once; later Show calls reuse the same handlers instead of adding duplicates.
        if (!_hasSubscribedToEvents)
        {
            _hasSubscribedToEvents = true;
            Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.TwitchLoginSuccess, onLoginSuccess);
            Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.TwitchLoginFailed, onLoginFailed);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnLoginClicked()
    {
        // Empty fields fail locally without contacting the server.
        if (string.IsNullOrEmpty(UsernameInput.text) || string.IsNullOrEmpty(AuthTokenInput.text))
        {
            showFailedMessage();
            return;
        }

        LoadingSpinner.SetActive(true);
        LoginButton.SetActive(false);
        LoginFailedMessage.SetActive(false);

        // The result arrives later through the global events, not from this call.
        Singleton<TwitchManager>.Instance.LogIn(UsernameInput.text, AuthTokenInput.text);
    }

    void onLoginSuccess()
    {
        LoadingSpinner.SetActive(false);
        LoginButton.SetActive(true);

        // move to next screen
        SetupScreen.OnLoginSuccess();
    }

    void onLoginFailed()
    {
        showFailedMessage();
    }

    void showFailedMessage()
    {
        LoginFailedMessage.SetActive(true);
        // The message starts at FailedMessageStartScale and tweens to full size, which replays the
        // pop on each failure.
        LoginFailedMessage.transform.localScale = Vector3.one * FailedMessageStartScale;
        LoginFailedMessage.GetComponent<ITweenMover>().ScaleTo(Vector3.one, FailedMessageHash);
        LoadingSpinner.SetActive(false);
        LoginButton.SetActive(true);
    }
}
