/*
 * Drives the Town scene through the arena trial quest. Each test boots Town, feeds scripted
 * clicks, keys and waits to GameTest.Run, then checks the text from GamePlayer.Screen, the
 * trainer's icon and QuestManager state. The quest goes from a talk task at state 0, to a fight
 * task at state 1, to an item task that needs a copper ring. TakeQuestAndTalk and GiveRing are
 * shared setup steps that tests combine. The "engine" collection keeps these tests from running in
 * parallel, so the static managers they all use are never shared between running tests.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("engine")]
public class TownQuestTests
{
    /// <summary>
    /// Tests compare this sprite with TownManager.manager's exclamationMark, its questionMark or
    /// null, depending on whether the trainer has a quest to offer, a task that can be done now, or
    /// neither.
    /// </summary>
    static Sprite Icon()
    {
        return GamePlayer.Find("Trainer").GetComponent<TownNPCController>().iconRenderer.sprite;
    }

    /// <summary>
    /// Returns the "arenatrial" quest instance from QuestDatabase, whose nodes and tasks the last
    /// two tests read or change directly.
    /// </summary>
    static Quest Trial()
    {
        return QuestDatabase.GetQuestInstance("arenatrial");
    }

    // Takes the quest and tells the trainer we are ready: the talk task is done, the quest is at state 1.
    static void TakeQuestAndTalk()
    {
        // The first Alpha1 takes the quest, which DialogueGivesTheQuestAndCompletesItsTalkTask
        // checks, and the later presses move past the prompt.
        GameTest.Run("click Trainer", "wait 100", "Alpha1", "Alpha1", "Alpha1");
        GameTest.Run("click Trainer", "wait 5", "Alpha1", "Alpha1", "Alpha1");
    }

    static GameObject GiveRing()
    {
        // Builds a salvaged copper ring with no affixes in user storage. Looking it up by its
        // display name returns the object, so tests can see whether the quest used it up.
        ItemData ring = new ItemData("copper ring", "Copper Ring", ItemGenerator.Rarity.Salvaged, new List<AffixEntry>(), new[] { 0, 0 }, StorageID.UserStorage);
        DataManager.manager.InstantiateLoadedItems(new List<ItemData> { ring });
        return GamePlayer.Find("Copper Ring");
    }

    [Fact]
    public void ClickOnTrainerWalksThereAndOpensHisDialogue()
    {
        GameTest.Boot("Town");
        Assert.Equal(TownManager.manager.exclamationMark, Icon());
        GameTest.Run("click Trainer", "wait 100");
        Assert.Contains("NPC Text: Welcome to the arena. What do you want?", GamePlayer.Screen());
        Assert.Contains("Text: 1. Any work for me?", GamePlayer.Screen());
        GameTest.Run("click Walkable Area", "wait 100");
        Assert.DoesNotContain("NPC Text", GamePlayer.Screen());
        // The player's x position must round to 0 at one decimal place once the talk has been
        // left.
        Assert.Equal(0f, GameManager.manager.playerController_1.transform.position.x, 1);
        // A number key after the talk was left takes no option of it.
        GameTest.Run("Alpha1", "click Stash", "wait 100");
        Assert.True(GamePlayer.Find("Stash Tab").activeSelf);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void DialogueGivesTheQuestAndCompletesItsTalkTask()
    {
        GameTest.Boot("Town");
        GameTest.Run("click Trainer", "wait 100", "Alpha1");
        Assert.True(QuestManager.CheckForActiveQuest("arenatrial"));
        Assert.Contains("Text Prompt: New Quest: The Arena Trial", GamePlayer.Screen());
        // After the prompt is closed the icon is questionMark, because the talk task is now ready
        // to complete.
        GameTest.Run("Alpha1", "Alpha1");
        Assert.Equal(TownManager.manager.questionMark, Icon());
        // This visit clicks the option instead of pressing a key. After J, the screen shows state
        // 1 with state 0's talk task in the list.
        GameTest.Run("click Trainer", "wait 5", "click Dialogue Option(Clone)", "Alpha1", "Alpha1", "J");
        Assert.Contains("Title: The Arena Trial - Current State ID: 1", GamePlayer.Screen());
        Assert.Contains("State ID: 0 Talk to the trainer", GamePlayer.Screen());
        // While the fight is pending, no task at the trainer can be done, so there is no icon.
        Assert.Null(Icon());
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void WonQuestFightCompletesItsTaskBackInTown()
    {
        GameTest.Boot("Town");
        TakeQuestAndTalk();
        GameTest.Run("click Fight Modal Button", "click Quest Fight Line(Clone)");
        Assert.Contains("Description: One round against a random opponent.", GamePlayer.Screen());
        GameTest.Run("click Start Button", "wait 60");
        Assert.Equal("arenatest1", SceneManager.GetActiveScene().name);
        // The quest fight has exactly one round.
        Assert.Single(QuestManager.nextFightTaskInstance.rounds);
        // This console input has to finish the single round. Back in Town, the quest must have
        // stepped to state 2.
        GameTest.Run("BackQuote", "wait 30", "type d 2 9999", "Return", "BackQuote", "wait 200", "click Button 2", "wait 60", "J");
        Assert.Equal("Town", SceneManager.GetActiveScene().name);
        Assert.Contains("Title: The Arena Trial - Current State ID: 2", GamePlayer.Screen());
        Assert.Contains("State ID: 1 Win a fight", GamePlayer.Screen());
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void ItemTaskFailsWithoutTheRingAndTakesItToCompleteTheQuest()
    {
        GameTest.Boot("Town");
        TakeQuestAndTalk();
        GameTest.Run("click Fight Modal Button", "click Quest Fight Line(Clone)");
        // Reports the fight progress directly instead of playing the round, which brings the quest
        // to its item task.
        QuestManager.UpdateFightTask(1);
        GameTest.Run("click Trainer", "wait 5", "Alpha1");
        Assert.Contains("NPC Text: You have no copper ring.", GamePlayer.Screen());
        Assert.Contains("Item: copper ring not found for quest task.", GamePlayer.Screen());
        GameTest.Run("Alpha1");
        Assert.Null(Icon());
        GameObject ring = GiveRing();
        // The icons are refreshed here after the ring arrives. questionMark shows that the item
        // task can now be completed.
        TownManager.UpdateAllNPCQuestIcons();
        Assert.Equal(TownManager.manager.questionMark, Icon());
        GameTest.Run("click Trainer", "wait 5", "Alpha1");
        Assert.Contains("NPC Text: Thank you. You have done well.", GamePlayer.Screen());
        Assert.Contains("QUEST COMPLETE: The Arena Trial", GamePlayer.Screen());
        Assert.True(QuestManager.CheckForCompletedQuest("arenatrial"));
        // A destroyed Unity object compares as false, so this shows that completing the quest took
        // the ring.
        Assert.False(ring);
        Task talk = ((QuestGraph.QuestStateNode)Trial().nodes[0]).instancedTasks[0];
        // With a currency need of 200000, the talk task fails RequirementsCheck, UpdateProgress
        // returns false and currentProgress stays 0.
        talk.requiredCurrency = new Currency(200000, 0, 0);
        Assert.False(talk.RequirementsCheck());
        Assert.False(talk.UpdateProgress(1));
        Assert.Equal(0, talk.currentProgress);
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void ItemTaskRefusedForALaterItemKeepsTheRing()
    {
        GameTest.Boot("Town");
        Task bring = QuestDatabase.taskDictionary["bringcopperring"];
        // Appends bone amulet as a second required item after the ring.
        bring.requiredItems = new[] { bring.requiredItems[0], ItemDatabase.GetBaseItemRef("bone amulet") };
        TakeQuestAndTalk();
        GameTest.Run("click Fight Modal Button", "click Quest Fight Line(Clone)");
        QuestManager.UpdateFightTask(1);
        GameObject ring = GiveRing();
        GameTest.Run("click Trainer", "wait 5", "Alpha1");
        Assert.Contains("Item: bone amulet not found for quest task.", GamePlayer.Screen());
        // The ring is still there, so a failed check on the later item must not take away the
        // earlier one.
        Assert.True(ring);
        Assert.True(QuestManager.CheckForActiveQuest("arenatrial"));
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void TerminalNodeShowsTheMarkerOfItsQuestOrTask()
    {
        GameTest.Boot("Town");
        DialogueTree tree = GamePlayer.Find("Trainer").GetComponent<TownNPCController>().npcData.dialogueTree;
        foreach (DialogueGraph.DialogueNode node in tree.nodes)
        {
            if (node != tree.startNode)
            {
                // Clearing the outputs of every node except the start node leaves the nodes after
                // the start with nowhere to go, so the icons must come from those terminal nodes.
                node.outputDialogueNodes.Clear();
            }
        }
        TownManager.UpdateAllNPCQuestIcons();
        Assert.Equal(TownManager.manager.exclamationMark, Icon());
        GameTest.Run("click Trainer", "wait 100", "Alpha1", "Alpha1");
        Assert.True(QuestManager.CheckForActiveQuest("arenatrial"));
        Assert.Equal(TownManager.manager.questionMark, Icon());
        GameTest.AssertNoErrors();
    }

    [Fact]
    public void QuestStateStepsOnOnlyWhenAllItsTasksAreComplete()
    {
        GameTest.Boot("Town");
        Quest quest = Trial();
        quest.StartQuest();
        // Nothing is done yet, so state 0 is not complete.
        Assert.False(quest.CheckQuestStateCompletion());
        Assert.Equal(0, quest.currentQuestState.id);
        quest.currentQuestState.instancedTasks[0].UpdateProgress(1);
        // After the talk progress, the quest is at state 1. Its graph points back to the quest,
        // and taskDataList holds the same task object.
        Assert.False(quest.CheckQuestStateCompletion());
        Assert.Equal(1, quest.currentQuestState.id);
        Assert.Same(quest, quest.currentQuestState.graph);
        Assert.Same(quest.currentQuestState.instancedTasks[0], quest.currentQuestState.taskDataList[0].task);
        quest.currentQuestState.instancedTasks[0].UpdateProgress(1);
        // The fight progress is not enough, because the item task still lacks the ring.
        Assert.False(quest.CheckQuestStateCompletion());
        GiveRing();
        // Once the ring exists, the item task completes and the quest state reports completion.
        Assert.True(quest.currentQuestState.instancedTasks[0].UpdateProgress(1));
        Assert.True(quest.CheckQuestStateCompletion());
    }
}
