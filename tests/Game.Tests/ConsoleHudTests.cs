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
    public void Explore()
    {
        GameTest.Boot("arenatest1");
        GameTest.Run("BackQuote", "wait 30", "type help", "Return", "wait 2", "type foo", "Return", "wait 2", "type d 2 5", "Return", "wait 2", "type k 2", "Return", "wait 2", "UpArrow");
        output.WriteLine(ConsoleText());
        output.WriteLine("input=" + GamePlayer.Find("Console Input").GetComponent<TMP_InputField>().text);
        output.WriteLine(GameTest.errors.ToString());
    }
}
