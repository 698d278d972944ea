/*
 * Checks variant 0 of the secondary and the passive that explodes burning enemies killed by
 * Tristana. The first test presses the skill, steps through its state and then checks the logged
 * sound, projectile, effect and blast lines, the enemy's health and the fire buff. The second test
 * has Tristana kill a burning enemy, checks when the blast comes and who it damages, then makes
 * two more kills that must not explode. It does so by counting radius 24 lines.
 */
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace Test_Mod_Laser.Tests
{
    public class ExplosiveShotTests : GameTest
    {
        [Fact]
        public void ExplosiveShotBlastsAndIgnites()
        {
            CharacterBody tristana = SpawnTristana(Vector3.zero);
            CharacterBody enemy = SpawnEnemy(new Vector3(10f, 0f, 0f));
            AimAt(tristana, enemy);

            Assert.True(Press(tristana, SkillSlot.Secondary, 0));
            Game.Step(0.02f);
            // The shot's state is expected to last about 1.24 s.
            Near(1.24f, StepThroughState(tristana));

            Assert.Equal(TimeOf("entered EntityStates.Lannevio.ExampleState"), TimeOf("sound CritShot"));
            Logged("sound VoiceExplosiveShot");
            Logged("projectile Explosiveball fired by Tristana from (0.00, 1.10, 0.00): damage 45.5, speed 100, force 10, type IgniteOnHit");
            Logged("effect IgniteExplosionVFX");
            Logged("radius 10 damage 45.5 (None) hit 1");
            // 100 - 45.5 = 54.5, the blast damage in the log.
            Assert.Equal(54.5f, enemy.healthComponent.health);
            Assert.True(enemy.HasBuff(BuffIndex.OnFire));
        }

        [Fact]
        public void PassiveExplodesBurningEnemiesThatTristanaKills()
        {
            CharacterBody tristana = SpawnTristana(Vector3.zero);
            CharacterBody ally = SpawnTristana(new Vector3(12f, 0f, 0f));
            CharacterBody burning = SpawnEnemy(new Vector3(10f, 0f, 0f), 1f);
            CharacterBody near = SpawnEnemy(new Vector3(14f, 0f, 0f));
            burning.AddTimedBuff(BuffIndex.OnFire, 4f);

            // 5 damage against 1 health kills the enemy, with Tristana as the attacker.
            burning.healthComponent.TakeDamage(new DamageInfo { damage = 5f, attacker = tristana.gameObject });
            float death = Time.fixedTime;
            Game.Step(0.3f);

            // The blast line comes about 0.2 s after the death step.
            Near(0.2f, TimeOf("radius 24 damage 13 (SweetSpot) hit 1") - death);
            // The enemy at x=14 loses 13 (100 - 13 = 87). Tristana and the ally, both on the
            // player team, keep 100.
            Assert.Equal(87f, near.healthComponent.health);
            Assert.Equal(100f, tristana.healthComponent.health);
            Assert.Equal(100f, ally.healthComponent.health);

            // Neither a kill of an enemy that is not burning, nor a burning kill by another body, explodes.
            CharacterBody notBurning = SpawnEnemy(new Vector3(-10f, 0f, 0f), 1f);
            notBurning.healthComponent.TakeDamage(new DamageInfo { damage = 5f, attacker = tristana.gameObject });
            CharacterBody other = SpawnTristana(new Vector3(0f, 0f, 30f));
            // With a different name token, this Tristana-prefab body is expected not to set off
            // the passive when it kills.
            other.baseNameToken = "Commando";
            CharacterBody burningToo = SpawnEnemy(new Vector3(-10f, 0f, 30f), 1f);
            burningToo.AddTimedBuff(BuffIndex.OnFire, 4f);
            burningToo.healthComponent.TakeDamage(new DamageInfo { damage = 5f, attacker = other.gameObject });
            Game.Step(0.5f);

            // Only the first kill's blast is logged.
            Assert.Single(Lines("radius 24"));
        }
    }
}
