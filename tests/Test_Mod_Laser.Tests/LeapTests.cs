/*
 * Checks the utility's two variants. Leap spawns Tristana and two enemies along +x and presses the
 * utility. It reads the motor velocity one step after the press, checks the flight flags and then
 * the flags and health after the state ends, and returns the launch velocity. Each test compares
 * that velocity and then checks its own landing blast. Variant 1 also checks a timed attack speed
 * buff.
 */
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;
using Plugin = ATestModLaser.ATestModLaser;

namespace Test_Mod_Laser.Tests
{
    public class LeapTests : GameTest
    {
        private CharacterBody tristana, landingEnemy;

        // Tristana leaps along +x from the floor; an enemy waits near where she comes down, another far off.
        private Vector3 Leap(int variant, float landingX)
        {
            tristana = SpawnTristana(Vector3.zero);
            landingEnemy = SpawnEnemy(new Vector3(landingX, 0f, 0f));
            SpawnEnemy(new Vector3(landingX + 20f, 0f, 0f));
            Aim(tristana, new Vector3(1f, 0f, 0f));
            Assert.True(Press(tristana, SkillSlot.Utility, variant));
            Game.Step(0.02f);
            // Read one step after the press, which gives the launch velocity.
            Vector3 velocity = tristana.GetComponent<CharacterMotor>().velocity;
            Game.Step(0.5f);
            // During the leap, fall damage is ignored and she is sprinting; both are cleared once
            // the state ends.
            Assert.True(tristana.bodyFlags.HasFlag(CharacterBody.BodyFlags.IgnoreFallDamage));
            Assert.True(tristana.isSprinting);
            StepThroughState(tristana);
            Logged("sound RocketJump1");
            // Air control is expected to be 0.25 after the leap.
            Assert.Equal(0.25f, tristana.GetComponent<CharacterMotor>().airControl);
            Assert.False(tristana.isSprinting);
            Assert.False(tristana.bodyFlags.HasFlag(CharacterBody.BodyFlags.IgnoreFallDamage));
            // She stays at full health, so neither the landing nor her own blast hurts her.
            Assert.Equal(100f, tristana.healthComponent.health);
            return velocity;
        }

        [Fact]
        public void RocketJumpLeapsAndBlastsWhereItLands()
        {
            Vector3 velocity = Leap(0, 70f);

            Near(28.49f, velocity.x, 0.01f);
            Near(36.95f, velocity.y, 0.01f);
            Logged("sound VoiceRocketJump");
            // TimeOf takes the first match of each, so RocketJump2 must have been logged at least
            // 1 s before RocketJump1.
            Assert.True(TimeOf("sound RocketJump1") - TimeOf("sound RocketJump2") >= 1f);
            // This matches a blast whose position has y and z at 0.00.
            Logged(", 0.00, 0.00) radius 10 damage 65 (None) hit 1");
            // 100 - 65 = 35, the landing blast's damage.
            Assert.Equal(35f, landingEnemy.healthComponent.health);
        }

        [Fact]
        public void ChargeJumpLandsAndHastesTristana()
        {
            Vector3 velocity = Leap(1, 24f);

            Near(15.09f, velocity.x, 0.01f);
            Near(23.37f, velocity.y, 0.01f);
            Logged("radius 10 damage 26 (None) hit 1");
            Logged("sound SpeedBuff");
            Logged("sound VoiceBuff");
            Assert.True(tristana.HasBuff(Plugin.attackSpeedBuff));
            // Attack speed is 2.1 while the buff lasts and back to 1 once it is removed about 5 s
            // later.
            Assert.Equal(2.1f, tristana.attackSpeed);
            float buffed = TimeOf("buff added: TristanaAttackSpeedBuff");

            Game.Step(5.1f);
            Near(5f, TimeOf("buff removed: TristanaAttackSpeedBuff") - buffed);
            Assert.Equal(1f, tristana.attackSpeed);
        }
    }
}
