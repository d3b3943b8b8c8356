/*
 * Checks that a booted game has every kind of data asset loaded and linked. It boots the main menu
 * for a single frame and forces the status effect database to load. It then asks the resource
 * loader for every JSON file under the data folder and spot-checks one entry from each database. A
 * load problem fails the run either through the captured error stream or as a ".json:" message in
 * the captured log, both of which GameTest.Boot sets up.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class AssetsTests
{
    [Fact]
    public void DatabasesLoadEveryAssetKind()
    {
        // DataManager.Awake loads every database; then every other asset through the same loader.
        GameTest.Boot("Main Menu", 1);
        StatusEffectDatabase.ForceLoadDatabase();
        foreach (string file in Directory.GetFiles(Application.dataPath, "*.json", SearchOption.AllDirectories))
        {
            // Resource paths are relative to the Resources folder and carry no extension, so
            // <dataPath>/Resources/Items/dagger.json is loaded as Items/dagger.
            string path = Path.GetRelativePath(Path.Combine(Application.dataPath, "Resources"), file);
            Assert.NotNull(Resources.Load<UnityEngine.Object>(path.Substring(0, path.Length - ".json".Length)));
        }
        GameTest.AssertNoErrors();
        Assert.DoesNotContain(".json:", GameTest.log.ToString());

        Assert.IsType<Movement>(SkillDatabase.GetSkillInstance("Walk"));
        Assert.Equal("empty", SkillDatabase.GetSkillInstance("Empty").skillID);
        Assert.Equal("focus strike 2", SkillDatabase.GetSkillInstance("Focus Strike").nextSkill.skillID);
        Assert.IsType<AttributeStat>(StatDatabase.GetStatInstance("Life"));
        Assert.IsType<DamageStat>(StatDatabase.GetStatRef("All"));
        Assert.Equal("Ignite", StatusEffectDatabase.GetStatusEffectRef("Ignite").name);
        GameObject creature = CreatureDatabase.GetCreaturePrefabRef("NPC_humanoid_blank");
        Assert.NotNull(creature.GetComponent<UserController>().myHitBox.GetComponent<UserHitbox>());
        Assert.Equal(10, creature.GetComponentsInChildren<CharacterPartEquipmentContainer>(true).Length);
        Assert.IsType<TutorialAI>(CreatureDatabase.GetHumanoidAIInstance("Brawler"));
        Assert.IsType<Weapon>(ItemDatabase.GetBaseItemRef("short sword"));
        Assert.IsType<Potion>(ItemDatabase.GetBaseItemRef("healing potion"));
        // Walks every affix group from A up to, but not including, the NUM_AFFIXGROUP end marker.
        // Each group's dictionary must be non-empty and hold only affixes tagged with that same
        // group.
        for (Affix.AffixGroup group = Affix.AffixGroup.A; group < Affix.AffixGroup.NUM_AFFIXGROUP; group++)
        {
            Assert.NotEmpty(ItemAffixDatabase.affixGroupDictionaries[(int)group].Values);
            Assert.All(ItemAffixDatabase.affixGroupDictionaries[(int)group].Values, affix => Assert.Equal(group, affix.group));
        }
        Assert.Equal(10, ItemAffixDatabase.GetAffixRef("Healthy", Affix.AffixGroup.A).rollRanges[0][1]);
        Assert.IsType<SkillAffix>(ItemAffixDatabase.GetAffixRef("of Fireballs", Affix.AffixGroup.E));
        SkillTree tree = SkillTreeDatabase.GetSkillTreeRef("Warrior", true);
        Assert.Single(tree.nodes.OfType<SkillGraph.TransitionNode>());
        Assert.True(((SkillGraph.PassiveNode)tree.nodes[0]).isAllocated);
        Quest quest = QuestDatabase.GetQuestInstance("ArenaTrial");
        Assert.Equal("arenatrial", quest.id);
        Assert.IsType<FightTask>(((QuestGraph.QuestStateNode)quest.nodes[1]).instancedTasks[0]);
        Assert.Equal(1, ((QuestGraph.QuestStateNode)quest.nodes[0]).outputQuestNodes[0].id);

    }
}
