// Stand-in for the game's characters (RoR2): bodies with level 1 stats, buffs and timed buffs,
// health and damage, death, teams and masters. Calls that the plugin hooks run through On.RoR2.
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using UnityEngine;

namespace RoR2
{
    public enum TeamIndex { None = -1, Neutral, Player, Monster }
    public enum HullClassification { Human, Golem, BeetleQueen }
    public enum DamageColorIndex { Default, Item }

    [System.Flags]
    public enum DamageType : uint
    {
        /// <summary>
        /// Only these flags exist in this stub, at values of its own; the game's enum has many more
        /// flags on other bits.
        /// </summary>
        Generic = 0, SlowOnHit = 1, Stun1s = 2, IgniteOnHit = 4, PercentIgniteOnHit = 8
    }

    public struct ProcChainMask { }

    public class DamageInfo
    {
        public float damage, procCoefficient = 1f;
        public GameObject attacker, inflictor;
        public Vector3 force, position;
        public bool crit;
        public ProcChainMask procChainMask;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
    }

    public class DamageReport
    {
        public DamageInfo damageInfo;
        public HealthComponent victim;
        public CharacterBody victimBody, attackerBody;
        public CharacterMaster attackerMaster;
        public TeamIndex attackerTeamIndex = TeamIndex.None;
        public float damageDealt;

        public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt)
        {
            this.damageInfo = damageInfo;
            this.victim = victim;
            this.damageDealt = damageDealt;
            victimBody = victim.body;
            attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
            if (!attackerBody) return;
            attackerMaster = attackerBody.master;
            attackerTeamIndex = attackerBody.teamComponent.teamIndex;
        }
    }

    public class TeamComponent : MonoBehaviour
    {
        public bool hideAllyCardDisplay;
        public TeamIndex teamIndex = TeamIndex.None;
    }

    public class VehicleSeat : MonoBehaviour { }

    public class CharacterBody : MonoBehaviour
    {
        [System.Flags]
        public enum BodyFlags { None = 0, IgnoreFallDamage = 1, ImmuneToExecutes = 2 }

        internal static readonly List<CharacterBody> instancesList = new List<CharacterBody>();

        public int bodyIndex, baseJumpCount;
        public uint skinIndex;
        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState, wasLucky, hideCrosshair, isChampion, isSprinting;
        public float mainRootSpeed, baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, levelMaxShield;
        public float baseMoveSpeed, levelMoveSpeed, baseAcceleration, baseJumpPower, levelJumpPower, baseDamage, levelDamage;
        public float baseAttackSpeed, levelAttackSpeed, baseCrit, levelCrit, baseArmor, levelArmor, sprintingSpeedMultiplier;
        public Transform aimOriginTransform;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public VehicleSeat currentVehicle;
        public CharacterMaster master;

        public float maxHealth { get; private set; }
        public float damage { get; private set; }
        public float attackSpeed { get; private set; }
        public float crit { get; private set; }
        public float moveSpeed { get; private set; }
        public float acceleration { get; private set; }

        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public Vector3 corePosition => transform.position;
        public Vector3 footPosition => transform.position + Vector3.down * (GetComponent<CapsuleCollider>() is CapsuleCollider c && c ? c.height / 2f : 0f);

        private class TimedBuff
        {
            public BuffIndex buffIndex;
            public float timer;
        }

        private int[] buffs;
        private List<TimedBuff> timedBuffs;

        private void Awake()
        {
            buffs = new int[BuffCatalog.buffCount];
            timedBuffs = new List<TimedBuff>();
            instancesList.Add(this);
        }

        private void OnDestroy() => instancesList.Remove(this);

        public void RecalculateStats() => On.RoR2.CharacterBody.Call(new On.RoR2.CharacterBody.orig_RecalculateStats(RecalculateStatsOrig), this);

        private static void RecalculateStatsOrig(CharacterBody self)
        {
            // Only base values are copied, so items, buffs and level never change the stats here;
            // the game applies all three.
            self.maxHealth = self.baseMaxHealth;
            self.damage = self.baseDamage;
            self.attackSpeed = self.baseAttackSpeed;
            self.crit = self.baseCrit;
            self.moveSpeed = self.baseMoveSpeed;
            self.acceleration = self.baseAcceleration;
        }

        public bool RollCrit() => Util.CheckRoll(crit, master);
        public void AddSpreadBloom(float value) { }

        public int GetBuffCount(BuffIndex buffType) => buffType >= 0 && (int)buffType < buffs.Length ? buffs[(int)buffType] : 0;
        public bool HasBuff(BuffIndex buffType) => GetBuffCount(buffType) > 0;

        public void AddBuff(BuffIndex buffType)
        {
            BuffDef def = BuffCatalog.GetBuffDef(buffType);
            if (!def.canStack && HasBuff(buffType)) return;
            if ((int)buffType >= buffs.Length) System.Array.Resize(ref buffs, BuffCatalog.buffCount);
            buffs[(int)buffType]++;
            Debug.Log(name + " buff added: " + def.name + " (" + buffs[(int)buffType] + ")");
            // Stats are recalculated at once here; the game marks them dirty and recalculates them
            // on its next update.
            RecalculateStats();
        }

        public void RemoveBuff(BuffIndex buffType)
        {
            if (!HasBuff(buffType)) return;
            BuffDef def = BuffCatalog.GetBuffDef(buffType);
            buffs[(int)buffType]--;
            Debug.Log(name + " buff removed: " + def.name + " (" + buffs[(int)buffType] + ")");
            if (buffs[(int)buffType] == 0) On.RoR2.CharacterBody.Call((self, buffDef) => { }, this, def);
            RecalculateStats();
        }

        // A buff that cannot stack keeps one timer, set to the longer of the two.
        public void AddTimedBuff(BuffIndex buffType, float duration)
        {
            TimedBuff timed = timedBuffs.Find(t => t.buffIndex == buffType);
            if (timed != null && !BuffCatalog.GetBuffDef(buffType).canStack)
            {
                timed.timer = Mathf.Max(timed.timer, duration);
                return;
            }
            timedBuffs.Add(new TimedBuff { buffIndex = buffType, timer = duration });
            AddBuff(buffType);
        }

        private void FixedUpdate() => On.RoR2.CharacterBody.Call(new On.RoR2.CharacterBody.orig_FixedUpdate(FixedUpdateOrig), this);

        private static void FixedUpdateOrig(CharacterBody self)
        {
            foreach (TimedBuff timed in self.timedBuffs.ToList())
            {
                timed.timer -= Time.fixedDeltaTime;
                if (timed.timer > 0f) continue;
                self.timedBuffs.Remove(timed);
                self.RemoveBuff(timed.buffIndex);
            }
        }

        // The body's capsule, upright around its core.
        internal bool Contains(Vector3 point)
        {
            var capsule = GetComponent<CapsuleCollider>();
            Vector3 d = point - corePosition;
            return System.Math.Abs(d.y) <= capsule.height / 2f && new Vector3(d.x, 0f, d.z).magnitude <= capsule.radius;
        }

        // The first living body of another team than the owner's along the segment, and where it is met.
        internal static CharacterBody FirstHit(Vector3 from, Vector3 to, GameObject owner, out Vector3 point)
        {
            TeamIndex team = owner && owner.GetComponent<TeamComponent>() is TeamComponent t && t ? t.teamIndex : TeamIndex.None;
            List<CharacterBody> targets = instancesList.Where(b => b && b.gameObject != owner && b.teamComponent.teamIndex != team && b.healthComponent.alive).ToList();
            float length = (to - from).magnitude;
            for (float s = 0f; ; s += 0.1f)
            {
                point = from + (to - from).normalized * System.Math.Min(s, length);
                foreach (CharacterBody body in targets)
                    if (body.Contains(point)) return body;
                if (s >= length) return null;
            }
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health, shield, barrier, magnetiCharge, globalDeathEventChanceCoefficient;
        public bool dontShowHealthbar;
        public CharacterBody body;

        public bool alive => health > 0f;

        private void Awake() => body = GetComponent<CharacterBody>();

        public void TakeDamage(DamageInfo damageInfo) => On.RoR2.HealthComponent.Call(TakeDamageOrig, this, damageInfo);

        private static void TakeDamageOrig(HealthComponent self, DamageInfo damageInfo)
        {
            if (!self.alive) return;
            // Crits double the damage, but armor, barrier and shield are ignored here and health
            // takes it all; the game applies armor and spends barrier and shield first.
            float amount = damageInfo.crit ? damageInfo.damage * 2f : damageInfo.damage;
            self.health = Mathf.Max(0f, self.health - amount);
            Debug.Log(self.name + " took " + amount + " damage (" + damageInfo.damageType + "), health " + self.health + "/" + self.body.maxHealth);
            // Ignition is only a four-second OnFire timed buff here, with none of the game's burn
            // damage over time.
            if ((damageInfo.damageType & (DamageType.IgniteOnHit | DamageType.PercentIgniteOnHit)) != 0)
                self.body.AddTimedBuff(BuffIndex.OnFire, 4f);
            CharacterMotor motor = self.GetComponent<CharacterMotor>();
            if (motor) motor.ApplyForce(damageInfo.force);
            if (self.alive) return;
            Debug.Log(self.name + " died");
            GlobalEventManager.instance.OnCharacterDeath(new DamageReport(damageInfo, self, amount));
            self.GetComponent<CharacterDeathBehavior>().OnDeath();
        }
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public SerializableEntityStateType deathState;

        internal void OnDeath() => deathStateMachine.SetNextState(EntityStateCatalog.InstantiateState(deathState));
    }

    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex;

        // Spawns the master's body as the game does: on its team, its stats calculated, its health full.
        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            var body = Object.Instantiate(bodyPrefab, position, rotation).GetComponent<CharacterBody>();
            body.master = this;
            body.teamComponent.teamIndex = teamIndex;
            body.RecalculateStats();
            body.healthComponent.health = body.maxHealth;
            return body;
        }
    }
}
