/*
 * Checks the primary's two variants. The first is a cannonball projectile whose fire delay and
 * state length halve when attack speed doubles. The second is a hitscan shell that keeps the aim
 * it was entered with. The expected muzzle is the model's WeaponTip position plus one unit up. It
 * is compared as Vector3 text with the logged projectile line.
 */
using System.Linq;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;
using Plugin = ATestModLaser.ATestModLaser;

namespace Test_Mod_Laser.Tests
{
    public class PrimaryTests : GameTest
    {
        [Fact]
        public void CannonShotFiresAChargingCannonballThatAttackSpeedHurries()
        {
            CharacterBody tristana = SpawnTristana(Vector3.zero);
            CharacterBody enemy = SpawnEnemy(new Vector3(10f, 0f, 0f));
            AimAt(tristana, enemy);
            // Vector3's string form is what appears in the log, so the two are compared as text.
            Vector3 muzzle = tristana.GetComponent<ModelLocator>().modelTransform.GetComponent<ChildLocator>().FindChild("WeaponTip").position + Vector3.up;

            var hits = RecordHits(enemy, () =>
            {
                Assert.True(Press(tristana, SkillSlot.Primary, 0));
                Game.Step(0.02f);
                Near(0.8f, StepThroughState(tristana));
                Game.Step(0.2f);
            });

            Near(0.12f, TimeOf("fired") - TimeOf("entered EntityStates.Lannevio.PrimaryAttack"));
            Logged("projectile Cannonball fired by Tristana from " + muzzle + ": damage 39, speed 130, force 0, type SlowOnHit");
            Assert.Equal(TimeOf("fired"), TimeOf("sound Shoot on Tristana"));
            // 100 - 39 = 61, the damage of the cannonball.
            Assert.Equal(61f, enemy.healthComponent.health);
            // The hook sees a Generic hit even though the logged projectile type is SlowOnHit.
            Assert.Equal(DamageType.Generic, hits.Single().damageType);
            Assert.Contains("took 39 damage (Generic)", Lines("took").Single());

            // Doubling attack speed halves the timings: 0.8 s becomes 0.4 s, and 0.12 s becomes
            // 0.06 s.
            tristana.baseAttackSpeed = 2f;
            tristana.RecalculateStats();
            Press(tristana, SkillSlot.Primary, 0);
            Game.Step(0.02f);
            float entered = Time.fixedTime;
            Near(0.4f, StepThroughState(tristana));
            // Index 1 is the second shot; the first was logged earlier in this test.
            Near(0.06f, Times("fired")[1] - entered);
        }

        [Fact]
        public void ShellAmmoShootsAlongTheAimItEnteredWith()
        {
            CharacterBody tristana = SpawnTristana(Vector3.zero);
            CharacterBody enemy = SpawnEnemy(new Vector3(10f, 0f, 0f));
            AimAt(tristana, enemy);

            Assert.True(Press(tristana, SkillSlot.Primary, 1));
            Game.Step(0.02f);
            // The aim is flipped after the state is entered; the bullet still hits the enemy along
            // +x.
            Aim(tristana, new Vector3(-1f, 0f, 0f));
            Game.Step(0.2f);

            Near(0.12f, TimeOf("sound ShootAlt") - TimeOf("entered EntityStates.AlternateMoves.ShellAmmo"));
            Assert.Equal(TimeOf("sound ShootAlt"), TimeOf("sound Shoot on"));
            Assert.Single(Lines("effect TracerTristana"));
            Assert.Single(Lines("bullet from Tristana hit Enemy"));
            // 100 - 19.5 = 80.5 for the single bullet.
            Assert.Equal(80.5f, enemy.healthComponent.health);
            // The tracer's start color green channel is compared as an exact float.
            Assert.Equal(0.78039217f, Plugin.tracerEffectPrefab.GetComponentInChildren<LineRenderer>().startColor.g);
        }
    }
}
