using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class ConsoleHudTests
{
    readonly ITestOutputHelper output;
    public ConsoleHudTests(ITestOutputHelper output) { this.output = output; }

    static string ConsoleText()
    {
        return GamePlayer.Find("Console Text").GetComponent<TextMeshProUGUI>().text;
    }

    [Theory]
    [InlineData("r")]
    [InlineData("r 1")]
    [InlineData("c")]
    [InlineData("f")]
    [InlineData("f 2")]
    [InlineData("reb")]
    [InlineData("end")]
    [InlineData("end 2")]
    [InlineData("sp")]
    [InlineData("sp x")]
    [InlineData("sp 3")]
    [InlineData("tp")]
    [InlineData("tp 1")]
    [InlineData("shop 1")]
    [InlineData("shop 0")]
    [InlineData("res")]
    [InlineData("k")]
    [InlineData("d 1")]
    [InlineData("d 1 x")]
    public void Each(string cmd)
    {
        GameTest.Boot("arenatest1");
        GameTest.Run("BackQuote", "wait 30", "type " + cmd, "Return", "wait 60");
        if (GamePlayer.Find("Console Text") != null) output.WriteLine(ConsoleText());
        output.WriteLine("scene=" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " lock=" + HUDManager.isHotKeyLock);
        output.WriteLine(GameTest.errors.ToString());
        output.WriteLine(string.Join("\n", GameTest.log.ToString().Split('\n').Where(l => !l.Contains("Loaded")).Take(40)));
    }

    [Fact]
    public void Explore2()
    {
        GameTest.Boot("arenatest1");
        var bl = GamePlayer.Find("Battle Log Window").GetComponent<CanvasGroup>();
        output.WriteLine("bl alpha " + bl.alpha);
        GameTest.Run("B");
        output.WriteLine("bl alpha " + bl.alpha);
        var npc = GamePlayer.Find("NPC Stat Display").GetComponent<CanvasGroup>();
        output.WriteLine("npc " + npc.alpha + npc.interactable);
        GameTest.Run("P");
        output.WriteLine("npc " + npc.alpha + npc.interactable);
        GameTest.Run("Keypad0");
        output.WriteLine("debug panel " + (GamePlayer.Find("Debug Panel") != null));
        GameTest.Run("PageUp", "wait 1");
        output.WriteLine("timescale " + Time.timeScale);
        output.WriteLine(GamePlayer.Screen());
        GameTest.Run("Home");
        output.WriteLine("auto " + ArenaCameraController.isAutoCameraMode + " lens " + GamePlayer.Find("Arena Virtual Camera").GetComponent<Cinemachine.CinemachineVirtualCamera>().m_Lens.OrthographicSize);
        GameTest.Run("click Auto Camera Button");
        output.WriteLine("auto " + ArenaCameraController.isAutoCameraMode);
        output.WriteLine("ai cur " + GamePlayer.Find("Current Actions").transform.childCount + " next " + GamePlayer.Find("Next Turn Actions").transform.childCount);
        GameTest.Run("click End Turn Button", "wait 200");
        output.WriteLine("ai cur " + GamePlayer.Find("Current Actions").transform.childCount + " next " + GamePlayer.Find("Next Turn Actions").transform.childCount);
        GameTest.Run("hover Cell 3", "wait 2");
        output.WriteLine("tooltip children " + GamePlayer.Find("ToolTip Parent").transform.childCount);
        GameTest.Run("click Term Button(Clone)");
        output.WriteLine("desc " + GamePlayer.Find("Description").GetComponent<UnityEngine.UI.Text>().text);
        output.WriteLine(GameTest.errors.ToString());
        foreach (var go in Engine.AllObjects) if (go.name.StartsWith("Cell")) { output.WriteLine(go.name); break; }
    }

    [Fact]
    public void Explore3()
    {
        GameTest.Boot("Town");
        GameTest.Run("hover Trainer", "wait 2");
        output.WriteLine("tooltip children " + GamePlayer.Find("ToolTip Parent").transform.childCount);
        GameTest.Run("hover Turn Text", "wait 2");
        GameTest.Run("Keypad0");
        output.WriteLine("debug panel " + (GamePlayer.Find("Debug Panel") != null));
        output.WriteLine(GameTest.errors.ToString());
        output.WriteLine(GamePlayer.Screen());
    }

    [Fact]
    public void Explore4()
    {
        GameTest.Boot("arenatest1");
        var vc = GamePlayer.Find("Arena Virtual Camera").GetComponent<Cinemachine.CinemachineVirtualCamera>();
        var tg = GamePlayer.Find("Camera Target Group").transform;
        GameTest.Run("scroll 2", "wait 100");
        output.WriteLine("lens " + vc.m_Lens.OrthographicSize + " tg " + tg.position);
        GameTest.Run("click Auto Camera Button", "drag Player Cell 9", "wait 2");
        output.WriteLine(GameTest.errors.ToString());
        foreach (var go in Engine.AllObjects) if (go.transform.parent == null || go.name.StartsWith("Cell")) output.WriteLine(go.name + " " + go.activeInHierarchy + " " + go.transform.position);
        output.WriteLine("auto " + ArenaCameraController.isAutoCameraMode + " tg " + tg.position + " player " + GameManager.manager.playerController_1.transform.position);
        GameTest.Run("B", "drag ResizeCorner Battle Log Text");
        output.WriteLine("log size " + ((RectTransform)GamePlayer.Find("Battle Log Window").transform).sizeDelta);
        GameTest.Run("click Battle Log X Button");
        output.WriteLine("log alpha " + GamePlayer.Find("Battle Log Window").GetComponent<CanvasGroup>().alpha);
        GameTest.Run("BackQuote", "wait 30", "type shop 1", "Return", "wait 2", "BackQuote", "wait 30");
        output.WriteLine(ConsoleText());
        output.WriteLine("lock " + HUDManager.isHotKeyLock);
        GameTest.Run("Keypad0");
        output.WriteLine("town btn " + (GamePlayer.Find("Town Teleport Button") != null));
        GameTest.Run("click Town Teleport Button", "wait 20");
        output.WriteLine("scene=" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        GameTest.Run("hover Sign", "wait 2");
        output.WriteLine("tooltip children " + GamePlayer.Find("ToolTip Parent").transform.childCount);
        GameTest.Run("click Fight Modal Button", "click Player Button 1", "click NPC Button 1");
        output.WriteLine("sel " + Object.FindObjectOfType<AlphaCanvas>().selectedPlayer + " color " + GamePlayer.Find("NPC Button 1").GetComponent<UnityEngine.UI.Image>().color);
        GameTest.Run("click Start Game Button", "wait 20");
        output.WriteLine("scene=" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        output.WriteLine(GameTest.errors.ToString());
    }

    [Fact]
    public void Explore()
    {
        GameTest.Boot("arenatest1");
        GameTest.Run("BackQuote", "wait 30", "type help", "Return", "wait 2", "type foo", "Return", "wait 2", "type d 2 5", "Return", "wait 2", "type k 2", "Return", "wait 2", "UpArrow");
        output.WriteLine(ConsoleText());
        output.WriteLine("input=" + GamePlayer.Find("Console Input").GetComponent<TMP_InputField>().text);
        output.WriteLine(GameTest.errors.ToString());
    }
}
