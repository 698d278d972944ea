/*
 * Exercises variant 0 of the special skill from start to finish. The test presses it and re-aims
 * during the windup. It then steps the game until the second sound appears in the log, and checks
 * the shot, the push on Tristana and the blast on three enemies. All times are read from the
 * shared log and measured from the entered-state line. A second test sets the static voice config
 * only around one press and restores it, because every test shares that config.
 */
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;
using Plugin = ATestModLaser.ATestModLaser;

namespace Test_Mod_Laser.Tests
{
    public class BusterShotTests : GameTest
    {
        [Fact]
        public void BusterShotPushesTristanaBackAndBlastsEveryEnemyNear()
        {
            CharacterBody tristana = SpawnTristana(Vector3.zero);
            CharacterBody target = SpawnEnemy(new Vector3(10f, 0f, 0f), 1000f);
            CharacterBody behind = SpawnEnemy(new Vector3(25f, 0f, 0f), 1000f);
            CharacterBody far = SpawnEnemy(new Vector3(35f, 0f, 0f), 1000f);
            // The first aim is along +z, away from the enemies lined up on +x, so only the re-aim
            // after one step can point the shot at them.
            Aim(tristana, new Vector3(0f, 0f, 1f));

            // She turns to the enemies during the windup: the shot and its blast push follow.
            Assert.True(Press(tristana, SkillSlot.Special, 0));
            Game.Step(0.02f);
            Aim(tristana, new Vector3(1f, 0f, 0f));
            float entered = TimeOf("entered EntityStates.Lannevio.CannonShot");
            Logged("sound Ult1");
            Logged("sound VoiceUlt");
            // The weapon machine is still busy with the special, so a primary press is expected to
            // fail.
            Assert.False(Press(tristana, SkillSlot.Primary, 0));

            while (Lines("Ult2").Count == 0) Game.Step(0.02f);
            Near(0.407f, TimeOf("sound Ult2") - entered);
            Logged("projectile Blastball fired by Tristana from (0.00, 1.10, 0.00): damage 156, speed 130, force 1500, type Generic");
            // Aim is now +x, and the push goes the other way, to exactly -33 on x.
            Assert.Equal(-33f, tristana.GetComponent<CharacterMotor>().velocity.x);
            Assert.Equal(0f, tristana.GetComponent<CharacterMotor>().velocity.y, 3);

            // The total time in the state is the time already spent until Ult2 plus what
            // StepThroughState still counts.
            Near(1.1f, StepThroughState(tristana) + TimeOf("sound Ult2") - entered);
            Logged("radius 20 damage 156 (None) hit 2");
            // Each of the two enemies hit loses the logged 156: 1000 - 156 = 844. The enemy at
            // x=35 is expected to stay at 1000.
            Assert.Equal(844f, target.healthComponent.health);
            Assert.Equal(844f, behind.healthComponent.health);
            Assert.Equal(1000f, far.healthComponent.health);
            Assert.True(target.GetComponent<CharacterMotor>().velocity.x > 150f);
        }

        [Fact]
        public void DisabledVoiceLinesMuteOnlyTheVoice()
        {
            CharacterBody tristana = SpawnTristana(Vector3.zero);
            // The config value is static plugin state, so finally puts it back to false even if
            // the press throws.
            Plugin.tristVoiceConfig.Value = true;
            try
            {
                Press(tristana, SkillSlot.Special, 0);
                Game.Step(0.04f);
            }
            finally { Plugin.tristVoiceConfig.Value = false; }

            Logged("sound Ult1");
            Assert.Empty(Lines("VoiceUlt"));
        }
    }
}
