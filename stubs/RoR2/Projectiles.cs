// Stand-in for the game's projectiles (RoR2.Projectile): fired with their owner's figures, they fly
// straight, blast where they meet the first enemy body, or expire. Ghosts are visuals: not drawn.
using UnityEngine;

namespace RoR2.Projectile
{
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab, owner, target;
        public Vector3 position;
        public Quaternion rotation;
        public float damage, force, speedOverride;
        public bool crit, useFuseOverride, useSpeedOverride;
        public DamageColorIndex damageColorIndex;
        public DamageType? damageTypeOverride;
        public ProcChainMask procChainMask;
    }

    public class ProjectileController : MonoBehaviour
    {
        public float procCoefficient = 1f;
        public GameObject ghostPrefab, owner;
        public ProcChainMask procChainMask;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage, force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
    }

    public class ProjectileGhostController : MonoBehaviour { }

    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed, lifetime = 5f;
        private float age;

        private void FixedUpdate()
        {
            Vector3 from = transform.position;
            Vector3 to = from + transform.forward * desiredForwardSpeed * Time.fixedDeltaTime;
            CharacterBody body = CharacterBody.FirstHit(from, to, GetComponent<ProjectileController>().owner, out Vector3 point);
            transform.position = body ? point : to;
            if (body)
            {
                Debug.Log("projectile " + name + " hit " + body.name + " at " + point);
                GetComponent<ProjectileImpactExplosion>().Detonate();
            }
            else if ((age += Time.fixedDeltaTime) >= lifetime) Debug.Log("projectile " + name + " expired");
            else return;
            Destroy(gameObject);
        }
    }

    public class ProjectileImpactExplosion : MonoBehaviour
    {
        public GameObject impactEffect;
        public float blastRadius, blastDamageCoefficient = 1f, blastProcCoefficient = 1f;
        public BlastAttack.FalloffModel falloffModel;
        public Vector3 bonusBlastForce;

        internal void Detonate()
        {
            var controller = GetComponent<ProjectileController>();
            var projectileDamage = GetComponent<ProjectileDamage>();
            if (impactEffect) EffectManager.SpawnEffect(impactEffect, new EffectData { origin = transform.position, scale = blastRadius }, true);
            new BlastAttack
            {
                attacker = controller.owner,
                inflictor = gameObject,
                teamIndex = controller.owner.GetComponent<TeamComponent>().teamIndex,
                position = transform.position,
                radius = blastRadius,
                baseDamage = projectileDamage.damage * blastDamageCoefficient,
                baseForce = projectileDamage.force,
                bonusForce = bonusBlastForce,
                crit = projectileDamage.crit,
                damageType = projectileDamage.damageType,
                damageColorIndex = projectileDamage.damageColorIndex,
                procCoefficient = controller.procCoefficient * blastProcCoefficient,
                procChainMask = controller.procChainMask,
                falloffModel = falloffModel
            }.Fire();
        }
    }

    public class ProjectileManager : MonoBehaviour
    {
        public static ProjectileManager instance;

        private void Awake() => instance = this;

        /// <summary>
        /// The info's target and useFuseOverride are not read here, whereas the game's manager
        /// hands them on to the projectile.
        /// </summary>
        public void FireProjectile(FireProjectileInfo info)
        {
            GameObject projectile = Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            var controller = projectile.GetComponent<ProjectileController>();
            controller.owner = info.owner;
            controller.procChainMask = info.procChainMask;
            var projectileDamage = projectile.GetComponent<ProjectileDamage>();
            projectileDamage.damage = info.damage;
            projectileDamage.force = info.force;
            projectileDamage.crit = info.crit;
            projectileDamage.damageColorIndex = info.damageColorIndex;
            if (info.damageTypeOverride.HasValue) projectileDamage.damageType = info.damageTypeOverride.Value;
            var simple = projectile.GetComponent<ProjectileSimple>();
            if (info.useSpeedOverride) simple.desiredForwardSpeed = info.speedOverride;
            projectile.name = info.projectilePrefab.name;
            Debug.Log("projectile " + projectile.name + " fired by " + info.owner.name + " from " + info.position + ": damage " + projectileDamage.damage
                + ", speed " + simple.desiredForwardSpeed + ", force " + projectileDamage.force + ", type " + projectileDamage.damageType);
        }
    }
}
