// The start's scene: what the Unity editor would load for the scripts in src/. The objects with the names and
// tags that the scripts look up, their components and public fields, the screens under one parent with only
// "Login" active, and the prefabs as active objects under an inactive holder.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build puts the objects straight under Engine.roots or under three parents, "Prefabs",
/// "ScriptHolder" and "Canvas", and sets many fields by hand before calling fill. Fill skips any
/// field that is not null, so that order decides which object a field ends up pointing at.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// The ids of the units in the game server's data, one UnitConfigController each.
    /// </summary>
    public static readonly string[] unitIds = { "Swordsman", "Archer", "Scout", "Donkey" };

    public static void build()
    {
        // Empties the list that CommandHost.find searches by root name, so a second build does not
        // leave the old roots findable by name.
        Engine.roots.Clear();
        GameObject prefabs = new GameObject("Prefabs");
        // The holder is inactive, so the prefab children below it are inactive in the hierarchy
        // even though each keeps activeSelf true.
        prefabs.SetActive(false);
        GameObject castlePrefab = child(prefabs, "Castle");
        castlePrefab.AddComponent<SpriteRenderer>();
        fill(castlePrefab.AddComponent<CastleController>());
        GameObject scoreBoxPrefab = child(prefabs, "ScoreBox");
        ((RectTransform)scoreBoxPrefab.transform).rect.height = 60;
        fill(scoreBoxPrefab.AddComponent<ScoreBoxController>());
        GameObject trainingBoxPrefab = child(prefabs, "TrainingBox");
        ((RectTransform)trainingBoxPrefab.transform).rect.width = 130;
        fill(trainingBoxPrefab.AddComponent<TrainingBoxController>());
        GameObject shopItemPrefab = child(prefabs, "ShopItem");
        // This item is filled only after shoppingCartController is set. Filling it here would give
        // that GameObject field a new child named shoppingCartController under the prefab, not the
        // Shop screen.
        ShopItemController shopItem = shopItemPrefab.AddComponent<ShopItemController>();

        GameObject scriptHolder = tagged("ScriptHolder");
        NavigationController navigation = scriptHolder.AddComponent<NavigationController>();
        ErrorHandler errorHandler = scriptHolder.AddComponent<ErrorHandler>();
        // The dialog is assigned first and passed as the parent, so fill creates the handler's
        // other widgets inside the dialog rather than under ScriptHolder, and skips errorDialog
        // because it is no longer null.
        errorHandler.errorDialog = child(scriptHolder, "ErrorDialog", false);
        fill(errorHandler, errorHandler.errorDialog);
        ConfirmHandler confirmHandler = scriptHolder.AddComponent<ConfirmHandler>();
        confirmHandler.confirmDialog = child(scriptHolder, "ConfirmDialog", false);
        fill(confirmHandler, confirmHandler.confirmDialog);
        fill(tagged("WarehouseHeader").AddComponent<WarehouseController>());
        CastleDetailsController details = tagged("CastleDetails").AddComponent<CastleDetailsController>();
        fill(details);
        // The listener can only be added after fill, because conversationButton is null until fill
        // creates it.
        details.conversationButton.onClick.AddListener(details.showConversation);
        ConversationController conversation = tagged("Conversation").AddComponent<ConversationController>();
        fill(conversation);
        // Fill created the dialog as an active child. It is hidden here, while
        // ConversationController's own object stays active.
        conversation.conversationDialog.SetActive(false);

        // NavigationController.open toggles every sibling of the screen it opens. Each screen must
        // therefore be a direct child of Canvas and is created inactive.
        GameObject canvas = new GameObject("Canvas");
        GameObject login = child(canvas, "Login", false);
        fill(login.AddComponent<Login>());

        navigation.map = child(canvas, "Map", false);
        OnlineMaps onlineMaps = navigation.map.AddComponent<OnlineMaps>();
        onlineMaps.latitude = 47.38;
        onlineMaps.longitude = 8.55;
        navigation.map.AddComponent<OnlineMapsTileSetControl>();
        CastlesController castles = navigation.map.AddComponent<CastlesController>();
        castles.castlePrefab = castlePrefab;
        // The indicator is assigned before fill, so fill keeps it. The loadingIndicator helper has
        // already called hide on it.
        castles.loadingIndicator = loadingIndicator(navigation.map, "loadingIndicator");
        fill(castles);
        // Fill creates the warning active, and it starts hidden.
        castles.warning.SetActive(false);

        navigation.castleOverview = child(canvas, "CastleOverview", false);
        GameObject trainings = child(navigation.castleOverview, "Trainings");
        // The tag is set besides the name, so a lookup by tag finds this object even though it
        // sits under the inactive overview.
        trainings.tag = "Trainings";
        CurrentTrainingsController currentTrainings = trainings.AddComponent<CurrentTrainingsController>();
        currentTrainings.trainingBoxPrefab = trainingBoxPrefab;
        fill(currentTrainings);
        foreach (string unitId in unitIds)
        {
            UnitConfigController unitConfig = child(navigation.castleOverview, unitId).AddComponent<UnitConfigController>();
            unitConfig.unitId = unitId;
            fill(unitConfig);
        }
        UpgradeBuildingController upgrade = child(navigation.castleOverview, "UpgradeBuilding", false).AddComponent<UpgradeBuildingController>();
        // The button lives on a LoadingIndicator object, so one GameObject has both the Button and
        // the indicator. Setting it before fill keeps fill from making a plain button.
        upgrade.upgradeButton = loadingButton(upgrade.gameObject, "upgradeButton").GetComponent<Button>();
        fill(upgrade);
        RecruitUnitController recruit = child(navigation.castleOverview, "RecruitUnit", false).AddComponent<RecruitUnitController>();
        fill(recruit);
        // The slider passes its float value. OnSliderValueChange takes none, so the lambda drops
        // the value, whereas the wood, stone and gold handlers below take the float directly.
        recruit.quantitySlider.onValueChanged.AddListener(value => recruit.OnSliderValueChange());

        HighscoreController highscore = child(canvas, "Highscore", false).AddComponent<HighscoreController>();
        highscore.scoreBoxPrefab = scoreBoxPrefab;
        fill(highscore);

        navigation.trade = child(canvas, "Trade", false);
        TradeController trade = navigation.trade.AddComponent<TradeController>();
        trade.tradeButton = loadingButton(navigation.trade, "tradeButton");
        fill(trade);
        trade.donkey.onValueChanged.AddListener(value => trade.OnSliderUpdateDonkey());
        trade.wood.onValueChanged.AddListener(trade.OnSliderUpdateWood);
        trade.stone.onValueChanged.AddListener(trade.OnSliderUpdateStone);
        trade.gold.onValueChanged.AddListener(trade.OnSliderUpdateGold);

        navigation.espionage = child(canvas, "Espionage", false);
        EspionageController espionage = navigation.espionage.AddComponent<EspionageController>();
        espionage.espionageButton = loadingButton(navigation.espionage, "espionageButton");
        fill(espionage);
        espionage.scoutSlider.onValueChanged.AddListener(value => espionage.OnSliderUpdateScout());

        GameObject shopScreen = child(canvas, "Shop", false);
        ShopController shop = shopScreen.AddComponent<ShopController>();
        shop.shopItemContainerPrefab = shopItemPrefab;
        shop.loadingScreen = loadingIndicator(shopScreen, "loadingScreen");
        shop.loadingScreen.SetActive(false);
        shopItem.shoppingCartController = shopScreen;
        fill(shopItem);
        fill(shop);
        TabController tabs = shopScreen.AddComponent<TabController>();
        // The button list is built in the same order as the tab list, so index i of one matches
        // index i of the other. For example, woodTabContent gets a sibling named woodTabButton
        // that holds an Image.
        tabs.tabs = new List<GameObject> { shop.woodTabContent, shop.stoneTabContent, shop.goldTabContent, shop.bundleTabContent };
        tabs.tabButtons = new List<Image>();
        foreach (GameObject tab in tabs.tabs)
        {
            tabs.tabButtons.Add(child(shopScreen, tab.name.Replace("Content", "Button")).AddComponent<Image>());
        }

        navigation.survey = child(canvas, "Survey", false);
        SurveyController survey = navigation.survey.AddComponent<SurveyController>();
        survey.questionContainers = new List<GameObject>();
        // Nine containers are made, Question0 to Question8. Only 1 to 8 get an AnswerController;
        // Question0 has none.
        for (int i = 0; i < 9; i++)
        {
            survey.questionContainers.Add(child(navigation.survey, "Question" + i));
            if (i > 0)
            {
                fill(survey.questionContainers[i].AddComponent<AnswerController>());
            }
        }

        navigation.missions = child(canvas, "Missions", false);
        navigation.raid = child(canvas, "Raid", false);
        navigation.reinforcement = child(canvas, "Reinforcement", false);
        // Login is switched on last, after every other object and field exists.
        login.SetActive(true);
    }

    private static GameObject tagged(string name)
    {
        // The tag equals the name, for example "WarehouseHeader", which NavigationController finds
        // with FindWithTag.
        GameObject gameObject = new GameObject(name);
        gameObject.tag = name;
        return gameObject;
    }

    private static GameObject child(GameObject parent, string name, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        // Passing false to SetParent keeps the local transform as it is instead of keeping the
        // world position. The child is active unless active is false.
        gameObject.transform.SetParent(parent.transform, false);
        gameObject.SetActive(active);
        return gameObject;
    }

    private static GameObject loadingIndicator(GameObject parent, string name)
    {
        // The indicator is filled and then hidden, and the GameObject is returned so callers can
        // use it as a field value or a button.
        LoadingIndicator indicator = child(parent, name).AddComponent<LoadingIndicator>();
        fill(indicator);
        indicator.hide();
        return indicator.gameObject;
    }

    /// <summary>
    /// A button that shows a LoadingIndicator while its request runs.
    /// </summary>
    private static GameObject loadingButton(GameObject parent, string name)
    {
        GameObject button = loadingIndicator(parent, name);
        button.AddComponent<Button>();
        button.AddComponent<Image>();
        return button;
    }

    /// <summary>
    /// Fills each empty widget or GameObject field with a child named after the field, under the given
    /// object or the component's own. A button gets an Image and a child icon Image.
    /// </summary>
    private static void fill(MonoBehaviour component, GameObject under = null)
    {
        // Only public instance fields are considered. A field is filled when it is null and is
        // either a GameObject or a type in the UnityEngine.UI namespace. For example, a public
        // Slider quantitySlider gets a child "quantitySlider" with a Slider, while a string field
        // is left alone.
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            if (field.GetValue(component) != null || (type != typeof(GameObject) && type.Namespace != "UnityEngine.UI"))
            {
                continue;
            }
            GameObject widget = child(under ?? component.gameObject, field.Name);
            if (type == typeof(Button))
            {
                widget.AddComponent<Image>();
                child(widget, "icon").AddComponent<Image>();
            }
            // A GameObject field gets the bare child; a widget field gets the component that
            // AddComponent adds to that child.
            field.SetValue(component, type == typeof(GameObject) ? widget : widget.AddComponent(type));
        }
    }
}
