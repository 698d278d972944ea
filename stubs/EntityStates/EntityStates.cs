// Stand-in for the game's entity states (EntityStates): the base states that skills derive from,
// the registry of state types, and the few game states the plugin names. Animation, aim mode and
// recoil are presentation and do nothing here.
using System;
using System.Collections.Generic;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
        public Type stateType { get; }
    }

    // State types from outside the game must be added (LoadoutAPI.AddSkill) before a machine can make one.
    public static class EntityStateCatalog
    {
        internal static readonly HashSet<Type> stateTypes = new HashSet<Type>();

        public static EntityState InstantiateState(SerializableEntityStateType serializable)
        {
            Type type = serializable.stateType;
            if (type == null) return null;
            if (type.Assembly != typeof(EntityState).Assembly && !stateTypes.Contains(type))
            {
                Debug.LogError("state type " + type.FullName + " was never added");
                return null;
            }
            return (EntityState)Activator.CreateInstance(type);
        }
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        /// <summary>
        /// Always true in this stub; in the game it holds only on the side with network authority
        /// over the body.
        /// </summary>
        protected bool isAuthority => true;
        protected CharacterBody characterBody => GetComponent<CharacterBody>();
        protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        protected CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        protected InputBankTest inputBank => GetComponent<InputBankTest>();
        protected TeamComponent teamComponent => GetComponent<TeamComponent>();
        protected SkillLocator skillLocator => GetComponent<SkillLocator>();

        protected T GetComponent<T>() => outer.GetComponent<T>();

        protected Transform GetModelTransform()
        {
            ModelLocator locator = GetComponent<ModelLocator>();
            return locator ? locator.modelTransform : null;
        }

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }

        protected void PlayAnimation(string layerName, string animationStateName) { }
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration) { }
        protected void PlayCrossfade(string layerName, string animationStateName, float crossfadeDuration) { }
    }

    // Reads the body's damage, attack speed and crit on entry.
    public class BaseState : EntityState
    {
        protected float damageStat, attackSpeedStat, critStat;

        public override void OnEnter()
        {
            base.OnEnter();
            CharacterBody body = characterBody;
            if (!body) return;
            damageStat = body.damage;
            attackSpeedStat = body.attackSpeed;
            critStat = body.crit;
        }

        protected Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);
        protected bool RollCrit() => Util.CheckRoll(critStat, characterBody.master);
        protected void StartAimMode(Ray aimRay, float duration, bool snap) { }
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax) { }
    }

    public class BaseSkillState : BaseState { }

    public class Idle : EntityState { }

    // The body stays a second after death, then is removed.
    public class GenericCharacterDeath : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge < 1f) return;
            Debug.Log(gameObject.name + " removed");
            UnityEngine.Object.Destroy(gameObject);
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }
}

namespace EntityStates.Commando.CommandoWeapon
{
    public class FireBarrage : BaseState
    {
        /// <summary>
        /// FireBarrage keeps only this field here and fires nothing; the game's state shoots
        /// Commando's bullet barrage.
        /// </summary>
        public static GameObject effectPrefab;
    }
}

namespace EntityStates.Toolbot
{
    /// <summary>
    /// An empty state here that does nothing on entry; the game's ToolbotDash moves the body in a
    /// dash.
    /// </summary>
    public class ToolbotDash : BaseState { }
}
