using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class PlayerTurnTests
{
    static string Dump(string label)
    {
        UserController p = GameManager.manager.playerController_1;
        UserController o = GameManager.manager.playerController_2;
        string s = "== " + label + " frame " + Time.frameCount + "\nP cell " + (p ? p.CellIndex : -9) + " x " + (p ? p.transform.position.x : 0) + " myTurn " + (p ? p.myTurn : false);
        if (p) foreach (var kv in p.resourceDictionary) s += " " + kv.Key + "=" + kv.Value.currentValue + "/" + kv.Value.maxValue;
        if (p) s += " buffs " + string.Join(",", p.activeBuffs.Keys) + " debuffs " + string.Join(",", p.activeDebuffs.Keys);
        s += "\nO cell " + (o ? o.CellIndex : -9) + " x " + (o ? o.transform.position.x : 0) + " myTurn " + (o ? o.myTurn : false);
        if (o) foreach (var kv in o.resourceDictionary) s += " " + kv.Key + "=" + kv.Value.currentValue + "/" + kv.Value.maxValue;
        if (o) s += " buffs " + string.Join(",", o.activeBuffs.Keys) + " debuffs " + string.Join(",", o.activeDebuffs.Keys);
        s += "\nTarget " + GridSystem.manager.isTargetMode + " buttons " + GameManager.manager.buttonInteractableState + " turn " + GameManager.manager.turnCount + " chars " + GameManager.manager.characterList.Count;
        return s + "\n";
    }

    [Fact]
    public void Scratch()
    {
        GameTest.Boot("arenatest1");
        string r = Dump("boot");
        SkillManager sm = GameManager.manager.playerController_1.skillManager;
        string[] skills = System.Environment.GetEnvironmentVariable("SKILLS").Split(',');
        for (int i = 0; i < skills.Length; i++) sm.ReplaceSkill(i + 1, skills[i]);
        foreach (string c in File.ReadAllLines("/tmp/t8/cmds.txt"))
        {
            if (c == "free") { GameManager.manager.playerController_1.DebugToggleFreeSkillCosts(); continue; }
            if (c == "dump") { r += Dump(""); continue; }
            if (c == "screen") { r += GamePlayer.Screen() + "\n"; continue; }
            GameTest.Run(c);
            r += "> " + c + "\n"; if (System.Environment.GetEnvironmentVariable("ALLDUMP") != null) r += Dump("");
        }
        File.WriteAllText("/tmp/t8/scratch.txt", r + "\n---LOG\n" + GameTest.log + "\n---ERR\n" + GameTest.errors);
    }
}
