// The Town scene (build scene 1), made in code as the scene holds it: the managers and HUD, the player, the
// camera, the walkable ground, the NPCs with their buildings (shop, stash) and the town's windows (dialogue,
// fight modal).
using System.Collections.Generic;
using HUDExtensionMethods;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the Town scene's objects in a fixed order; Scenes.Build reaches it for the name "Town".
/// </summary>
public static class TownScene
{
    public static void Build()
    {
        // The managers, the game manager and the HUD canvas come first, because the player is
        // stored on the game manager and every window below is parented to the HUD's transform.
        Hud.BuildManagers();
        GameManager gameManager = Hud.BuildGameManager();
        HUDManager hud = Hud.BuildCanvas(true);
        // The player starts at height 5, the same y as the ground, the camera and every clickable
        // below.
        gameManager.playerController_1 = Hud.Player("Player", new Vector3(0f, 5f, 0f));
        BuildCamera();
        TownManager townManager = Hud.Node("TownManager", null).AddComponent<TownManager>();
        townManager.questionMark = Hud.AssetAt<Sprite>("Art/QuestionMark");
        townManager.exclamationMark = Hud.AssetAt<Sprite>("Art/ExclamationMark");

        GameObject ground = Hud.Node("Walkable Area", null);
        // A 120 by 6 box centred at (0, 5) spans x from -60 to 60 and y from 2 to 8, the same x
        // range as the camera bounds set in BuildCamera.
        ground.AddComponent<BoxCollider2D>().size = new Vector2(120f, 6f);
        ground.transform.position = new Vector3(0f, 5f, 0f);
        ground.AddComponent<WalkableArea>();

        Transform root = hud.transform;
        BuildDialogueWindow(root);
        GameObject fightModal = BuildFightModal(root);
        AlphaCanvas alphaCanvas = Hud.Node("Alpha Canvas", root).AddComponent<AlphaCanvas>();
        alphaCanvas.welcomeWindow = Hud.Ui("Welcome Window", root, typeof(Image));
        // The Okay button is made under the welcome window before the window is switched off, so
        // it is hidden along with it.
        Hud.MakeButton("Okay Button", alphaCanvas.welcomeWindow.transform, "Okay", () => alphaCanvas.WelcomeOkayButton());
        alphaCanvas.welcomeWindow.SetActive(false);
        alphaCanvas.fightModalWindow = fightModal;
        // Each list holds one fighter, so each picker below gets exactly one button.
        alphaCanvas.preBuiltPlayers = new List<GameObject> { Hud.AssetAt<GameObject>("Prefabs/Characters/Player") };
        alphaCanvas.preBuiltNPCs = new List<GameObject> { Resources.Load<GameObject>("Creatures/NPC_humanoid_blank") };
        // The pickers read the lists assigned just above and parent their groups to the fight
        // modal, so the modal and the lists must exist first.
        FighterPicker("Player", fightModal.transform, alphaCanvas, alphaCanvas.preBuiltPlayers, true);
        FighterPicker("NPC", fightModal.transform, alphaCanvas, alphaCanvas.preBuiltNPCs, false);
        Hud.MakeButton("Start Game Button", fightModal.transform, "Start Game", () => alphaCanvas.StartGame());

        BuildBuildings();
    }

    // One button a pre-built fighter, each side in its own group, so that one of each side stays chosen.
    static void FighterPicker(string side, Transform parent, AlphaCanvas alphaCanvas, List<GameObject> fighters, bool isPlayer)
    {
        Transform group = Hud.Ui(side + " Picker", parent).transform;
        // Buttons are named from 1 but store indexes from 0: with one player fighter the only
        // button is "Player Button 1", carrying index 0 and the fighter's name as its label.
        for (int i = 0; i < fighters.Count; i++)
        {
            Button button = Hud.MakeButton(side + " Button " + (i + 1), group, fighters[i].name);
            FightModalButton fightModalButton = button.gameObject.AddComponent<FightModalButton>();
            fightModalButton.fightModal = alphaCanvas;
            fightModalButton.index = i;
            fightModalButton.isPlayer = isPlayer;
            // The listener is the component's own OnClick, which carries the index and side set
            // just above.
            button.onClick.AddListener(fightModalButton.OnClick);
        }
    }

    static void BuildCamera()
    {
        GameObject cameraObject = Hud.Node("Main Camera", null);
        cameraObject.tag = "MainCamera";
        // With z at -10 the camera sits in front of sprites at z 0; an orthographic size of 5 is
        // half the view height, so the view spans y from 0 to 10 around y 5.
        cameraObject.transform.position = new Vector3(0f, 5f, -10f);
        cameraObject.AddComponent<Camera>().orthographicSize = 5f;
        TownCameraController controller = cameraObject.AddComponent<TownCameraController>();
        controller.smoothSpeed = 10f;
        controller.xOffset = 2f;
        // The bounds sit at x -60 and 60, the two ends of the walkable area's collider.
        controller.leftBound = Hud.Node("Left Bound", null, typeof(SpriteRenderer));
        controller.leftBound.transform.position = new Vector3(-60f, 5f, 0f);
        controller.rightBound = Hud.Node("Right Bound", null, typeof(SpriteRenderer));
        controller.rightBound.transform.position = new Vector3(60f, 5f, 0f);
    }

    static void BuildDialogueWindow(Transform root)
    {
        GameObject window = Hud.Window("Dialogue Window", root);
        DialogueManager dialogue = window.AddComponent<DialogueManager>();
        dialogue.NPCNameText = Hud.TmpLabel("NPC Name", window.transform);
        dialogue.NPCTextDisplay = Hud.TmpLabel("NPC Text", window.transform);
        dialogue.dialogueOptionsContainer = (RectTransform)Hud.Ui("Dialogue Options", window.transform).transform;
        // The option prefab is taken from Hud.Find by name, not built here.
        dialogue.dialogueOptionPrefab = Hud.Find("Dialogue Option");
        window.GetComponent<CanvasGroup>().SetState(false);
    }

    static GameObject BuildFightModal(Transform root)
    {
        // The Fight button is parented to the HUD root rather than to the modal, so it stays
        // visible while the modal is closed; the controller gets it as fightModalButton.
        Button fightButton = Hud.MakeButton("Fight Modal Button", root, "Fight");
        GameObject window = Hud.Window("Fight Modal", root);
        FightModalController fightModal = window.AddComponent<FightModalController>();
        // The field names are plain strings, so the compiler does not check them against
        // FightModalController's fields.
        Hud.Set(fightModal, "questFightLinePrefab", Hud.Find("Quest Fight Line"));
        Hud.Set(fightModal, "questFightListTransform", Hud.Ui("Quest Fight List", window.transform).transform);
        Hud.Set(fightModal, "descriptionText", Hud.TmpLabel("Description", window.transform));
        Hud.Set(fightModal, "rewardText", Hud.TmpLabel("Reward", window.transform));
        Hud.Set(fightModal, "fightModalButton", fightButton);
        Hud.Set(fightModal, "startButton", Hud.MakeButton("Start Button", window.transform, "Start"));
        Hud.Set(fightModal, "xButton", Hud.MakeButton("X Button", window.transform, "X"));
        window.GetComponent<CanvasGroup>().SetState(false);
        // The returned window is stored as the AlphaCanvas fight modal and parents both fighter
        // pickers and the Start Game button.
        return window;
    }

    // The clickable town: one NPC for each NPC asset, the shop and the stash.
    static void BuildBuildings()
    {
        // NPCs are placed 8 units apart from x = -6: three NPC assets land at -6, 2 and 10, while
        // the shop and stash sit at fixed x 5 and 8.
        float x = -6f;
        // Each NPC asset found gets one clickable named after its displayName; with none, only the
        // shop, the stash and the sign are made.
        foreach (NPC npc in Resources.LoadAll<NPC>("../Data/NPCs"))
        {
            TownNPCController controller = Clickable<TownNPCController>(npc.displayName, x);
            controller.npcData = npc;
            controller.iconRenderer = Hud.Node("Status Icon", controller.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            x += 8f;
        }
        TownShopController shop = Clickable<TownShopController>("Shop", 5f);
        // The shop's item count is set to 6 by field name, and its element list starts empty.
        Hud.Set(shop, "itemCount", 6);
        shop.shopElements = new List<ShopElement>();
        Clickable<TownStashController>("Stash", 8f);
        // The sign gets a collider and a tooltip reading "Arena" but no TownClickableBase
        // component, and unlike Clickable it leaves its tooltip position where Hud.Node put it.
        GameObject sign = Hud.Node("Sign", null, typeof(SpriteRenderer));
        sign.transform.position = new Vector3(-30f, 5f, 0f);
        sign.AddComponent<BoxCollider2D>().size = new Vector2(2f, 3f);
        sign.AddComponent<ToolTipInterface>().customTooltipPosition = Hud.Node("Tooltip Position", sign.transform);
        sign.AddComponent<GameObjectTextTooltip>().text = "Arena";
    }

    /// <summary>
    /// Each clickable is a sprite at (x, 5) with a 2 by 4 collider and a tooltip anchor 3 units
    /// above it; T is added last, so the collider and ToolTipInterface already exist when it is
    /// attached.
    /// </summary>
    static T Clickable<T>(string name, float x) where T : TownClickableBase
    {
        GameObject go = Hud.Node(name, null, typeof(SpriteRenderer));
        go.transform.position = new Vector3(x, 5f, 0f);
        go.AddComponent<BoxCollider2D>().size = new Vector2(2f, 4f);
        ToolTipInterface toolTip = go.AddComponent<ToolTipInterface>();
        toolTip.customTooltipPosition = Hud.Node("Tooltip Position", go.transform);
        toolTip.customTooltipPosition.transform.localPosition = new Vector3(0f, 3f, 0f);
        return go.AddComponent<T>();
    }
}
