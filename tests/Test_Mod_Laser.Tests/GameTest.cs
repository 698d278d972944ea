/*
 * A collection fixture writes a BepInEx config, loads the plugin once and starts the game. Every
 * test class derives from GameTest in the "game" collection, so xUnit runs them one after another
 * in one shared game. GameTest spawns bodies through masters and keeps track of them. It notes the
 * log length when built, so the log helpers only see this test's lines. On Dispose it destroys its
 * bodies and steps 6 s. Each log line begins with a bracketed time, which Times parses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;
using Plugin = ATestModLaser.ATestModLaser;

namespace Test_Mod_Laser.Tests
{
    // Loads the plugin once, as BepInEx does, from a config file the user wrote, and starts the game.
    public sealed class GameFixture
    {
        /// <summary>
        /// Holds the value the plugin read from the written file, captured before the fixture sets
        /// it back to false.
        /// </summary>
        public bool VoiceLinesDisabledAsLoaded { get; }

        public GameFixture()
        {
            Directory.CreateDirectory("BepInEx/config");
            // Writes a config that sets Disable Voice Lines to true, for the plugin to read when
            // it loads.
            File.WriteAllText("BepInEx/config/com.ExampleAuthor.TristanaSurvivor.cfg", "[General Configuration]\n\nDisable Voice Lines = true\n");
            new GameObject("BepInEx").AddComponent<Plugin>();
            VoiceLinesDisabledAsLoaded = Plugin.tristVoiceConfig.Value;
            // Reset so that voice lines play in every test unless the test itself sets the flag.
            Plugin.tristVoiceConfig.Value = false;
            Game.Start();
        }
    }

    /// <summary>
    /// Tests in one xUnit collection share this fixture and never run in parallel.
    /// </summary>
    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }

    // Each test spawns its own bodies; they are removed after it, and what they fired runs out.
    [Collection("game")]
    public abstract class GameTest : IDisposable
    {
        private readonly List<CharacterBody> spawned = new List<CharacterBody>();
        /// <summary>
        /// This initializer runs once for each test, since xUnit builds a new instance for every
        /// test.
        /// </summary>
        private readonly int logMark = Game.Log.Count;

        public void Dispose()
        {
            foreach (CharacterBody body in spawned.Where(b => b)) UnityEngine.Object.Destroy(body.gameObject);
            // The 6 s step lets projectiles, orbs and fuses left over from this test run out
            // before the next test takes its mark.
            Game.Step(6f);
        }

        protected CharacterBody SpawnTristana(Vector3 position)
        {
            // Single throws unless exactly one survivor is registered.
            SurvivorDef survivor = SurvivorCatalog.allSurvivorDefs.Single();
            var master = new GameObject("PlayerMaster").AddComponent<CharacterMaster>();
            master.bodyPrefab = survivor.bodyPrefab;
            master.teamIndex = TeamIndex.Player;
            return Spawned(master.SpawnBody(position, Quaternion.identity), "Tristana");
        }

        protected CharacterBody SpawnEnemy(Vector3 position, float health = 100f)
        {
            var master = UnityEngine.Object.Instantiate(MasterCatalog.FindMasterPrefab("Tristana_doppelganger")).GetComponent<CharacterMaster>();
            // Named "Enemy" plus the current count, so an enemy spawned after one Tristana is
            // Enemy1. Log checks match on "Enemy" only.
            CharacterBody enemy = Spawned(master.SpawnBody(position, Quaternion.identity), "Enemy" + spawned.Count);
            enemy.healthComponent.health = health;
            return enemy;
        }

        protected CharacterBody Spawned(CharacterBody body, string name)
        {
            body.name = name;
            // Crit is set to zero so that every damage number the tests assert is fixed.
            body.baseCrit = 0f;
            body.RecalculateStats();
            spawned.Add(body);
            return body;
        }

        protected static void Aim(CharacterBody body, Vector3 direction) => body.GetComponent<InputBankTest>().aimDirection = direction.normalized;

        protected static void AimAt(CharacterBody body, CharacterBody target) =>
            Aim(body, target.corePosition - body.GetComponent<InputBankTest>().aimOrigin);

        // Picks a variant for the slot, as the loadout does, and presses it.
        protected static bool Press(CharacterBody body, SkillSlot slot, int variant)
        {
            GenericSkill skill = body.skillLocator.GetSkill(slot);
            // The variant index selects from the skill family; an index out of range throws.
            skill.SetBaseSkill(skill.skillFamily.variants[variant].skillDef);
            return skill.ExecuteIfReady();
        }

        protected static EntityStates.EntityState WeaponState(CharacterBody body) =>
            body.GetComponentsInChildren<EntityStateMachine>().First(m => m.customName == "Weapon").state;

        protected List<string> Log => Game.Log.Skip(logMark).ToList();
        protected List<string> Lines(string part) => Log.Where(l => l.Contains(part)).ToList();
        /// <summary>
        /// Takes the text between the opening character and the first ']', so "[1.24] sound X"
        /// parses as 1.24 with invariant culture.
        /// </summary>
        protected List<float> Times(string part) => Lines(part).Select(l => float.Parse(l.Substring(1, l.IndexOf(']') - 1), CultureInfo.InvariantCulture)).ToList();
        /// <summary>
        /// First throws when no line matches, which fails the test.
        /// </summary>
        protected float TimeOf(string part) => Times(part).First();
        protected void Logged(string part) => Assert.Contains(Log, l => l.Contains(part));

        // Steps until the weapon machine leaves the state the body is in, and says how long that took.
        protected static float StepThroughState(CharacterBody body)
        {
            EntityStates.EntityState state = WeaponState(body);
            float start = Time.fixedTime;
            while (WeaponState(body) == state) Game.Step(0.02f);
            return Time.fixedTime - start;
        }

        // Records every hit a body takes, as the damage hook sees it.
        protected static List<DamageInfo> RecordHits(CharacterBody victim, Action run)
        {
            var hits = new List<DamageInfo>();
            // Wraps TakeDamage and still calls orig, so the damage lands while it is recorded.
            On.RoR2.HealthComponent.hook_TakeDamage hook = (orig, self, info) =>
            {
                if (self.body == victim) hits.Add(info);
                orig(self, info);
            };
            On.RoR2.HealthComponent.TakeDamage += hook;
            try { run(); }
            finally { On.RoR2.HealthComponent.TakeDamage -= hook; }
            return hits;
        }

        /// <summary>
        /// The default tolerance of 0.041 is a little over two 0.02 s steps.
        /// </summary>
        protected static void Near(float expected, float actual, float tolerance = 0.041f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);
    }
}
