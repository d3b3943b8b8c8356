using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class PlayerTurnTests
{
    static string Dump()
    {
        UserController p = GameManager.manager.playerController_1;
        UserController o = GameManager.manager.playerController_2;
        string s = "P cell " + (p ? p.CellIndex : -9) + " x " + (p ? p.transform.position.x : 0) + " myTurn " + (p ? p.myTurn : false);
        if (p) foreach (var kv in p.resourceDictionary) s += " " + kv.Key + "=" + kv.Value.currentValue;
        s += "\nO cell " + (o ? o.CellIndex : -9) + " x " + (o ? o.transform.position.x : 0) + " myTurn " + (o ? o.myTurn : false);
        if (o) foreach (var kv in o.resourceDictionary) s += " " + kv.Key + "=" + kv.Value.currentValue;
        s += "\nTarget " + GridSystem.manager.isTargetMode + " buttons " + GameManager.manager.buttonInteractableState;
        return s;
    }

    [Fact]
    public void Scratch()
    {
        GameTest.Boot("arenatest1");
        string r = Dump() + "\n";
        GameTest.Run("Alpha1", "wait 5");
        r += Dump() + "\n";
        GameTest.Run("click Cell 5", "wait 200");
        r += Dump() + "\n";
        File.WriteAllText("/tmp/t8/scratch.txt", r + "\n---LOG\n" + GameTest.log + "\n---ERR\n" + GameTest.errors);
    }
}
