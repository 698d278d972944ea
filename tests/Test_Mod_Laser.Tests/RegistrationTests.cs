/*
 * Checks, with xUnit, that the loaded plugin registers exactly one survivor in the game's
 * catalogs, together with its body stats, names, doppelganger master, projectiles, buffs, skill
 * families, passive and skin. A second test checks the voice-line option through the GameFixture
 * passed to the constructor.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;
using Plugin = ATestModLaser.ATestModLaser;

namespace Test_Mod_Laser.Tests
{
    public class RegistrationTests : GameTest
    {
        private readonly GameFixture fixture;

        public RegistrationTests(GameFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void LoadingRegistersTristanaInTheCatalogs()
        {
            GameObject bodyPrefab = BodyCatalog.FindBodyPrefab("Tristana_Body");
            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
            Assert.Equal("Tristana", body.baseNameToken);
            Assert.Equal(13f, body.baseDamage);
            Assert.Equal(100f, body.baseMaxHealth);

            // Single() throws unless the catalog holds exactly one survivor, so this line also
            // fails if any other survivor is registered.
            SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.Single();
            Assert.Equal("Tristana", Language.GetString(survivor.name));
            Assert.Equal("Yordle Gunner", Language.GetString(body.subtitleNameToken));
            // Assert.Same compares references, so the survivor and the doppelganger master must
            // both point at the very prefab found by name.
            Assert.Same(bodyPrefab, survivor.bodyPrefab);
            Assert.Equal("ExampleSurvivorDisplay", survivor.displayPrefab.name);
            Assert.Same(bodyPrefab, MasterCatalog.FindMasterPrefab("Tristana_doppelganger").GetComponent<CharacterMaster>().bodyPrefab);
            foreach (string projectile in new[] { "Cannonball", "Explosiveball", "Blastball" })
                Assert.True(ProjectileCatalog.FindProjectileIndex(projectile) >= 0, projectile);

            // The order of these five fields must match the order of the expected names below,
            // because the two sequences are compared element by element.
            var buffs = new[] { Plugin.attackSpeedBuff, Plugin.tristbombset, Plugin.tristbombstack, Plugin.tristteambombset, Plugin.tristteambombstack }
                .Select(BuffCatalog.GetBuffDef).ToList();
            Assert.Equal(new[] { "TristanaAttackSpeedBuff", "Explosive Charge DeBuff", "Explosive Charge Counter", "Unstable Charge DeBuff", "Unstable Charge Counter" },
                buffs.Select(b => b.name));
            Assert.Equal("texBuffFullCritIcon", buffs[0].iconSprite.name);
            // For every buff after the first, the sprite name must equal the icon path minus its
            // prefix; for example, a path "@ATestModLaser:X" expects a sprite named "X".
            Assert.All(buffs.Skip(1), b => Assert.Equal(b.iconPath.Substring("@ATestModLaser:".Length), b.iconSprite.name));

            SkillLocator skills = bodyPrefab.GetComponent<SkillLocator>();
            Assert.Equal(new[] { 2, 3, 2, 1 }, new[] { skills.primary, skills.secondary, skills.utility, skills.special }.Select(s => s.skillFamily.variants.Length));
            // This catches extra GenericSkill components on the prefab or its children beyond the
            // four slot counts checked above.
            Assert.Equal(4, bodyPrefab.GetComponentsInChildren<GenericSkill>().Length);
            Assert.True(skills.passiveSkill.enabled);
            Assert.Equal("Explosive Shot", Language.GetString(skills.passiveSkill.skillNameToken));

            GameObject model = bodyPrefab.GetComponent<ModelLocator>().modelTransform.gameObject;
            SkinDef skin = model.GetComponent<ModelSkinController>().skins.Single();
            Assert.Equal("Default", Language.GetString(skin.nameToken));
            Assert.Equal("idrsCommando", model.GetComponent<CharacterModel>().itemDisplayRuleSet.name);
        }

        [Fact]
        public void VoiceLineOptionIsReadFromTheUsersConfigFile()
        {
            // Passes only when the fixture reports that voice lines were disabled at load.
            Assert.True(fixture.VoiceLinesDisabledAsLoaded);
        }
    }
}
