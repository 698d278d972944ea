/*
 * Covers the secondary's charge variants 1 and 2: the charge is planted by an orb, gains stacks
 * from shots and hits, and detonates when its timer runs out or when the enemy is killed. Edge
 * cases include a planter that is gone, an enemy doppelganger throwing at a player, high attack
 * speed, a throw with no target, and round-tripping the tracked hurt box through network
 * serialization. Plant fills the tristana and enemy fields that Shoot then uses, so Shoot only
 * works after Plant or after a test sets both fields itself. Blasts are identified by their logged
 * radius and damage text, and timings by TimeOf.
 */
using System.Linq;
using EntityStates.AlternateMoves;
using RoR2;
using StandIn;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Plugin = ATestModLaser.ATestModLaser;

namespace Test_Mod_Laser.Tests
{
    public class ChargeTests : GameTest
    {
        /// <summary>
        /// These are set by Plant or by the test itself; xUnit builds a new instance for each test,
        /// so they never carry over between tests.
        /// </summary>
        private CharacterBody tristana, enemy;

        // Tristana throws the secondary variant at an enemy 10 units ahead, and the orb arrives.
        private void Plant(int variant)
        {
            tristana = SpawnTristana(Vector3.zero);
            enemy = SpawnEnemy(new Vector3(10f, 0f, 0f), 1000f);
            AimAt(tristana, enemy);
            Game.Step(0.02f);
            Assert.True(Press(tristana, SkillSlot.Secondary, variant));
            Game.Step(0.02f);
            // Returns once the weapon machine has left the throw state; by then the test expects
            // the orb to have arrived.
            StepThroughState(tristana);
        }

        /// <summary>
        /// Presses a primary variant and waits out its state; the tests count one stack per call.
        /// </summary>
        private void Shoot(int primaryVariant)
        {
            Press(tristana, SkillSlot.Primary, primaryVariant);
            Game.Step(0.02f);
            StepThroughState(tristana);
        }

        [Fact]
        public void ExplosiveChargePlantsStacksAndDetonatesWhenItRunsOut()
        {
            Plant(1);
            float entered = TimeOf("entered EntityStates.AlternateMoves.ExplosiveCharge");
            // The throw sound is expected in the same fixed step as the state entry.
            Assert.Equal(entered, TimeOf("sound StickyBomb_Throw"));
            Near(0.22f, TimeOf("orb ExplosiveChargeOrb begun toward Enemy") - entered);
            // TimeOf("begun") finds the first line containing "begun", which is the orb's begun
            // line just asserted.
            Near(0.5f, TimeOf("orb ExplosiveChargeOrb arrived") - TimeOf("begun"));
            // The orb's arrival costs 13 health: 1000 - 13 = 987.
            Assert.Equal(987f, enemy.healthComponent.health);
            Assert.True(enemy.HasBuff(Plugin.tristbombset));
            Assert.Same(tristana.gameObject, enemy.GetComponent<ATestModLaser.TristanaSourceTargeting>().source);
            Assert.True(enemy.GetComponent<ATestModLaser.TristanaBombComponent>());
            Game.Step(0.02f);
            Logged("sound StickyBomb_Loop on Enemy");
            // This time is the start of the 4 s fuse that the test checks later.
            float planted = TimeOf("buff added: Explosive Charge DeBuff");

            Shoot(0);
            // After one cannon shot the count is 2. Two shell shots then bring it to 4.
            Assert.Equal(2, enemy.GetBuffCount(Plugin.tristbombstack));
            Shoot(1);
            Shoot(1);
            Assert.Equal(4, enemy.GetBuffCount(Plugin.tristbombstack));

            // Steps to 0.1 s past the 4 s mark after planting. For example, planted at t=1.0 and
            // now at t=2.5 gives 4 - 1.5 + 0.1 = 2.6 s.
            var hits = RecordHits(enemy, () => Game.Step(4f - (Time.fixedTime - planted) + 0.1f));
            Near(4f, TimeOf("buff removed: Explosive Charge DeBuff") - planted);
            Assert.Equal(0, enemy.GetBuffCount(Plugin.tristbombstack));
            Logged("radius 16 damage 52 (Linear) hit 1");
            Assert.Same(tristana.gameObject, hits.Single().attacker);
            Assert.Equal(52f, hits.Single().damage);
            Logged("sound StickyBomb_Loop stopped");
        }

        [Fact]
        public void KillingAChargedEnemyDetonatesItOnce()
        {
            Plant(1);
            // The kill comes shortly before the charge would run out, while the body still lies there.
            Game.Step(3.2f);
            enemy.healthComponent.TakeDamage(new DamageInfo { damage = 2000f, attacker = tristana.gameObject });
            // The bomb component is expected to be gone in the same call as the killing hit.
            Assert.False(enemy.GetComponent<ATestModLaser.TristanaBombComponent>());
            Game.Step(2f);

            // The killing hit is Tristana's too, and adds its stack first.
            Assert.Single(Lines("blast at"));
            Logged("radius 13 damage 32.5 (Linear)");
        }

        [Fact]
        public void UnstableChargeStacksFromAnyHit()
        {
            Plant(2);
            Logged("chat: mdlTristana");
            Assert.True(enemy.HasBuff(Plugin.tristteambombset));
            CharacterBody stranger = SpawnEnemy(new Vector3(20f, 0f, 0f));
            enemy.healthComponent.TakeDamage(new DamageInfo { damage = 1f, attacker = stranger.gameObject });
            // A hit with procCoefficient 0 still counts. Two stranger hits plus one shot give 3
            // stacks.
            enemy.healthComponent.TakeDamage(new DamageInfo { damage = 1f, attacker = stranger.gameObject, procCoefficient = 0f });
            Shoot(0);
            Assert.Equal(3, enemy.GetBuffCount(Plugin.tristteambombstack));

            Game.Step(4f);
            Logged("radius 13.5 damage 22.75 (Linear)");
        }

        [Fact]
        public void AnAllysKillDetonatesTheUnstableCharge()
        {
            Plant(2);
            // The ally is built by hand from the Commando body prefab on the player team, so it is
            // not one of Tristana's bodies.
            var master = new GameObject("AllyMaster").AddComponent<CharacterMaster>();
            master.bodyPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            master.teamIndex = TeamIndex.Player;
            CharacterBody ally = Spawned(master.SpawnBody(new Vector3(0f, 0f, 5f), Quaternion.identity), "Ally");
            // baseDamage 12 is the killer's damage that the blast is expected to use.
            ally.baseDamage = 12f;
            ally.RecalculateStats();
            enemy.healthComponent.TakeDamage(new DamageInfo { damage = 2000f, attacker = ally.gameObject });
            Assert.False(enemy.GetComponent<ATestModLaser.TristanaBombComponent>());
            Game.Step(2f);

            // The killing hit adds its stack first; the blast takes the killer's damage and team.
            Assert.Single(Lines("blast at"));
            Logged("radius 12.5 damage 15 (Linear) hit 0");
        }

        // A charge whose planter has died or left still goes off, with the planter's damage at planting.
        [Theory]
        [InlineData(1, "radius 12 damage 26 (Linear) hit 1")]
        [InlineData(2, "radius 12 damage 13 (Linear) hit 1")]
        public void ChargeDetonatesAfterItsPlanterIsGone(int variant, string blast)
        {
            Plant(variant);
            // Unity carries out Destroy at the end of the frame, so the planter is gone well
            // within the 4 s step.
            UnityEngine.Object.Destroy(tristana.gameObject);
            Game.Step(4f);

            Logged(blast);
            // Checks whichever stack buff belongs to the variant that was thrown.
            Assert.Equal(0, enemy.GetBuffCount(variant == 1 ? Plugin.tristbombstack : Plugin.tristteambombstack));
        }

        [Fact]
        public void DoppelgangersChargeBlastsThePlayerItSticksTo()
        {
            // SpawnEnemy uses the doppelganger master, so this enemy-team body has Tristana's
            // skills and can throw a charge at the player.
            CharacterBody doppelganger = SpawnEnemy(Vector3.zero, 1000f);
            CharacterBody player = SpawnTristana(new Vector3(10f, 0f, 0f));
            AimAt(doppelganger, player);
            Game.Step(0.02f);
            Assert.True(Press(doppelganger, SkillSlot.Secondary, 1));
            // 4.8 s covers the throw, the flight and the 4 s fuse.
            Game.Step(4.8f);

            Logged("radius 12 damage 26 (Linear) hit 1");
            Assert.Equal(1000f, doppelganger.healthComponent.health);
            Assert.True(player.healthComponent.health < player.maxHealth - 13f);
        }

        [Fact]
        public void HighAttackSpeedStillThrowsTheCharge()
        {
            tristana = SpawnTristana(Vector3.zero);
            enemy = SpawnEnemy(new Vector3(10f, 0f, 0f), 1000f);
            // Attack speed 6 only takes effect after RecalculateStats.
            tristana.baseAttackSpeed = 6f;
            tristana.RecalculateStats();
            AimAt(tristana, enemy);
            Game.Step(0.02f);
            Assert.True(Press(tristana, SkillSlot.Secondary, 1));
            Game.Step(0.02f);
            // The throw state plus the step before it are expected to last about 0.207 s.
            Near(0.207f, StepThroughState(tristana) + 0.02f);
            // Gives the orb time to arrive; its flight takes about 0.5 s elsewhere in this file.
            Game.Step(0.6f);

            Assert.True(enemy.HasBuff(Plugin.tristbombset));
        }

        [Fact]
        public void ThrowWithNoTargetRefundsTheStock()
        {
            tristana = SpawnTristana(Vector3.zero);
            enemy = SpawnEnemy(new Vector3(10f, 0f, 0f));
            // Aiming along -x points away from the only enemy, so the throw has no target.
            Aim(tristana, new Vector3(-1f, 0f, 0f));
            Game.Step(0.02f);
            Assert.True(Press(tristana, SkillSlot.Secondary, 1));
            // The press uses up the stock right away; after the state gives up, the stock is back
            // to 1 and no orb line is logged.
            Assert.Equal(0, tristana.skillLocator.secondary.stock);
            Game.Step(0.04f);

            Assert.IsType<EntityStates.Idle>(WeaponState(tristana));
            Assert.Equal(1, tristana.skillLocator.secondary.stock);
            Assert.Empty(Lines("orb"));
        }

        [Fact]
        public void SerializedTargetIsTheSameHurtBox()
        {
            enemy = SpawnEnemy(new Vector3(10f, 0f, 0f));
            HurtBox hurtBox = enemy.GetComponent<ModelLocator>().modelTransform.GetComponent<HurtBoxGroup>().mainHurtBox;
            var writer = new NetworkWriter();
            // Writes the state to a NetworkWriter and reads it back into a new instance; the same
            // HurtBox object must come out.
            new ExplosiveCharge { trackingTarget = hurtBox }.OnSerialize(writer);
            var copy = new ExplosiveCharge();
            copy.OnDeserialize(new NetworkReader(writer));

            Assert.Same(hurtBox, copy.trackingTarget);
        }
    }
}
