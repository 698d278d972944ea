/*
 * Fires one explosive projectile the moment the state is entered, then waits out a duration
 * shortened by attack speed before the authority returns to the main state. Its static
 * recoilAmplitude and spreadBloomValue are also read by PrimaryAttack and ShellAmmo, so changing
 * them affects those shots too.
 */
using RoR2;
using RoR2.Projectile;
using EntityStates.Commando.CommandoWeapon;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates.Toolbot;

namespace EntityStates.Lannevio
{
    public class ExampleState : BaseSkillState
    {

        //tweaks / balance
        public float damageCoefficient = 3.5f;
        /// <summary>
        /// Divided by attack speed: at attack speed 1 the state lasts 1.24s, and at 2 it lasts
        /// 0.62s.
        /// </summary>
        private float baseDuration = 1.24f;
        public float trist_projectile_velocity = 100f;

        //fx (optimize if possible)
        public static float recoilAmplitude = 10f;
        public static float spreadBloomValue = 0.3f;

        //tweaking variables (don't touch)
        private ChildLocator childLocator;
        public static GameObject muzzleEffectPrefab;
        public static GameObject tracerEffectPrefab;
        public static GameObject hitEffectPrefab;
        public GameObject projectilePrefab;
        public static float force;
        private float duration;
        private Ray aimRay;
        //end of tweaking variables


        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration / this.attackSpeedStat;
            this.aimRay = base.GetAimRay();
            base.StartAimMode(this.aimRay, 3f, false);
            this.childLocator = base.GetModelTransform().GetComponent<ChildLocator>();
            // Animation playback is scaled so the throw animation fits the shortened duration.
            base.PlayAnimation("Gesture, Override", "Tristana_Special_Shot", "FireSpecial.playbackRate", this.duration);
            this.projectilePrefab = ATestModLaser.ATestModLaser.explosiveBullet;

            AkSoundEngine.PostEvent("CritShot", base.gameObject);
            if (!ATestModLaser.ATestModLaser.tristVoiceConfig.Value)
            {
                AkSoundEngine.PostEvent("VoiceExplosiveShot", base.gameObject);
            }

            // Fired directly from OnEnter after the animation and sounds start, so there is no
            // wind-up and no hasFired guard; each entry fires once.
            FireBullet("MuzzleRight");
        }


        void FireBullet(string targetMuzzle)
        {
            EffectManager.SimpleMuzzleFlash(FireBarrage.effectPrefab, base.gameObject, targetMuzzle, false);
            // With amplitude 10, the recoil arguments are -4, -8, -3 and 3.
            base.AddRecoil(-0.4f * ExampleState.recoilAmplitude, -0.8f * ExampleState.recoilAmplitude, -0.3f * ExampleState.recoilAmplitude, 0.3f * ExampleState.recoilAmplitude);

            if (base.isAuthority)
            {
                // Only the authority spawns the projectile, at 3.5 × damageStat and speed 100,
                // aimed along a fresh aim ray and starting one unit above the weapon tip.
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    crit = base.RollCrit(),
                    damage = this.damageCoefficient * this.damageStat,
                    damageColorIndex = DamageColorIndex.Default,
                    force = 10f,
                    owner = base.gameObject,
                    position = this.childLocator.FindChild("WeaponTip").position + Vector3.up,
                    procChainMask = default(ProcChainMask),
                    projectilePrefab = ATestModLaser.ATestModLaser.explosiveBullet,
                    rotation = Quaternion.LookRotation(base.GetAimRay().direction),
                    useFuseOverride = false,
                    useSpeedOverride = true,
                    speedOverride = this.trist_projectile_velocity,
                    target = null
                });
            }

            //give bloomspread
            base.characterBody.AddSpreadBloom(spreadBloomValue);
        }


        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
