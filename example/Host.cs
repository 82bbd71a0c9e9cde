using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// What the host does around the engine, for the player and for the outside world: it starts the scene and runs
// frames, and passes input, contacts, animation events and chat lines to the game's objects by name.
public static class Host
{
    // Every line that Debug.Log and its kin wrote, and what the chat client sent.
    public static readonly List<string> Log = new List<string>();

    public static event Action<string> Logged;

    static Host()
    {
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            string line = type == LogType.Log ? condition : type + ": " + condition;
            Log.Add(line);
            Logged?.Invoke(line);
        };
    }

    // Web hosts served on this machine, from the setting WWW_LOCAL_HOSTS (e.g. itch.io=8080,tmi.twitch.tv=8081).
    public static void Start(string saveFolder)
    {
        Engine.Reset();
        Log.Clear();
        WWW.LocalHosts.Clear();
        foreach (string host in (Environment.GetEnvironmentVariable("WWW_LOCAL_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] nameAndPort = host.Split('=');
            WWW.LocalHosts[nameAndPort[0]] = int.Parse(nameAndPort[1]);
        }
        TwitchChatClient.KnownEmotes.Clear();
        Directory.CreateDirectory(saveFolder);
        Application.persistentDataPath = saveFolder;
        GameplayScene.Load();
        Engine.RunFrame();
    }

    public static void Frames(int count)
    {
        Engine.RunFrames(count);
    }

    public static void Seconds(float seconds)
    {
        Engine.RunFrames(Mathf.CeilToInt(seconds / Time.FrameStep));
    }

    // An object by name, an active one first; "Name#N" is the Nth object of that name (from 1), e.g. an upgrade icon.
    public static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#');
        if (hash > 0)
        {
            return Engine.AllGameObjects().Where(go => go.name == name.Substring(0, hash)).ElementAt(int.Parse(name.Substring(hash + 1)) - 1);
        }
        GameObject inactive = null;
        foreach (var go in Engine.AllGameObjects())
        {
            if (go.name == name)
            {
                if (go.activeInHierarchy)
                {
                    return go;
                }
                inactive = inactive ?? go;
            }
        }
        return inactive;
    }

    // A key or mouse button goes down for one frame, then up.
    public static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.RunFrame();
        Input.SetKey(key, false);
    }

    public static void Hold(KeyCode key)
    {
        Input.SetKey(key, true);
    }

    public static void Release(KeyCode key)
    {
        Input.SetKey(key, false);
    }

    // Mouse movement for the next frame.
    public static void Mouse(float x, float y, float scrollWheel = 0f)
    {
        Input.SetAxis("Mouse X", x);
        Input.SetAxis("Mouse Y", y);
        Input.SetAxis("Mouse ScrollWheel", scrollWheel);
    }

    // A Button is clicked; a Toggle is flipped.
    public static void Click(string name)
    {
        var selectable = Find(name).GetComponent<Selectable>();
        if (selectable.isActiveAndEnabled && selectable.interactable)
        {
            uiCallback(() =>
            {
                if (selectable is Toggle toggle)
                {
                    toggle.isOn = !toggle.isOn;
                }
                else
                {
                    ((Button)selectable).onClick.Invoke();
                }
            });
        }
    }

    public static void Slide(string sliderName, float value)
    {
        var slider = Find(sliderName).GetComponent<Slider>();
        if (slider.isActiveAndEnabled && slider.interactable)
        {
            uiCallback(() => slider.value = value);
        }
    }

    // As the engine's event system does, an exception thrown by a UI callback is logged, and the frame goes on.
    private static void uiCallback(Action callback)
    {
        try
        {
            callback();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void Type(string inputFieldName, string text)
    {
        Find(inputFieldName).GetComponent<InputField>().text = text;
    }

    // A contact, as the physics engine reports it to both sides and to their rigidbodies: a trigger contact when
    // either collider is a trigger, else a collision.
    public static void Touch(GameObject a, GameObject b)
    {
        var colliderA = a.GetComponent<Collider>();
        var colliderB = b.GetComponent<Collider>();
        bool trigger = colliderA.isTrigger || colliderB.isTrigger;
        foreach (var receiver in receivers(colliderA))
        {
            Engine.SendEvent(receiver, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)colliderB : new Collision(colliderB));
        }
        foreach (var receiver in receivers(colliderB))
        {
            Engine.SendEvent(receiver, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)colliderA : new Collision(colliderA));
        }
    }

    public static void Touch(string a, string b)
    {
        Touch(Find(a), Find(b));
    }

    private static List<GameObject> receivers(Collider collider)
    {
        var list = new List<GameObject> { collider.gameObject };
        var body = collider.attachedRigidbody;
        if (body != null && body.gameObject != collider.gameObject)
        {
            list.Add(body.gameObject);
        }
        return list;
    }

    // A function that an animation clip calls by name on the object.
    public static void Animation(string objectName, string function)
    {
        Engine.SendEvent(Find(objectName), function);
    }

    public static void Chat(string viewerName, string text)
    {
        TwitchChatClient.singleton.ReceiveChatLine(viewerName, text);
    }

    public static void Join(string viewerName)
    {
        TwitchChatClient.singleton.ReceiveUserJoined(viewerName);
    }

    // An emote that the chat knows: the word in a chat line becomes the emote with that id.
    public static void Emote(string word, int id)
    {
        TwitchChatClient.KnownEmotes[word] = id;
    }

    // The texts of the UI that is showing.
    public static string Screen()
    {
        var lines = new List<string>();
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (!string.IsNullOrEmpty(text.text))
            {
                lines.Add(text.name + ": " + text.text);
            }
        }
        return string.Join(Environment.NewLine, lines);
    }
}
