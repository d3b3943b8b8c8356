/*
 * Drives the arena and town scenes through simulated input and checks the developer console, the
 * debug keys, the camera controls, the HUD windows and the town's way into the arena. Each test
 * boots its scene through GameTest, then feeds GamePlayer command strings such as key names, type,
 * click, hover, drag, scroll and wait-for-frames. It then reads back scene objects or the rendered
 * screen text. The Console helper opens the console once and submits every line, so the text it
 * returns holds all the replies for the test to search.
 */
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class ConsoleHudTests
{
    // Opens the console with the back-quote key and runs each line with Enter; returns the console's text.
    static string Console(params string[] lines)
    {
        // The 30-frame wait comes before any typing, and each line gets 2 frames after Enter
        // before the next one is typed.
        GameTest.Run("BackQuote", "wait 30");
        foreach (string line in lines)
        {
            GameTest.Run("type " + line, "Return", "wait 2");
        }
        return GamePlayer.Find("Console Text").GetComponent<TextMeshProUGUI>().text;
    }

    static string Scene()
    {
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void ConsoleCommandsActOnTheFight()
    {
        GameTest.Boot("arenatest1");
        ResourceControllerBase life = GameManager.manager.playerController_2.resourceDictionary[ResourceType.Life];
        float before = life.currentValue;
        // After these four lines, player 2 has taken 5 damage, the skill point text reads 3, the
        // arena shop is enabled with 6 elements, and player 2 is gone, as the asserts below check.
        string text = Console("d 2 5", "sp 3", "shop 1", "k 2");
        Assert.Contains("5 damage applied to player 2", text);
        Assert.True(life.currentValue < before);
        Assert.Equal("3", HUDManager.manager.skillTreeCanvasController.skillPointText.text);
        Assert.Contains("Arena Shop Enabled", text);
        Assert.Equal(6, ShopManager.manager.townShops[0].shopElements.Count);
        Assert.Contains("Killed player2", text);
        Assert.Null(GameManager.manager.playerController_2);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void ConsoleAnswersMalformedCommandsAndKeepsHistory()
    {
        GameTest.Boot("arenatest1");
        string text = Console("foo", "", "d 1", "d 1 x", "sp x", "tp", "shop", "k 3");
        Assert.Contains("foo is not a recognized command.", text);
        // Splitting on the phrase yields one more piece than it has occurrences, so Length - 1
        // counts them. Here both "d 1" and "d 1 x" must fail as damage commands.
        Assert.Equal(2, text.Split("Invalid damage command").Length - 1);
        Assert.Contains("Invalid skillpoint command", text);
        Assert.Contains("Invalid teleport command", text);
        Assert.Contains("Invalid enable_arena_shop command", text);
        // "k 3" names no existing player, so player 2 must still be alive.
        Assert.True(GameManager.manager.playerController_2);
        // Two Up presses step back through the history from the last submitted line, "k 3", to the
        // one before it, "shop".
        GameTest.Run("UpArrow", "UpArrow");
        Assert.Equal("shop", GamePlayer.Find("Console Input").GetComponent<TMP_InputField>().text);
        GameTest.Run("Escape", "type tp 1", "Return", "wait 10");
        Assert.Equal("Town", Scene());
        // Once in Town, the console still opens but refuses the arena-only shop command.
        Assert.Contains("only valid in arena scene", Console("shop 1"));
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void DebugKeysScaleTimeAndThePanelTeleports()
    {
        GameTest.Boot("arenatest1");
        // PageUp raises the time scale from 1 to 1.2 and reports it in the error text. End sets it
        // to 0, and Home followed by Keypad0 brings it back to 1.
        GameTest.Run("PageUp");
        Assert.Equal(1.2f, Time.timeScale);
        Assert.Contains("Error Text: Time Scale: 1.2", GamePlayer.Screen());
        GameTest.Run("End");
        Assert.Equal(0f, Time.timeScale);
        GameTest.Run("Home", "Keypad0");
        Assert.Equal(1f, Time.timeScale);
        // In the arena, the teleport panel offers no button leading to the arena itself, only the
        // town one.
        Assert.Null(GameObject.Find("Arena Teleport Button"));
        GameTest.Run("click Town Teleport Button", "wait 10");
        Assert.Equal("Town", Scene());
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void CameraZoomsDragsAndTogglesAgainAfterADeath()
    {
        GameTest.Boot("arenatest1");
        CinemachineVirtualCamera lens = GamePlayer.Find("Arena Virtual Camera").GetComponent<CinemachineVirtualCamera>();
        // Two scroll steps, given 200 frames to settle, leave the orthographic size at 8.
        GameTest.Run("scroll 2", "wait 200");
        Assert.Equal(8f, lens.m_Lens.OrthographicSize);
        Transform follow = GamePlayer.Find("Camera Target Group").transform;
        float x = follow.position.x;
        // Leaving auto mode lets the drag from Cell 6 to Cell 7 move the camera target group the
        // other way, by more than one unit toward negative x. A second identical drag must move it
        // by the same amount again, checked to two decimals.
        GameTest.Run("click Auto Camera Button", "drag Cell 6 > Cell 7");
        Assert.False(ArenaCameraController.isAutoCameraMode);
        float moved = follow.position.x - x;
        GameTest.Run("drag Cell 6 > Cell 7");
        Assert.True(moved < -1f);
        Assert.Equal(x + 2f * moved, follow.position.x, 2);
        // After the "k 1" and "res" console lines and 20 frames, the auto camera button must still
        // switch auto mode off.
        Console("k 1", "res");
        GameTest.Run("wait 20", "click Auto Camera Button");
        Assert.False(ArenaCameraController.isAutoCameraMode);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void HudWindowsOpenResizeAndShowTheirContent()
    {
        GameTest.Boot("arenatest1");
        CanvasGroup log = GamePlayer.Find("Battle Log Window").GetComponent<CanvasGroup>();
        // B shows the battle log, and dragging its resize corner onto the log text grows the
        // window to 600 by 300.
        GameTest.Run("B", "drag ResizeCorner Battle Log Text");
        Assert.Equal(1f, log.alpha);
        Assert.Equal(new Vector2(600f, 300f), ((RectTransform)log.transform).sizeDelta);
        // The X button brings the log's alpha back to 0, and after P the NPC stat display is still
        // not interactive.
        GameTest.Run("click Battle Log X Button", "P");
        Assert.Equal(0f, log.alpha);
        Assert.False(GamePlayer.Find("NPC Stat Display").GetComponent<CanvasGroup>().interactable);
        Assert.InRange(GamePlayer.Find("Next Turn Actions").transform.childCount, 1, 3);
        // Clicking a term button fills the description with that term's text, here one that starts
        // with "Town: ".
        GameTest.Run("click Term Button(Clone)");
        Assert.StartsWith("Town: ", GamePlayer.Find("Description").GetComponent<Text>().text);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void TownTooltipAndFighterPickerStartTheArena()
    {
        GameTest.Boot("Town");
        GameTest.Run("hover Sign");
        Assert.True(GamePlayer.Find("Arena tooltip"));
        // Picking NPC 1 in the fight modal tints its button red, and Start Game then loads
        // arenatest1.
        GameTest.Run("click Fight Modal Button", "click NPC Button 1");
        Assert.Equal(Color.red, GamePlayer.Find("NPC Button 1").GetComponent<Image>().color);
        GameTest.Run("click Start Game Button", "wait 10");
        Assert.Equal("arenatest1", Scene());
        GameTest.AssertNoErrors();
    }
}
