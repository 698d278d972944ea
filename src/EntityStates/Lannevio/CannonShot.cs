/*
 * Fires one heavy cannon projectile partway through the state and pushes the shooter backward.
 * OnEnter sets the timing from attack speed and starts the animation and sound. FixedUpdate calls
 * FireBullet every tick once fireDuration has passed, and the hasFired guard keeps it to a single
 * shot; the authority returns to the main state when duration ends. The projectile's blast push is
 * written onto the shared prefab just before firing.
 */
using UnityEngine;
using RoR2;
using RoR2.Projectile;
using R2API.Networking.Interfaces;
using R2API.Networking;
using EntityStates.Commando.CommandoWeapon;

namespace EntityStates.Lannevio
{
    public class CannonShot : BaseSkillState
    {
        //tweaks / balance
        public float damageCoefficient = 12f;
        private float baseDuration = 1.1f;
        public float knockbackForce = 1500f; //aprox 3 blinks
        public float trist_projectile_velocity = 130f;

        //fx (optimize if possible)
        public static float recoilAmplitude = 30f;
        public static float spreadBloomValue = 1.3f;

        //tweaking variables (don't touch)
        public static GameObject muzzleEffectPrefab;
        public static GameObject tracerEffectPrefab;
        public static GameObject hitEffectPrefab;
        public GameObject projectilePrefab;
        public static float force;
        /// <summary>
        /// fireDuration is 37% of duration: at attack speed 1 the state lasts 1.1s and fires at
        /// about 0.41s.
        /// </summary>
        private float fireDuration;
        private float duration;
        private Ray aimRay;
        private bool hasFired;
        public Vector3 Blashpush;
        private ChildLocator childLocator;


        public override void OnEnter()
        {
            base.OnEnter();
            aimRay = base.GetAimRay();
            this.duration = this.baseDuration / this.attackSpeedStat;
            this.fireDuration = 0.37f * this.duration;
            
            base.StartAimMode(this.aimRay, 3f, false);
            this.childLocator = base.GetModelTransform().GetComponent<ChildLocator>();

            base.PlayAnimation("Fullbody, Override", "tristana_ult_fire", "FireUlt.playbackRate", this.duration);
            this.projectilePrefab = ATestModLaser.ATestModLaser.blastBullet;
            AkSoundEngine.PostEvent("Ult1", base.gameObject);
            if (!ATestModLaser.ATestModLaser.tristVoiceConfig.Value)
            {
                AkSoundEngine.PostEvent("VoiceUlt", base.gameObject);
            }
        }

        //more modular, nice if in 2 states need to fire a bullet
        private void FireBullet(string targetMuzzle)
        {
            if (!this.hasFired)
            {
                this.hasFired = true;
                // Aim is read again at fire time, so the shot and the push follow where the player
                // aims then, not at state entry.
                this.aimRay = base.GetAimRay();
                AkSoundEngine.PostEvent("Ult2", base.gameObject);
                

                //muzzle flash
                if (muzzleEffectPrefab)
                {
                    EffectManager.SimpleMuzzleFlash(muzzleEffectPrefab, base.gameObject, targetMuzzle, false);
                }
                // With amplitude 30, the recoil arguments are -12, -24, -9 and 9.
                base.AddRecoil(-0.4f * CannonShot.recoilAmplitude, -0.8f * CannonShot.recoilAmplitude, -0.3f * CannonShot.recoilAmplitude, 0.3f * CannonShot.recoilAmplitude);

                //bullet part
                if(base.isAuthority)
                {
                    // The shared projectile prefab takes this shot's aim just before it is fired,
                    // so the blast push is about 19000 along the aim at fire time plus 1 upward.
                    this.projectilePrefab.GetComponent<ProjectileImpactExplosion>().bonusBlastForce = (aimRay.direction * 19000f + Vector3.up);
                    // Only the authority spawns the projectile, at 12 × damageStat and speed 130,
                    // starting one unit above the weapon tip child.
                    ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                    {
                        crit = base.RollCrit(),
                        damage = this.damageCoefficient * this.damageStat,
                        damageColorIndex = DamageColorIndex.Default,
                        damageTypeOverride = DamageType.Generic,
                        force = this.knockbackForce, //aprox 3 blinks base per hit
                        owner = base.gameObject,
                        position = this.childLocator.FindChild("WeaponTip").position + Vector3.up,
                        procChainMask = default(ProcChainMask),
                        projectilePrefab = this.projectilePrefab,
                        rotation = Quaternion.LookRotation(base.GetAimRay().direction),
                        useFuseOverride = false,
                        useSpeedOverride = true,
                        speedOverride = this.trist_projectile_velocity,
                        target = null
                    });
                }

                //give bloomspread
                base.characterBody.AddSpreadBloom(spreadBloomValue);

                //slow falling while firing!
                base.characterMotor.velocity.y = 0f;

                // Pushes the body opposite the aim with 3300, so firing downward lifts the body
                // and firing level knocks it back.
                base.characterMotor.ApplyForce(aimRay.direction * -3300, false, false);
                //end of slowfalling
            }
        }


        public override void OnExit()
        {
            base.OnExit();
        }

        

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.fixedAge >= this.fireDuration)
            {
                // Called every tick past fireDuration; FireBullet's hasFired check makes only the
                // first call fire.
                FireBullet("MuzzleRight");
            }
            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Stun priority makes this state harder to interrupt than the other skill states here.
            return InterruptPriority.Stun;
        }
    }
}
