// Stand-in for the game's attacks and effects (RoR2, RoR2.Orbs, RoR2.Projectile): blasts, bullets,
// delayed blasts, the death event, target search, effects, orbs and projectiles, done in plain
// geometry and logged. Muzzle flashes and effect visuals are presentation and draw nothing.
using System.Collections.Generic;
using System.Linq;
using RoR2.Orbs;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf }

    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }

        public struct Result
        {
            public int hitCount;
        }

        public GameObject attacker, inflictor;
        public float baseDamage, baseForce, radius, procCoefficient = 1f;
        public Vector3 bonusForce, position;
        public bool crit;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public FalloffModel falloffModel = FalloffModel.Linear;
        public AttackerFiltering attackerFiltering;
        public TeamIndex teamIndex;
        public ProcChainMask procChainMask;

        // Hits every living body of another team within the radius, scaled by the falloff, and
        // pushes it away from the centre.
        public Result Fire()
        {
            List<CharacterBody> hit = CharacterBody.instancesList.Where(b => b && b.healthComponent.alive && b.teamComponent.teamIndex != teamIndex
                && !(attackerFiltering == AttackerFiltering.NeverHitSelf && b.gameObject == attacker)
                && Vector3.Distance(b.corePosition, position) <= radius).ToList();
            Debug.Log("blast at " + position + " radius " + radius + " damage " + baseDamage + " (" + falloffModel + ") hit " + hit.Count);
            foreach (CharacterBody body in hit)
            {
                float distance = Vector3.Distance(body.corePosition, position);
                float scale = falloffModel == FalloffModel.Linear ? 1f - distance / radius
                    : falloffModel == FalloffModel.SweetSpot && distance > radius / 4f ? 0.5f : 1f;
                body.healthComponent.TakeDamage(new DamageInfo
                {
                    damage = baseDamage * scale,
                    attacker = attacker,
                    inflictor = inflictor,
                    force = (body.corePosition - position).normalized * baseForce * scale + bonusForce,
                    crit = crit,
                    procCoefficient = procCoefficient,
                    procChainMask = procChainMask,
                    position = body.corePosition,
                    damageColorIndex = damageColorIndex,
                    damageType = damageType
                });
            }
            return new Result { hitCount = hit.Count };
        }
    }

    public class BulletAttack
    {
        public GameObject owner, weapon, tracerEffectPrefab, hitEffectPrefab;
        public Vector3 origin, aimVector;
        public float minSpread, maxSpread, damage, force, procCoefficient = 1f, maxDistance = 200f;
        public string muzzleName;
        public bool isCrit;
        public DamageType damageType;

        // Hits the first enemy body along the ray.
        public void Fire()
        {
            Vector3 end = origin + aimVector.normalized * maxDistance;
            CharacterBody body = CharacterBody.FirstHit(origin, end, owner, out Vector3 point);
            EffectManager.SpawnEffect(tracerEffectPrefab, new EffectData { origin = body ? point : end, start = origin }, true);
            if (!body) return;
            Debug.Log("bullet from " + owner.name + " hit " + body.name + " at " + point);
            EffectManager.SpawnEffect(hitEffectPrefab, new EffectData { origin = point }, true);
            body.healthComponent.TakeDamage(new DamageInfo
            {
                damage = damage,
                attacker = owner,
                inflictor = weapon,
                force = aimVector.normalized * force,
                crit = isCrit,
                procCoefficient = procCoefficient,
                position = point,
                damageType = damageType
            });
        }
    }

    public class TeamFilter : MonoBehaviour
    {
        public TeamIndex teamIndex;
    }

    // Fires its blast, with its own team filter's team, once maxTimer has passed.
    public class DelayBlast : MonoBehaviour
    {
        public Vector3 position, bonusForce;
        public float baseDamage, baseForce, radius, maxTimer;
        public GameObject attacker, inflictor;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public BlastAttack.FalloffModel falloffModel;
        private float timer;

        private void FixedUpdate()
        {
            timer += Time.fixedDeltaTime;
            if (timer < maxTimer) return;
            new BlastAttack
            {
                position = position,
                baseDamage = baseDamage,
                baseForce = baseForce,
                bonusForce = bonusForce,
                radius = radius,
                attacker = attacker,
                inflictor = inflictor,
                crit = crit,
                damageColorIndex = damageColorIndex,
                falloffModel = falloffModel,
                teamIndex = GetComponent<TeamFilter>().teamIndex
            }.Fire();
            Destroy(gameObject);
        }
    }

    public class GlobalEventManager : MonoBehaviour
    {
        public static GlobalEventManager instance;
        public GameObject explodeOnDeathPrefab;

        private void Awake() => instance = this;

        /// <summary>
        /// Runs only the hooks registered on this method, over an empty original, so none of the
        /// game's own death handling, such as on-kill item effects, happens in this stub.
        /// </summary>
        public void OnCharacterDeath(DamageReport damageReport) => On.RoR2.GlobalEventManager.Call((self, report) => { }, this, damageReport);
        /// <summary>
        /// Does nothing in this stub, while the game applies the attacker's on-hit item effects to
        /// the victim here.
        /// </summary>
        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim) { }
        public void OnHitAll(DamageInfo damageInfo, GameObject hitObject) { }
    }

    public struct TeamMask
    {
        private int mask;
        public static TeamMask GetEnemyTeams(TeamIndex teamIndex) => new TeamMask { mask = ~(1 << ((int)teamIndex + 1)) };
        public bool HasTeam(TeamIndex teamIndex) => (mask & (1 << ((int)teamIndex + 1))) != 0;
    }

    // Bullseye hurtboxes of living bodies, filtered by team, distance, angle and excluded object, sorted.
    public class BullseyeSearch
    {
        public enum SortMode { None, Distance }

        public TeamMask teamMaskFilter;
        public Vector3 searchOrigin, searchDirection;
        public float maxDistanceFilter = float.PositiveInfinity, maxAngleFilter = 180f;
        public SortMode sortMode;
        private List<HurtBox> candidates = new List<HurtBox>();

        public void RefreshCandidates()
        {
            candidates = HurtBox.bullseyes.Where(h => h && h.healthComponent.alive && teamMaskFilter.HasTeam(h.healthComponent.body.teamComponent.teamIndex)
                && Vector3.Distance(h.transform.position, searchOrigin) <= maxDistanceFilter
                && Vector3.Angle(searchDirection, h.transform.position - searchOrigin) <= maxAngleFilter).ToList();
            if (sortMode == SortMode.Distance) candidates = candidates.OrderBy(h => Vector3.Distance(h.transform.position, searchOrigin)).ToList();
        }

        public void FilterOutGameObject(GameObject gameObject) => candidates.RemoveAll(h => h.healthComponent.gameObject == gameObject);
        public IEnumerable<HurtBox> GetResults() => candidates;
    }

    public struct HurtBoxReference
    {
        public GameObject rootObject;
        public byte hurtBoxIndexPlusOne;

        public static HurtBoxReference FromHurtBox(HurtBox hurtBox) => hurtBox
            ? new HurtBoxReference { rootObject = hurtBox.healthComponent.gameObject, hurtBoxIndexPlusOne = (byte)(hurtBox.indexInGroup + 1) }
            : default;

        public HurtBox ResolveHurtBox() => rootObject && hurtBoxIndexPlusOne > 0
            ? rootObject.GetComponent<ModelLocator>().modelTransform.GetComponent<HurtBoxGroup>().hurtBoxes[hurtBoxIndexPlusOne - 1]
            : null;
    }

    public static class NetworkExtensions
    {
        public static void Write(this NetworkWriter writer, HurtBoxReference hurtBoxReference)
        {
            writer.Write(hurtBoxReference.rootObject);
            writer.Write(hurtBoxReference.hurtBoxIndexPlusOne);
        }

        public static HurtBoxReference ReadHurtBoxReference(this NetworkReader reader) =>
            new HurtBoxReference { rootObject = reader.ReadGameObject(), hurtBoxIndexPlusOne = reader.ReadByte() };
    }

    public class EffectData
    {
        public Vector3 origin, start;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f, genericFloat;
        public HurtBoxReference hurtBoxReference;
        public void SetHurtBoxReference(HurtBox hurtBox) => hurtBoxReference = HurtBoxReference.FromHurtBox(hurtBox);
    }

    // An effect in the scene goes away a second after it is spawned.
    public class EffectComponent : MonoBehaviour
    {
        private float age;

        private void FixedUpdate()
        {
            if ((age += Time.fixedDeltaTime) >= 1f) Destroy(gameObject);
        }
    }

    public class VFXAttributes : MonoBehaviour
    {
        public enum VFXIntensity { Low, Medium, High }
        public enum VFXPriority { Low, Medium, Always }

        public VFXIntensity vfxIntensity;
        public VFXPriority vfxPriority;
    }

    public class ApplyTorqueOnStart : MonoBehaviour
    {
        public Vector3 localTorque;
    }

    public static class EffectCatalog
    {
        internal static readonly HashSet<GameObject> effects = new HashSet<GameObject>();
    }

    public static class EffectManager
    {
        // Spawns an effect of the effect catalog at its origin; any other is an error.
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab || !EffectCatalog.effects.Contains(effectPrefab))
            {
                Debug.LogError("effect " + (effectPrefab ? effectPrefab.name : "null") + " is not in the effect catalog");
                return;
            }
            Debug.Log("effect " + effectPrefab.name + " at " + effectData.origin + " scale " + effectData.scale);
            Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
        }

        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit) { }
    }
}

namespace RoR2.Orbs
{
    public class Orb
    {
        public Vector3 origin;
        public HurtBox target;
        public float duration;
        public virtual void Begin() { }
        public virtual void OnArrival() { }
    }

    // Begins each orb added, and has it arrive once its duration has passed.
    public class OrbManager : MonoBehaviour
    {
        public static OrbManager instance;
        private readonly List<(Orb orb, float arrival)> orbs = new List<(Orb, float)>();

        private void Awake() => instance = this;

        public void AddOrb(Orb orb)
        {
            orb.Begin();
            Debug.Log("orb " + orb.GetType().Name + " begun toward " + (orb.target ? orb.target.healthComponent.name : "nothing") + ", " + orb.duration + " s");
            orbs.Add((orb, Time.fixedTime + orb.duration));
        }

        private void FixedUpdate()
        {
            foreach (var due in orbs.Where(o => o.arrival <= Time.fixedTime + 0.0001f).ToList())
            {
                orbs.Remove(due);
                Debug.Log("orb " + due.orb.GetType().Name + " arrived");
                due.orb.OnArrival();
            }
        }
    }

    public class OrbEffect : MonoBehaviour
    {
        public Vector3 startVelocity1, startVelocity2, endVelocity1, endVelocity2;
        public AnimationCurve movementCurve;
    }
}
