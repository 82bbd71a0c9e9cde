/*
 * Builds the UI tree under a GameUIRoot and hands each screen, HUD piece and prefab to the field
 * that uses it. buildUI creates the root and passes it, with its transform, to uiHud, uiUpgradeUI
 * and uiTwitchHud. It then adds the dialogs, tutorials, menus and the title screen from
 * uiTitleScreen as the root's children, in call order. Objects placed in the tree go through
 * uiNode, which gives them a RectTransform of a set size, zero by default, while unparented
 * prefabs come from uiPrefab. Buttons call their screen's handler methods directly, and toggles
 * and sliders call them through lambdas that drop the changed value.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class GameplayScene
{
    // GameUIRoot, a 1920x1080 canvas, with the HUD, the screens and their prefabs. Each button is labelled with a
    // Text on its own object, so that the screen shows the names a person can click.
    private static void buildUI()
    {
        // The root is the only element with a null parent. Its 1920x1080 size is the only
        // full-screen size given here.
        var root = uiAdd<GameUIRoot>("GameUIRoot", null, 1920f, 1080f);
        Transform r = root.transform;
        // Each helper gets both the root, to fill its fields, and r, to parent the new objects.
        uiHud(root, r);
        uiUpgradeUI(root, r);
        uiTwitchHud(root, r);

        // The chained assignment stores the same component in the root field and in the local used
        // below.
        var dialog = root.WinLoseDialog = uiAdd<WinLoseDialog>("WinLoseDialog", r);
        dialog.BG = dialog.gameObject.AddComponent<Image>();
        dialog.TitleLabel = uiText("WinLoseTitleLabel", dialog.transform);
        // Method groups convert to UnityAction, so each handler wired this way must be a
        // parameterless void method.
        dialog.Button = uiButton("RestartButton", dialog.transform, "Restart", dialog.OnRestartButtonClicked);
        dialog.WinTextColor = Color.green;
        dialog.WinBGColor = Color.black;
        dialog.LoseTextColor = Color.red;
        dialog.LoseBGColor = Color.black;

        var result = root.EndlessResultScreen = uiAdd<EndlessResultScreen>("EndlessResultScreen", r);
        result.NameLabel = uiText("ResultNameLabel", result.transform);
        result.LevelReachedLabel = uiText("LevelReachedLabel", result.transform);
        result.HighScoresLabel = uiText("HighScoresLabel", result.transform);
        uiButton("ResultMainMenuButton", result.transform, "Main menu", result.OnMainMenuClicked);

        // Each overlay gets a label and an OK button from uiTutorial, named after the overlay, for
        // example TutorialOverlayKickLabel.
        root.TutorialOverlay = uiTutorial("TutorialOverlay", r, "WASD to move, the mouse to look, left click to swing the sword, Space to jump.");
        root.TutorialOverlayBow = uiTutorial("TutorialOverlayBow", r, "Press 2 for the bow: hold left click to draw, let go to shoot.");
        root.TutorialOverlayJetpack = uiTutorial("TutorialOverlayJetpack", r, "Hold Left Shift to fly with the jetpack.");
        root.TutorialOverlayKick = uiTutorial("TutorialOverlayKick", r, "Right click to kick.");

        var difficulty = root.DifficultyShiftUI = uiAdd<DifficultyShiftUI>("DifficultyShiftUI", r);
        difficulty.gameObject.AddComponent<Animator>();
        // The image and the glow are sibling children of the animated object.
        difficulty.DifficultyImage = uiAdd<Image>("DifficultyImage", difficulty.transform);
        difficulty.BgGlow = uiAdd<Image>("DifficultyBgGlow", difficulty.transform);
        difficulty.SoundDelay = 0.5f;

        var ghost = root.GhostWinUI = uiAdd<GhostWinUI>("GhostWinUI", r);
        ghost.ContinuePanel = uiNode("GhostWinContinuePanel", ghost.transform);
        // The field holds the label's GameObject, not the Text, so only its active state is
        // reachable through it.
        root.YouWinMessage = uiText("YouWinMessage", r, "YOU WIN!").gameObject;
        root.DebugMenu = uiAdd<DebugMenu>("DebugMenu", r);

        var feedback = root.FeedbackOverlay = uiAdd<FeedbackOverlay>("FeedbackOverlay", r);
        // The small button and the panel's button both call OnFeedbackButtonClicked.
        feedback.SmallFeedbackButton = uiButton("SmallFeedbackButton", feedback.transform, "Feedback", feedback.OnFeedbackButtonClicked).gameObject;
        feedback.FeedbackPanel = uiNode("FeedbackPanel", feedback.transform);
        uiText("FeedbackLabel", feedback.FeedbackPanel.transform, "Tell us what you think of the game!");
        uiButton("FeedbackButton", feedback.FeedbackPanel.transform, "Give feedback", feedback.OnFeedbackButtonClicked);

        // The title screen and its sub-screens are built by uiTitleScreen, which returns the
        // component for this field.
        root.TitleScreenUI = uiTitleScreen(r);

        var esc = root.EscMenu = uiAdd<EscMenu>("EscMenu", r);
        // These four buttons call the four EscMenu handlers.
        uiButton("EscReturnButton", esc.transform, "Return to game", esc.OnReturnToGameClicked);
        uiButton("EscSettingsButton", esc.transform, "Settings", esc.OnSettingsClicked);
        uiButton("EscMainMenuButton", esc.transform, "Main menu", esc.OnMainMenuClicked);
        uiButton("EscExitButton", esc.transform, "Exit game", esc.OnExitGameClicked);

        var settings = root.SettingsMenu = uiAdd<SettingsMenu>("SettingsMenu", r);
        uiText("SettingsLabel", settings.transform, "Settings");
        settings.SubtitlesToggle = uiAdd<Toggle>("SubtitlesToggle", settings.transform);
        // onValueChanged passes a bool, and OnSubtitlesChanged takes none, so the lambda discards
        // the value.
        settings.SubtitlesToggle.onValueChanged.AddListener(value => settings.OnSubtitlesChanged());
        uiText("SubtitlesLabel", settings.SubtitlesToggle.transform, "Subtitles");
        // The field keeps the button's GameObject rather than the Button.
        settings.ResetProgressButton = uiButton("ResetProgressButton", settings.transform, "Reset progress", settings.OnResetProgressClicked).gameObject;
        uiButton("SettingsBackButton", settings.transform, "Back", settings.OnBackClicked);

        // Hidden until GameFlowManager.Start finds unreadable save data (GameUIRoot.Start leaves it alone).
        var reset = root.SaveDataResetDialog = uiAdd<SaveDataResetDialog>("SaveDataResetDialog", r);
        reset.gameObject.SetActive(false);
        uiText("SaveDataResetLabel", reset.transform, "Unreadable save data was reset:");
        // The file label starts empty, under a fixed heading.
        reset.SaveFileLabel = uiText("SaveFileLabel", reset.transform);
        uiButton("SaveDataCloseButton", reset.transform, "Close", reset.OnCloseButtonClicked);

        var error = root.ErrorWindow = uiAdd<ErrorWindow>("ErrorWindow", r);
        // These two label fields are lower-case in ErrorWindow and are set like the others.
        error.stackTraceLabel = uiText("ErrorStackTraceLabel", error.transform);
        error.contextInfoLabel = uiText("ErrorContextLabel", error.transform);
        uiButton("ErrorExitButton", error.transform, "Exit", error.OnExitClicked);
    }

    private static void uiHud(GameUIRoot root, Transform r)
    {
        // EnergyUI is 60 x 30, the only HUD element given a size.
        var energy = root.EnergyUI = uiAdd<EnergyUI>("EnergyUI", r, 60f, 30f);
        Transform e = energy.transform;
        energy.gameObject.AddComponent<ITweenMover>();
        energy.FillImage = uiAdd<Image>("EnergyFill", e);
        // The glow fill starts zero wide and 30 tall, matching the bar's height.
        energy.GlowFill = uiAdd<RectTransform>("EnergyGlowFill", e, 0f, 30f);
        energy.DividerContainer = uiAdd<RectTransform>("EnergyDividers", e);
        energy.DividerPrefab = uiPrefab<RectTransform>("EnergyDivider");
        var glow = uiPrefab<Animator>("EnergyConsumeGlow");
        // The glow prefab returns itself to its pool after a wait, so it is wrapped with pool()
        // before being stored.
        glow.gameObject.AddComponent<DestroyPooledAfterWait>();
        energy.ConsumeGlowHolderPrefab = pool(glow);
        energy.InsufficientEnergyText = uiText("InsufficientEnergyText", e);
        energy.ActiveScale = 1.5f;
        energy.InactiveScale = 1f;
        // Each call makes its own ITweenHash, so scale up and scale down don't share state despite
        // their equal 0.2 time.
        energy.ScaleUpHash = uiTween(0.2f);
        energy.ScaleDownHash = uiTween(0.2f);
        energy.InsufficientLabelDuration = 2f;
        // Under the energy bar, so that it starts with the HUD, once a game has a mode.
        var upgradesAvailable = uiText("UpgradesAvailableLabel", e);
        // The component is pointed at the Text on its own object.
        upgradesAvailable.gameObject.AddComponent<UpgradeAvailableText>().Label = upgradesAvailable;

        var cloneIcon = uiPrefab<CloneUIIcon>("CloneIcon");
        // The icon prefab's Text sits on the same object as CloneUIIcon.
        cloneIcon.gameObject.AddComponent<Text>().text = "Clone";
        root.CloneUI = uiAdd<CloneUI>("CloneUI", r);
        root.CloneUI.IconPrefab = cloneIcon;

        // Only an Image is added to the crosshairs, on the same object.
        uiAdd<CrosshairsUI>("Crosshairs", r).gameObject.AddComponent<Image>();
        var swing = uiAdd<SwordSwingDisplay>("SwordSwingDisplay", r);
        swing.SwordIndicatorTransform = uiAdd<RectTransform>("SwordIndicator", swing.transform);
        swing.SwordRingTransform = uiAdd<RectTransform>("SwordRing", swing.transform);
        swing.SwordRingTransform.gameObject.AddComponent<Image>();

        var subtitles = uiText("Subtitles", r);
        // SubtitleTextField is given the Text it shares an object with.
        subtitles.gameObject.AddComponent<SubtitleTextField>().TextField = subtitles;
        uiText("SaveDataLabel", r).gameObject.AddComponent<SaveDataPrinter>();

        var facts = uiAdd<HumanFactsUI>("HumanFactsUI", r);
        // All five fact labels start empty.
        facts.NextHumanLabel = uiText("NextHumanLabel", facts.transform);
        facts.NameLabel = uiText("HumanNameLabel", facts.transform);
        facts.OccupationLabel = uiText("HumanOccupationLabel", facts.transform);
        facts.AgeLabel = uiText("HumanAgeLabel", facts.transform);
        facts.FavColorLabel = uiText("HumanFavColorLabel", facts.transform);
    }

    private static void uiUpgradeUI(GameUIRoot root, Transform r)
    {
        var upgrade = root.UpgradeUI = uiAdd<UpgradeUI>("UpgradeUI", r);
        Transform u = upgrade.transform;
        upgrade.IconContainer = uiAdd<RectTransform>("UpgradeIconContainer", u);
        upgrade.AvailableUpgradesLabel = uiText("AvailableUpgradesLabel", u);
        upgrade.AvailableBoxAnimator = upgrade.AvailableUpgradesLabel.gameObject.AddComponent<Animator>();
        upgrade.UpgradeLevelRadius = 110f;
        upgrade.ChildAngle = 30f;
        upgrade.RotationOffset = 90f;
        // Confirm and cancel are plain children of UpgradeUI beside the icon container.
        uiButton("UpgradeConfirmButton", u, "Done", upgrade.OnConfirmButtonClicked);
        uiButton("UpgradeCancelButton", u, "Cancel", upgrade.OnCancelButtonClicked);

        var tooltip = upgrade.UpgradeTooltip = uiAdd<UpgradeUITooltip>("UpgradeTooltip", u);
        tooltip.TitleLabel = uiText("UpgradeTooltipTitle", tooltip.transform);
        tooltip.DescriptionLabel = uiText("UpgradeTooltipDescription", tooltip.transform);
        tooltip.UpgradeInstruction = uiText("UpgradeInstruction", tooltip.transform, "Click to upgrade").gameObject;
        tooltip.AnchoredOffset = new Vector2(0f, 90f);
        // The tooltip sits 90 units above its anchor and waits 0.2 before hiding.
        tooltip.DelayBeforeHide = 0.2f;

        var vfx = uiPrefab<DestroyAfterWait>("UpgradeVFX");
        vfx.WaitTime = 1f;
        // The cast succeeds only because uiPrefab added a RectTransform before DestroyAfterWait. A
        // plain Transform here would throw InvalidCastException.
        upgrade.UpgradeVFX = (RectTransform)vfx.transform;
        upgrade.IconLinePrefab = uiPrefab<RectTransform>("UpgradeIconLine");
        // The line prefab is zero wide and 4 tall, so only its height is fixed.
        upgrade.IconLinePrefab.sizeDelta = new Vector2(0f, 4f);
        upgrade.IconLinePrefab.gameObject.AddComponent<Image>();

        var icon = upgrade.IconPrefab = uiPrefab<UpgradeUIIcon>("UpgradeIcon");
        Transform i = icon.transform;
        icon.IconImage = uiAdd<Image>("UpgradeIconImage", i);
        icon.FrameImage = uiAdd<Image>("UpgradeIconFrame", i);
        icon.BGImage = uiAdd<Image>("UpgradeIconBG", i);
        icon.SelectableFrame = uiAdd<Image>("UpgradeIconSelectableFrame", i);
        icon.LimitedAmountText = uiText("UpgradeIconLimitedAmount", i);
        icon.DisabledOverlay = uiNode("UpgradeIconDisabledOverlay", i);
        // The chained assignment makes all four sprite fields refer to one Sprite instance.
        icon.FrameUnlockedSprite = icon.FrameLockedSprite = icon.BGUnlockedSprite = icon.BGLockedSprite = new Sprite();
        icon.LineUnlockedColor = Color.white;
        icon.LineDisabledColor = Color.black;
        icon.LineUnlockableColor = Color.green;
        // The Button is added to the icon prefab itself, so every copy calls its own
        // OnButtonClicked.
        icon.gameObject.AddComponent<Button>().onClick.AddListener(icon.OnButtonClicked);
    }

    private static TitleScreenUI uiTitleScreen(Transform r)
    {
        var title = uiAdd<TitleScreenUI>("TitleScreenUI", r);
        Transform t = title.transform;
        // The version label starts empty.
        title.VersionLabel = uiText("VersionLabel", t);
        uiButton("StoryButton", t, "Story", title.OnPlayStoryButtonClicked);
        uiButton("EndlessButton", t, "Endless", title.OnPlayEndlessButtonClicked);
        uiButton("TwitchButton", t, "Twitch mode", title.OnTwitchButtonClicked);
        uiButton("OptionsButton", t, "Options", title.OnOptionsButtonClicked);
        uiButton("CreditsButton", t, "Credits", title.OnCreditsButtonClicked);
        uiButton("ExitButton", t, "Exit", title.OnExitButtonClicked);

        // The credits screen is a child of the title screen, not of the root.
        var credits = title.CreditsUI = uiAdd<CreditsUI>("CreditsUI", t);
        uiText("CreditsLabel", credits.transform, "Credits");
        uiButton("FacebookButton", credits.transform, "Facebook", credits.OnFacebookButtonClicked);
        uiButton("TwitterButton", credits.transform, "Twitter", credits.OnTwitterButtonClicked);
        uiButton("WebsiteButton", credits.transform, "Website", credits.OnWebsiteButtonClicked);
        uiButton("CreditsExitButton", credits.transform, "Back", credits.OnExitButtonClicked);

        var newVersion = title.NewVersionPanel = uiAdd<NewVersionPanel>("NewVersionPanel", t);
        newVersion.LocalVersionLabel = uiText("LocalVersionLabel", newVersion.transform);
        newVersion.RemoteVersionLabel = uiText("RemoteVersionLabel", newVersion.transform);
        newVersion.NewVersionBody = uiText("NewVersionBody", newVersion.transform);
        // Both texts are stored as written, with their separators kept in the string.
        newVersion.MajorVersionText = "A new version of the game is out!|||Download it to play the new levels.";
        newVersion.MinorVersionText = "A small update is out.|||It fixes a few bugs.";
        uiButton("DownloadButton", newVersion.transform, "Download", newVersion.OnDownloadButtonClicked);
        uiButton("BlogButton", newVersion.transform, "What's new", newVersion.OnBlogVersionClicked);

        var setup = title.TwitchSetupUI = uiAdd<TwitchSetupScreen>("TwitchSetupScreen", t);
        uiButton("TwitchExitButton", setup.transform, "Back", setup.OnExitButtonClicked);
        var login = setup.LoginScreen = uiAdd<TwitchLoginScreen>("TwitchLoginScreen", setup.transform);
        Transform l = login.transform;
        // The login screen keeps a reference back to the setup screen that contains it.
        login.SetupScreen = setup;
        login.UsernameInput = uiAdd<InputField>("TwitchUsernameInput", l);
        login.AuthTokenInput = uiAdd<InputField>("TwitchAuthTokenInput", l);
        login.LoginFailedMessage = uiText("LoginFailedMessage", l, "Login failed").gameObject;
        // The tween mover sits on the failed message's object, which its hash and start scale of 2
        // go with.
        login.LoginFailedMessage.AddComponent<ITweenMover>();
        login.FailedMessageHash = uiTween(0.3f);
        login.FailedMessageStartScale = 2f;
        login.LoadingSpinner = uiText("LoadingSpinner", l, "Logging in...").gameObject;
        login.LoginButton = uiButton("TwitchLoginButton", l, "Log in", login.OnLoginClicked).gameObject;

        // The game setup screen is a bare node holding the user label, slider, toggle and buttons
        // below.
        setup.GameSetupScreen = uiNode("TwitchGameSetupScreen", setup.transform);
        Transform g = setup.GameSetupScreen.transform;
        setup.UsernameLabel = uiText("TwitchUsernameLabel", g);
        // The label starts as "0%" until the slider handler runs.
        setup.SubscribersGuaranteedPercentageLabel = uiText("SubscribersGuaranteedPercentageLabel", g, "0%");
        setup.SubscribersGuaranteedSelectionSlider = uiAdd<Slider>("SubscribersGuaranteedSlider", g);
        // The slider passes a float, and the toggle below passes a bool; both lambdas drop the
        // value because the handlers take none.
        setup.SubscribersGuaranteedSelectionSlider.onValueChanged.AddListener(value => setup.OnSubscribersGuaranteedSelectionChanged());
        setup.AudienceVotesOnUpgradesToggle = uiAdd<Toggle>("AudienceVotesOnUpgradesToggle", g);
        setup.AudienceVotesOnUpgradesToggle.onValueChanged.AddListener(value => setup.OnAudienceVotesOnUpgradeChanged());
        uiButton("TwitchStartButton", g, "Start", setup.OnStartGameClicked);
        uiButton("TwitchLogOutButton", g, "Log out", setup.OnLogOutButtonClicked);
        return title;
    }

    private static void uiTwitchHud(GameUIRoot root, Transform r)
    {
        var sidebar = root.TwitchModeSidebar = uiAdd<TwitchModeSidebar>("TwitchModeSidebar", r);
        sidebar.SelectedUserNameHolder = uiAdd<RectTransform>("SelectedUserNameHolder", sidebar.transform);

        var vote = root.TwitchEnemyVoteUI = uiAdd<TwitchEnemyVoteUI>("TwitchEnemyVoteUI", r);
        Transform v = vote.transform;
        // The vote letters are six, A to F, in order.
        vote.VoteLetters = new[] { "A", "B", "C", "D", "E", "F" };
        vote.VoteDisplayContainer = uiAdd<RectTransform>("VoteDisplayContainer", v);
        vote.UsernameDisplaysContainer = uiAdd<RectTransform>("VoteUsernameContainer", v);
        vote.UsernameSpawnPosition = uiAdd<RectTransform>("VoteUsernameSpawnPosition", v);
        uiButton("VoteContinueButton", v, "Continue", vote.OnContinueButtonClicked);
        var display = vote.VoteDisplayPrefab = uiPrefab<TwitchEnemyVoteDisplay>("TwitchEnemyVoteDisplay");
        Transform d = display.transform;
        display.EnemyPortrait = uiAdd<Image>("EnemyPortrait", d);
        display.EnemyNameLabel = uiText("EnemyNameLabel", d);
        display.VoteLetterLabel = uiText("VoteLetterLabel", d);
        display.PickedStatsLabel = uiText("PickedStatsLabel", d);
        display.UsernameTargetPosition = uiAdd<RectTransform>("UsernameTargetPosition", d);
        // A spacing of -25 on y stacks each further username 25 units lower.
        display.UsernameSpacing = new Vector2(0f, -25f);
        display.MinDistanceToMoveUserrname = 1f;
        display.UsernameMoveHash = uiTween(0.3f);
        var username = vote.UsernamePrefab = uiPrefab<TwitchUsernameDisplay>("TwitchUsernameDisplay");
        username.gameObject.AddComponent<Text>();
        username.gameObject.AddComponent<ITweenMover>();

        var betWin = root.TwitchBetWinUI = uiAdd<TwitchBetWinUI>("TwitchBetWinUI", r);
        Transform w = betWin.transform;
        betWin.PrizePoolNumberLabel = uiText("PrizePoolNumberLabel", w);
        betWin.WinningBetIDLabel = uiText("WinningBetIDLabel", w);
        // The container is 800 x 400, one of the few UI nodes given a size.
        betWin.UsernameContainer = uiAdd<RectTransform>("BetWinUsernameContainer", w, 800f, 400f);
        // The field stores the ITweenMover added to the label's object, not the Text.
        betWin.NoWinnerDisplay = uiText("NoWinnerDisplay", w, "No winners!").gameObject.AddComponent<ITweenMover>();
        betWin.NoWinnersScaleHash = uiTween(0.5f);
        betWin.WaitTimeBeforeDistributingPrizePool = 1f;
        betWin.WaitTimeAfterDistributingPrizePool = 2f;
        betWin.MaxTimeToShowBetWins = 3f;
        betWin.MaxBetWinsToShow = 10;
        betWin.MaxWaitTimeBetweenWinDisplays = 0.5f;
        betWin.MaxScale = 1.5f;
        var winner = betWin.UsernamePrefab = uiPrefab<TwitchBetWinUsername>("TwitchBetWinUsername");
        winner.gameObject.AddComponent<ITweenMover>();
        winner.UsernameText = uiText("BetWinUsernameText", winner.transform);
        winner.BetWinText = uiText("BetWinAmountText", winner.transform);
        winner.ScaleUpHash = uiTween(0.3f);

        var betPool = root.TwitchKillerBetPoolDisplay = uiAdd<TwitchBetPoolDisplay>("TwitchKillerBetPoolDisplay", r);
        betPool.KillerBetLabel = uiText("KillerBetLabel", betPool.transform, "Who kills the player?").gameObject;
        betPool.topBetDisplayAnchor = uiAdd<RectTransform>("TopBetDisplayAnchor", betPool.transform);
        // Each further bet display sits 30 units lower than the previous one.
        betPool.betDisplaySpacing = new Vector2(0f, -30f);
        var bet = betPool.BetAlternativePrefab = uiPrefab<TwitchBetAlternativeDisplay>("TwitchBetAlternativeDisplay");
        bet.gameObject.AddComponent<ITweenMover>();
        bet.BetNameLabel = uiText("BetNameLabel", bet.transform);
        bet.BetAmountLabel = uiText("BetAmountLabel", bet.transform);
        bet.MoveHash = uiTween(0.3f);
        bet.NewBetScaleHash = uiTween(0.3f);

        var cloneCreated = root.TwitchCloneCreatedUI = uiAdd<TwitchCloneCreatedUI>("TwitchCloneCreatedUI", r);
        cloneCreated.gameObject.AddComponent<Animator>();
        uiText("CloneCreatedLabel", cloneCreated.transform, "CLONE CREATED");
        // The username label starts empty, beside the fixed CLONE CREATED text.
        cloneCreated.UsernameLabel = uiText("CloneCreatedUsernameLabel", cloneCreated.transform);
    }

    private static TutorialOverlay uiTutorial(string name, Transform r, string text)
    {
        // Child names are the overlay name plus Label or OKButton, so each overlay must have a
        // unique name.
        var overlay = uiAdd<TutorialOverlay>(name, r);
        uiText(name + "Label", overlay.transform, text);
        uiButton(name + "OKButton", overlay.transform, "OK", overlay.OnOKClicked);
        return overlay;
    }

    // An active UI object with a RectTransform of the given size.
    private static GameObject uiNode(string name, Transform parent, float width = 0f, float height = 0f)
    {
        // Unity turns the object's Transform into a RectTransform when one is added. A width and
        // height of zero give an empty rect.
        var go = node(name, parent);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return go;
    }

    private static T uiAdd<T>(string name, Transform parent, float width = 0f, float height = 0f) where T : Component
    {
        // The component goes on the same object as the RectTransform, which uiNode sized.
        return uiNode(name, parent, width, height).AddComponent<T>();
    }

    private static T uiPrefab<T>(string name) where T : Component
    {
        // Unlike uiNode, no size is set, so the RectTransform keeps its default.
        var go = prefab(name);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    private static Text uiText(string name, Transform parent, string text = "")
    {
        var label = uiAdd<Text>(name, parent);
        // The label defaults to empty text.
        label.text = text;
        return label;
    }

    private static Button uiButton(string name, Transform parent, string label, UnityAction onClick)
    {
        var button = uiAdd<Button>(name, parent);
        // The label Text shares the Button's object.
        button.gameObject.AddComponent<Text>().text = label;
        button.onClick.AddListener(onClick);
        return button;
    }

    private static ITweenHash uiTween(float timeToTravel)
    {
        // A new instance is made on every call, so no two fields share a hash.
        return new ITweenHash { TimeToTravel = timeToTravel };
    }
}
