// The start: it plays the host's part on the stand-in of stubs/. BepInEx's part loads the plugin;
// the game's part starts a run and spawns Tristana and her doppelganger; the player's part presses
// each variant of each skill slot in turn. The stand-in logs what every skill did.
using System;
using System.Linq;
using RoR2;
using RoR2.Skills;
using StandIn;
using UnityEngine;

// BepInEx: the plugin on a GameObject, so that its Awake runs.
new GameObject("BepInEx").AddComponent<ATestModLaser.ATestModLaser>();

// The game: a run with the catalogs built from what the plugin registered.
Game.Start();
SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.Single();
CharacterBody bodyPrefab = BodyCatalog.FindBodyPrefab(survivor.bodyPrefab.name).GetComponent<CharacterBody>();
SkillLocator skills = bodyPrefab.GetComponent<SkillLocator>();
GenericSkill[] slots = { skills.primary, skills.secondary, skills.utility, skills.special };
Console.WriteLine($"Survivor: {Language.GetString(survivor.name)}, {Language.GetString(bodyPrefab.subtitleNameToken)}");
Console.WriteLine($"Body: {bodyPrefab.name} (index {bodyPrefab.bodyIndex}), display {survivor.displayPrefab.name}");
Console.WriteLine($"Passive: {Language.GetString(skills.passiveSkill.skillNameToken)}");
foreach (GenericSkill slot in slots)
    Console.WriteLine("Slot: " + string.Join(", ", slot.skillFamily.variants.Select(v => Language.GetString(v.skillDef.skillNameToken))));
for (var i = BuffIndex.Count; (int)i < BuffCatalog.buffCount; i++)
    Console.WriteLine($"Buff: {BuffCatalog.GetBuffDef(i).name}, icon {BuffCatalog.GetBuffDef(i).iconSprite.name}");

var player = new GameObject("PlayerMaster").AddComponent<CharacterMaster>();
player.bodyPrefab = survivor.bodyPrefab;
player.teamIndex = TeamIndex.Player;
CharacterBody tristana = player.SpawnBody(Vector3.zero, Quaternion.identity);
tristana.name = "Tristana";
CharacterBody enemy = null;
int enemies = 0;

// The player: each variant of each slot, aimed at the enemy, then six seconds of play.
foreach (SkillSlot slotName in new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special })
{
    GenericSkill slot = tristana.skillLocator.GetSkill(slotName);
    foreach (SkillFamily.Variant variant in slot.skillFamily.variants)
    {
        if (!enemy || !enemy.healthComponent.alive)
        {
            var master = UnityEngine.Object.Instantiate(MasterCatalog.FindMasterPrefab("Tristana_doppelganger")).GetComponent<CharacterMaster>();
            enemy = master.SpawnBody(tristana.transform.position + new Vector3(10f, 0f, 0f), Quaternion.identity);
            enemy.name = "Doppelganger " + ++enemies;
            Game.Step(0.02f);
        }
        tristana.GetComponent<InputBankTest>().aimDirection = (enemy.corePosition - tristana.GetComponent<InputBankTest>().aimOrigin).normalized;
        Console.WriteLine($"--- {Language.GetString(variant.skillDef.skillNameToken)}");
        slot.SetBaseSkill(variant.skillDef);
        slot.ExecuteIfReady();
        // While the enemy carries a charge, the player keeps firing the primary at it.
        for (int half = 0; half < 12; half++)
        {
            if (enemy && (enemy.HasBuff(ATestModLaser.ATestModLaser.tristbombset) || enemy.HasBuff(ATestModLaser.ATestModLaser.tristteambombset)))
                tristana.skillLocator.primary.ExecuteIfReady();
            Game.Step(0.5f);
        }
    }
}
