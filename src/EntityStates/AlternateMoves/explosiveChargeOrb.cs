/*
 * A server-side orb that carries the explosive charge's damage to one hurtbox. Begin sets a fixed
 * travel time and spawns the visual effect tied to the target; OnArrival applies the stored damage
 * and fires the global hit events. The charge state fills the fields before adding the orb to the
 * OrbManager.
 */
using RoR2;
using RoR2.Orbs;
using UnityEngine;
using Test_Mod_Laser;
using EntityStates.AlternateMoves;

namespace EntityStates.AlternateMoves
{
    public class ExplosiveChargeOrb : Orb
    {
        public float damageValue;
        public GameObject attacker;
        public GameObject inflictor;
        public bool isCrit;
        public float procCoefficient = 1f;
        public ProcChainMask procChainMask;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
        public float speed = 50f;

        public override void Begin()
        {
            // Travel time is 0.5s regardless of distance, and the same value is passed to the
            // effect as genericFloat.
            duration = 0.5f;

            EffectData effectData = new EffectData
            {
                origin = origin,
                genericFloat = this.duration
            };
            effectData.SetHurtBoxReference(this.target);
           
            EffectManager.SpawnEffect(ATestModLaser.ATestModLaser.explosiveChargeBullet, effectData, true);
        }

        public override void OnArrival()
        {
            // Nothing happens if the target or its health component is gone by arrival.
            if (this.target)
            {
                HealthComponent healthComponent = this.target.healthComponent;
                if (healthComponent)
                {
                    // Force is zero and the hit position is the target's own transform.
                    DamageInfo damageInfo = new DamageInfo();
                    damageInfo.damage = this.damageValue;
                    damageInfo.attacker = this.attacker;
                    damageInfo.inflictor = this.inflictor;
                    damageInfo.force = Vector3.zero;
                    damageInfo.crit = this.isCrit;
                    damageInfo.procChainMask = this.procChainMask;
                    damageInfo.procCoefficient = procCoefficient;
                    damageInfo.position = this.target.transform.position;
                    damageInfo.damageColorIndex = this.damageColorIndex;
                    damageInfo.damageType = this.damageType;
                    healthComponent.TakeDamage(damageInfo);
                    // Reports the hit to GlobalEventManager after the damage, so on-hit and
                    // on-hit-all item effects are triggered for this orb.
                    GlobalEventManager.instance.OnHitEnemy(damageInfo, healthComponent.gameObject);
                    GlobalEventManager.instance.OnHitAll(damageInfo, healthComponent.gameObject);
                }
            }
        }
    }
}
