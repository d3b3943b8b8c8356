using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("engine")]
public class TownQuestTests
{
    ITestOutputHelper o;
    public TownQuestTests(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Scratch()
    {
        GameTest.Boot("Town");
        UserController p = GameManager.manager.playerController_1;
        o.WriteLine("pos " + p.transform.position + " target " + p.townWalktarget + " speed " + p.moveSpeed);
        GameTest.Run("click Trainer");
        o.WriteLine("pos " + p.transform.position + " target " + p.townWalktarget + " mouse " + Input.mousePosition);
        GameTest.Run("wait 100");
        o.WriteLine("pos " + p.transform.position + " target " + p.townWalktarget);
        GameTest.Run("wait 300");
        o.WriteLine("pos " + p.transform.position + " target " + p.townWalktarget);
        o.WriteLine(GamePlayer.Screen());
        o.WriteLine(GameTest.errors.ToString());
    }
}
