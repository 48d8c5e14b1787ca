// The "GamePlay" scene: the camera with the controller, the canvas with every panel and pop-up.
// The board itself is made by the scene loader (Board.CreateBoard) once the scene is there.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneBuilder;

internal static class GamePlayScene
{
    internal static void Build()
    {
        // The camera scroll first: it must have found the board when the controller, waiting for the same frame, goes on.
        Camera camera = Add<Camera>(null, "Main Camera");
        camera.With<CameraScroll>();
        GameplayController controller = camera.With<GameplayController>();
        Add<EventSystem>(null, "EventSystem");
        Add<AIHelper>(null, "AI Helper");
        AchievementsManager achievements = Add<AchievementsManager>(null, "Achievements Manager");
        Add<SpriteRenderer>(null, "Selection Shade").With<SelectionShade>();
        Add<AudioSource>(null, "Music").With<MusicOnOff>().With<GamePlayeSoundtrackRandomizer>();

        Canvas canvas = Add<Canvas>(null, "Canvas");
        canvas.With<RectTransform>();
        canvas.With<CanvasScaler>();
        canvas.With<MainCanvasManager>().Set("canvasRectTransform", canvas.transform).Set("canvasScaler", canvas.GetComponent<CanvasScaler>());

        Add<Button>(canvas, "Menu Button").With<MenuButton>();
        Add<RoundTimer>(canvas, "Round Timer");
        Add<CurrentPlayerPanel>(canvas, "Current Player Panel");
        Add<PlayersPanel>(canvas, "Players Panel").Set("playerLinePrefab", Prefab("Gameplay Prefabs/Player Line").GetComponent<Text>());
        BuildCards(Add<CardsPanel>(canvas, "Cards Panel"));
        BuildBid(Add<BidAndOrderPanel>(canvas, "Bid And Order Panel"));
        Add<ExpectedActionsPanel>(canvas, "Expected Actions Panel").Set("actionViewPrefab", Prefab("Cards/ActionView").GetComponent<ActionView>());
        Add<ChoosePlayerPanel>(canvas, "Choose Player Panel");
        Add<ChooseActionsPanel>(canvas, "Choose Actions Panel");
        Add<EndBidWindow>(canvas, "End Bid Window");
        Add<LastRoundNotificationPanel>(canvas, "Last Round Notification Panel");
        Add<EndGamePanel>(canvas, "End Game Panel")
            .Set("playerResultViewPrefab", Prefab("Gameplay Prefabs/Player Game Result Data View").GetComponent<PlayerResultDataView>());
        // The achievements panel's chat is not used in a game.
        AchievementsPanel achievementsPanel = Add<AchievementsPanel>(canvas, "Achievements Panel");
        achievementsPanel.Set("achievementsManager", achievements).Set("achievementViewPrefab", Prefab("Gameplay Prefabs/Achievement View"))
                         .Set("chatPanel", Add<ChatPanel>(achievementsPanel, "Chat Panel").Inactive());
        Add<TutorialController>(null, "Tutorial Controller").Set("tutorialMessageView", Add<TutorialMessageView>(canvas, "Tutorial Message View")
            .Set("imageWithLabelPrefab", Prefab("Gameplay Prefabs/Image With Label")));

        // The hint closes when its body is clicked.
        HintPanel hint = Add<HintPanel>(canvas, "Hint Panel");
        CanvasGroup hintGroup = Add<CanvasGroup>(hint, "Hint");
        Add<Button>(hintGroup, "Hint Body").onClick.AddListener(hint.OnHintBodyClicked);
        hint.Set("hintCanvasGroup", hintGroup).Set("hintTextLabel", Add<Text>(hintGroup, "Hint Text"));

        // The action phase controls; the end turn button's parent is hidden outside the action phase.
        Button undo = Add<Button>(canvas, "Undo Button");
        undo.onClick.AddListener(controller.OnUndoMoveClicked);
        Button endTurn = Add<Button>(Add<RectTransform>(canvas, "End Turn"), "End Turn Button");
        endTurn.onClick.AddListener(controller.OnEndTurnClicked);
        Button showResults = Add<Button>(canvas, "Show Results Button");
        controller.Set("undoMoveButton", undo).Set("endTurnButton", endTurn).Set("endTurnButtonGlowAnimator", endTurn.With<Animator>())
                  .Set("showResultsButton", showResults).Set("showResultsGlowAnimator", showResults.With<Animator>());

        PopUp<PopUpWindowWithMessage>(canvas, "Pop Up Window With Message");
        PopUp<PopUpWindowPlayerTurn>(canvas, "Pop Up Window Player Turn");
        PopUp<PopUpWindowPlayerSurrender>(canvas, "Pop Up Window Player Surrender");
        PopUp<LoadingPopUpWindow>(canvas, "Loading Pop Up Window");
        PopUp<PopUpGameplayMenu>(canvas, "Pop Up Gameplay Menu");
    }

    // The small cards (and the expansion cards) on the panel; a clicked one is shown big.
    private static void BuildCards(CardsPanel cards)
    {
        // The expansion card views the panel keeps are the ones it makes when one is shown.
        cards.Set("bigBuilldersCardView", Add<BigBuildersCardView>(cards, "Big Builders Card").Inactive())
             .Set("bigSettlersCardView", Add<BigSettlersCardView>(cards, "Big Settlers Card").Inactive());
        cards.Set("bigCardViewPrefab", Prefab("Gameplay Prefabs/Big Card View"))
             .Set("bigBuildersCardPrefab", Prefab("Gameplay Prefabs/Big Builders Card"))
             .Set("bigSettlersCardPrefab", Prefab("Gameplay Prefabs/Big Settlers Card"));
        Add<SmallCardsPanel>(cards, "Small Cards Panel")
            .Set("smallCardViewPrefab", Prefab("Gameplay Prefabs/Small Card View"))
            .Set("smallCardBackgroundPrefab", Prefab("Gameplay Prefabs/Small Card Background"))
            .Set("cardCostSlotPrefab", Prefab("Gameplay Prefabs/Card Cost Slot"));
        SmallExpansionCardsPanel expansion = Add<SmallExpansionCardsPanel>(cards, "Small Expansion Cards Panel");
        SmallSettlersCardView settlers = Add<Button>(expansion, "Settlers Card").With<SmallSettlersCardView>();
        Own<CardCostIcon>(settlers, "cardCostIcon");
        expansion.Set("smallBuildersCardView", Add<Button>(expansion, "Builders Card").With<SmallBuildersCardView>())
                 .Set("smallSettlersCardView", settlers);
    }

    // The bid, its result and the choice of the first player share the order view and have a control strip each.
    private static void BuildBid(BidAndOrderPanel bid)
    {
        BidOrderView order = Add<BidOrderView>(bid, "Order View");
        List<RectTransform> markers = new List<RectTransform>();
        for (int i = 0; i < 12; i++)
            markers.Add(Add<RectTransform>(order, "Position Marker " + (i + 1)));
        order.Set("positionMarkers", markers)
             .Set("playerBidOrderSlotPrefab", Prefab("Gameplay Prefabs/Player Bid Order Slot"))
             .Set("playerBidOrderViewPrefab", Prefab("Gameplay Prefabs/Player Order View"));
        // The bid's buttons can be silenced, so they carry their click sound.
        BidControlPanel control = Add<BidControlPanel>(bid, "Bid Control Panel");
        foreach (string name in new[] { "decreaseButton", "increaseButton" })
            control.Set(name, Add<Button>(control, name).With<PlaySoundOnClick>().GetComponent<Button>());
        bid.Set("orderView", order).Set("bidControlPanel", control).Set("windowTitleLabelLocalization", Label(bid, "Title", "BidTitle").GetComponent<Localize>());
    }
}
