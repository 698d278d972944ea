// Stand-in for the game's skills and state machines (RoR2, RoR2.Skills): skill definitions and
// families, the skill slots with stock and recharge, and the state machines that run the states.
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

    public class SkillLocator : MonoBehaviour
    {
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken, skillDescriptionToken;
            public Sprite icon;
        }

        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;

        /// <summary>
        /// SkillSlot.None, which is -1, indexes outside the array and throws here, whereas the
        /// game's SkillLocator gives null for it.
        /// </summary>
        public GenericSkill GetSkill(SkillSlot skillSlot) => new[] { primary, secondary, utility, special }[(int)skillSlot];
    }

    public class GenericSkill : MonoBehaviour
    {
        private SkillFamily _skillFamily;
        private float rechargeStopwatch;
        private EntityStateMachine stateMachine;

        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef { get; private set; }
        public int stock;
        public int maxStock => skillDef.baseMaxStock;
        public string skillNameToken => skillDef.skillNameToken;

        private void Awake() => SetBaseSkill(skillFamily.variants[skillFamily.defaultVariantIndex].skillDef);

        // The loadout's pick of a variant.
        public void SetBaseSkill(SkillDef newSkillDef)
        {
            skillDef = newSkillDef;
            stateMachine = gameObject.components.OfType<EntityStateMachine>().First(m => m.customName == newSkillDef.activationStateMachineName);
            if (newSkillDef.fullRestockOnAssign) stock = newSkillDef.baseMaxStock;
        }

        // Uses stock and puts the skill's state into its machine, if the running state lets it in.
        public bool ExecuteIfReady()
        {
            if (stock < skillDef.requiredStock) return false;
            EntityState state = EntityStateCatalog.InstantiateState(skillDef.activationState);
            if (state == null || !stateMachine.SetInterruptState(state, skillDef.interruptPriority)) return false;
            stock -= skillDef.stockToConsume;
            return true;
        }

        public void AddOneStock() => stock = System.Math.Min(stock + 1, maxStock);

        private void FixedUpdate()
        {
            if (stock >= maxStock) return;
            if (skillDef.beginSkillCooldownOnSkillEnd && stateMachine.state?.GetType() == skillDef.activationState.stateType) return;
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch < skillDef.baseRechargeInterval) return;
            rechargeStopwatch = 0f;
            stock = System.Math.Min(stock + skillDef.rechargeStock, maxStock);
        }
    }

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType = new SerializableEntityStateType(typeof(Idle));
        public SerializableEntityStateType mainStateType = new SerializableEntityStateType(typeof(Idle));
        public EntityState state;
        private EntityState nextState;

        private void Awake() => SetState(EntityStateCatalog.InstantiateState(initialStateType));

        public void SetNextState(EntityState newNextState) => nextState = newNextState;
        public void SetNextStateToMain() => nextState = EntityStateCatalog.InstantiateState(mainStateType);

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if ((nextState ?? state).GetMinimumInterruptPriority() > interruptPriority) return false;
            nextState = newNextState;
            return true;
        }

        public void SetState(EntityState newState)
        {
            state?.OnExit();
            state = newState;
            state.outer = this;
            if (!(state is Idle)) Debug.Log(name + " " + customName + " entered " + state.GetType().FullName);
            state.OnEnter();
        }

        private void FixedUpdate()
        {
            if (nextState != null)
            {
                EntityState next = nextState;
                nextState = null;
                SetState(next);
            }
            state.FixedUpdate();
        }
    }
}

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public SerializableEntityStateType activationState;
        public string activationStateMachineName, skillName, skillNameToken, skillDescriptionToken;
        public string[] keywordTokens;
        public Sprite icon;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public float baseRechargeInterval, shootDelay;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign = true, isBullets, isCombatSkill, mustKeyPress, noSprint;
        public InterruptPriority interruptPriority;
    }

    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
            public string unlockableName;
            public ViewablesCatalog.Node viewableNode;
        }

        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;
    }

    public static class SkillCatalog
    {
        internal static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        internal static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
    }
}
