// The arena scene (build scene 2, "arenatest1"), made in code as the scene holds it: the managers and HUD, the
// player character, the camera rig and the grid of cells. The opponents come from GameManager's round queue.
using Cinemachine;
using UnityEngine;

public static class ArenaScene
{
    public static void Build()
    {
        Hud.BuildManagers();
        GameManager gameManager = Hud.BuildGameManager();
        gameManager.playerController_2 = Opponent();
        Hud.BuildCanvas(false);
        gameManager.playerController_1 = Hud.Player("Player", new Vector3(-8f, 4f, 0f));
        BuildCamera();
        BuildGrid();
        Hud.Node("VFXAssetManager", null, typeof(VFXAssetManager));
        BuildShop();
    }

    // The shop that the console's enable_arena_shop command fills and shows as shop 0; nothing to click in the arena.
    static void BuildShop()
    {
        GameObject go = Hud.Node("Arena Shop", null, typeof(ToolTipInterface));
        TownShopController shop = go.AddComponent<TownShopController>();
        Hud.Set(shop, "itemCount", 6);
        shop.shopElements = new System.Collections.Generic.List<ShopElement>();
    }

    // The scene's second fighter, which GameManager discards for the first opponent of its round queue.
    static UserController Opponent()
    {
        GameObject opponent = Object.Instantiate(Resources.Load<GameObject>("Creatures/NPC_humanoid_blank"));
        opponent.name = "Opponent";
        opponent.transform.position = new Vector3(8f, 4f, 0f);
        opponent.SetActive(false);
        return opponent.GetComponent<UserController>();
    }

    static void BuildCamera()
    {
        GameObject cameraObject = Hud.Node("Main Camera", null);
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0f, 5f, -10f);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographicSize = 10f;

        GameObject group = Hud.Node("Camera Target Group", null);
        CinemachineTargetGroup targetGroup = group.AddComponent<CinemachineTargetGroup>();
        targetGroup.m_Targets = new CinemachineTargetGroup.Target[2];
        targetGroup.m_Targets[0].weight = 1f;
        targetGroup.m_Targets[1].weight = 1f;

        CinemachineVirtualCamera virtualCamera = Hud.Node("Arena Virtual Camera", null).AddComponent<CinemachineVirtualCamera>();
        virtualCamera.m_Lens.OrthographicSize = 10f;
        virtualCamera.Follow = group.transform;

        GameObject confiner = Hud.Node("Camera Confiner", null);
        confiner.AddComponent<BoxCollider2D>().size = new Vector2(48f, 30f);
        CompositeCollider2D composite = confiner.AddComponent<CompositeCollider2D>();

        ArenaCameraController controller = cameraObject.AddComponent<ArenaCameraController>();
        controller.cameraTargetGroup = targetGroup;
        controller.cameraFollowRef = targetGroup;
        controller.mainArenaCamera = virtualCamera;
        controller.cameraConfiner = composite;
    }

    static void BuildGrid()
    {
        GameObject gridObject = Hud.Node("Grid", null);
        GameObject floor = Hud.Node("Floor", gridObject.transform);
        BoxCollider2D floorCollider = floor.AddComponent<BoxCollider2D>();
        GridSystem grid = gridObject.AddComponent<GridSystem>();
        grid.cell = Hud.AssetAt<GameObject>("Prefabs/Grid/Cell");
        grid.floorCollider = floorCollider;
        grid.defaultCellHighlightColor = new Color(1f, 1f, 1f, 0.5f);
        grid.rngCellHighlightColor = new Color(1f, 0.5f, 0f, 0.5f);
    }
}
