/*
 * Keeps the facts panel in step with the current human, refreshing whenever the game restarts, new
 * facts are generated or the lift arrives. Listeners added in Start are removed in OnDestroy, so
 * the event manager stops calling into a destroyed panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HumanFactsUI : MonoBehaviour
{
    public Text NextHumanLabel;
    public Text NameLabel;
    public Text OccupationLabel;
    public Text AgeLabel;
    public Text FavColorLabel;

    public void Start()
    {
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.GameRestarted, refreshDisplay);
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.HumanFactsGenerated, refreshDisplay);
        Singleton<GlobalEventManager>.Instance.AddEventListener(GlobalEvents.ArenaLiftArrived, refreshDisplay);
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.GameRestarted, refreshDisplay);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.HumanFactsGenerated, refreshDisplay);
        Singleton<GlobalEventManager>.Instance.RemoveEventListener(GlobalEvents.ArenaLiftArrived, refreshDisplay);
    }

    private void refreshDisplay()
    {
        // The header depends on level progress and is set even when no facts exist yet; in that
        // case the other labels keep their previous text.
        NextHumanLabel.text = Singleton<LevelManager>.Instance.HasPassedFirstLevel() ? "Current Human:" : "Next Human:";

        var facts = Singleton<HumanFactsManager>.Instance.GetCurrentHumanFacts();

        if (facts == null)
        {
            return;
        }

        NameLabel.text = facts.GetFullName();
        OccupationLabel.text = facts.Occupation;
        AgeLabel.text = facts.Age.ToString();

        // Name and tint come from the shared color table, with its first-entry fallback for a bad
        // index.
        HumanFavouriteColor favColor = Singleton<HumanFactsManager>.Instance.GetFavColor(facts.FavouriteColorIndex);
        FavColorLabel.text = favColor.ColorName;
        FavColorLabel.color = favColor.ColorValue;
    }
}
