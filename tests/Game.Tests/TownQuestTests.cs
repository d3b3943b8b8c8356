using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class TownQuestTests
{
    ITestOutputHelper o;
    public TownQuestTests(ITestOutputHelper o) { this.o = o; }

    void S(string label)
    {
        string s = GamePlayer.Screen();
        string r = "";
        foreach (string l in s.Split('\n')) if (!System.Text.RegularExpressions.Regex.IsMatch(l.Trim(), "^(Key )?Text: [A-Za-z0-9/ :]*$") && !l.StartsWith("Title: 8")) r += l.Trim() + "\n";
        o.WriteLine("== " + label + " scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "\n" + r);
    }

    [Fact]
    public void Scratch()
    {
        GameTest.Boot("Town");
        GameTest.Run("click Trainer", "wait 100");
        S("talk");
        GameTest.Run("Alpha1", "wait 2");
        S("work");
        GameTest.Run("Alpha1", "wait 2");
        S("leave");
        GameTest.Run("click Trainer", "wait 5");
        S("talk2");
        GameTest.Run("Alpha1", "wait 2");
        S("ready");
        GameTest.Run("Alpha1", "wait 2", "click Fight Modal Button", "wait 2");
        S("fight");
        GameTest.Run("click Quest Fight Line(Clone)", "wait 2");
        S("line");
        GameTest.Run("click Start Button", "wait 60");
        S("arena");
        o.WriteLine("opp " + GameManager.manager.playerController_2 + " next " + QuestManager.nextFightTaskInstance);
        GameTest.Run("BackQuote", "wait 30", "type d 2 9999", "Return", "wait 200");
        S("killed");
        GameTest.Run("click Button 2", "wait 60");
        S("town");
        GameTest.Run("click Trainer", "wait 100");
        S("talk3");
        GameTest.Run("Alpha1", "wait 2");
        S("ring");
        string lg = GameTest.log.ToString(); o.WriteLine(lg.Substring(Math.Max(0, lg.Length - 3000)));
        o.WriteLine("ERR " + GameTest.errors.ToString());
    }
}
