/*
 * A primary shot state: after a short delay scaled by attack speed, it fires one slowing cannon
 * projectile, then returns to the main state when its duration ends. FireBullet is virtual and
 * guarded by the public hasFired flag, so subclasses such as ShellAmmo replace the shot while
 * keeping this state's timing. Recoil and bloom come from ExampleState's statics rather than this
 * class's own.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using EntityStates.Commando.CommandoWeapon;
using KinematicCharacterController;
using R2API.Networking;
using R2API.Networking.Interfaces;

namespace EntityStates.Lannevio
{
    public class PrimaryAttack : BaseSkillState
    {
        //tweaks / balance
        public float damageCoefficient = 3f;
        public float baseDuration = 0.8f;
        public float trist_projectile_velocity = 130f;

        //fx (optimize if possible)
        public static float recoilAmplitude = 10f;
        public static float spreadBloomValue = 0.3f;

        //tweaking variables (don't touch)
        public ChildLocator childLocator;
        public static GameObject muzzleEffectPrefab;
        public static GameObject tracerEffectPrefab;
        public static GameObject hitEffectPrefab;
        public GameObject projectilePrefab;
        public static string firePistolSoundString;
        public static float force;
        private float duration;
        private float fireDuration;
        public Ray aimRay;

        /// <summary>
        /// Public so overrides of FireBullet can share the once-per-state guard.
        /// </summary>
        public bool hasFired;

        public override void OnEnter()
        {
            base.OnEnter();
            this.duration = this.baseDuration / this.attackSpeedStat;
            // The fire point is 15% into the state: at attack speed 1 the state lasts 0.8s and
            // fires at 0.12s; at attack speed 2, it lasts 0.4s and fires at 0.06s.
            this.fireDuration = 0.15f * this.duration;
            this.childLocator = base.GetModelTransform().GetComponent<ChildLocator>();

            // Captured once here; subclasses such as ShellAmmo aim from this ray, while the
            // projectile below reads a fresh aim ray.
            this.aimRay = base.GetAimRay();
            base.StartAimMode(this.aimRay, 3f, false);

            base.PlayAnimation("Gesture, Override", "tristana_attack", "FireGun.playbackRate", this.duration);
        }


        public override void OnExit()
        {
            base.OnExit();
        }

        //more modular, nice if in 2 states need to fire a bullet
        public virtual void FireBullet(string targetMuzzle)
        {
            // FixedUpdate calls this every tick past fireDuration; the flag lets only the first
            // call fire.
            if (!this.hasFired)
            {
                this.hasFired = true;

                AkSoundEngine.PostEvent("Shoot", base.gameObject);

                //muzzle flash
                EffectManager.SimpleMuzzleFlash(FireBarrage.effectPrefab, base.gameObject, targetMuzzle, false);
                // Uses ExampleState's amplitude of 10, giving -4, -8, -3 and 3.
                base.AddRecoil(-0.4f * ExampleState.recoilAmplitude, -0.8f * ExampleState.recoilAmplitude, -0.3f * ExampleState.recoilAmplitude, 0.3f * ExampleState.recoilAmplitude);

                //bullet part
                if (base.isAuthority)
                {
                    // Authority-only spawn of the small cannon projectile at 3 × damageStat, with
                    // SlowOnHit and zero force, flying at 130 from one unit above the weapon tip.
                    ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                    {
                        crit = base.RollCrit(),
                        damage = this.damageCoefficient * this.damageStat,
                        damageColorIndex = DamageColorIndex.Default,
                        damageTypeOverride = DamageType.SlowOnHit,
                        force = 0f,
                        owner = base.gameObject,
                        position = this.childLocator.FindChild("WeaponTip").position + Vector3.up,
                        procChainMask = default(ProcChainMask),
                        projectilePrefab = ATestModLaser.ATestModLaser.smallCannonBullet,
                        rotation = Quaternion.LookRotation(base.GetAimRay().direction),
                        useFuseOverride = false,
                        useSpeedOverride = true,
                        speedOverride = this.trist_projectile_velocity,
                        target = null
                    });
                }

                //give bloomspread
                base.characterBody.AddSpreadBloom(ExampleState.spreadBloomValue);
            }
        }


        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.fixedAge >= this.fireDuration)
            {
                FireBullet("WeaponTip");
            }

            // Leaving is requested only by the authority, once fixedAge reaches duration.
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Skill is the lowest priority among these states, so the primary can be interrupted
            // more easily.
            return InterruptPriority.Skill;
        }
    }
}
