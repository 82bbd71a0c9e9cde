/*
 * Fills the audio and speech singletons with this scene's settings. Reflection walks
 * AudioLibrary's public fields: each AudioClipDefinition field gets one clip named after the
 * field, and each AudioClipDefinition[] field gets two. World sounds come from a pool built on a
 * prefab that holds an AudioSource and a WorldAudioSource, and the speech and human-facts managers
 * receive their paths, timing, age range and colour list.
 */
using UnityEngine;

public static partial class GameplayScene
{
    private static void buildAudioAndSpeech()
    {
        var library = Singleton<AudioLibrary>.Instance;
        // GetFields() with no flags returns only public fields, so non-public ones are skipped.
        // Fields of any other type are left as they are.
        foreach (var field in typeof(AudioLibrary).GetFields())
        {
            if (field.FieldType == typeof(AudioClipDefinition))
            {
                field.SetValue(library, audioClipDefinition(field.Name));
            }
            else if (field.FieldType == typeof(AudioClipDefinition[]))
            {
                // An array field named Hit, for example, gets exactly two clips, named Hit1 and
                // Hit2, in that order.
                field.SetValue(library, new[] { audioClipDefinition(field.Name + "1"), audioClipDefinition(field.Name + "2") });
            }
        }

        var worldAudioSource = prefab("WorldAudioSource");
        worldAudioSource.AddComponent<AudioSource>();
        Singleton<AudioManager>.Instance.WorldAudioSourcePool = pool(worldAudioSource.AddComponent<WorldAudioSource>());

        var speech = Singleton<SpeechAudioManager>.Instance;
        speech.PathsUnderResources = new[] { "Speech/Speech" };
        speech.TimeToWaitBetweenQueuedSequences = 0.5f;

        var humanFacts = Singleton<HumanFactsManager>.Instance;
        humanFacts.SpreadsheetPathUnderAssets = "Data/HumanFacts";
        humanFacts.AgeRange = new MinMaxRange { Min = 18, Max = 80 };
        humanFacts.FavouriteColors = new[]
        {
            new HumanFavouriteColor { ColorName = "Red", ColorValue = new Color(0.9f, 0.15f, 0.1f) },
            new HumanFavouriteColor { ColorName = "Green", ColorValue = new Color(0.2f, 0.8f, 0.2f) },
            new HumanFavouriteColor { ColorName = "Blue", ColorValue = new Color(0.15f, 0.35f, 0.95f) },
            new HumanFavouriteColor { ColorName = "Yellow", ColorValue = new Color(1f, 0.9f, 0.1f) },
            new HumanFavouriteColor { ColorName = "Purple", ColorValue = new Color(0.6f, 0.2f, 0.8f) },
        };
    }

    // A blank placeholder clip.
    private static AudioClipDefinition audioClipDefinition(string name)
    {
        return new AudioClipDefinition { Clip = new AudioClip { name = name, length = 1f } };
    }
}
