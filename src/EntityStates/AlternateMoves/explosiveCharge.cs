/*
 * Throws a homing charge at the target marked by a TristanaTracker. OnEnter reads the target on
 * the authority and plays the throw, or sets noThrow when there is none. FixedUpdate fires the orb
 * once, and the target reaches other peers through OnSerialize and OnDeserialize so the server can
 * fire it. With no target, the state ends on its first tick and OnExit gives back the secondary
 * stock.
 */
using EntityStates.AlternateMoves;
using RoR2;
using RoR2.Orbs;
using R2API.Networking.Interfaces;
using R2API.Networking;
using UnityEngine;
using UnityEngine.Networking;
using Test_Mod_Laser;

namespace EntityStates.AlternateMoves
{
    public class ExplosiveCharge : BaseSkillState
    {
        //tweaks / balance
        public float damageCoefficient = 1f;
        /// <summary>
        /// Divided by attack speed in OnEnter: at attack speed 2 the state lasts 0.62s.
        /// </summary>
        private float baseDuration = 1.24f;

        //tweaking variables (don't touch)
        private readonly BullseyeSearch search = new BullseyeSearch();

        //needed
        public ChildLocator childLocator;
        private float duration;
        private Ray aimRay;
        public bool hasThrown;
        /// <summary>
        /// Set when no target was found; it makes FixedUpdate leave at once and OnExit refund the
        /// stock.
        /// </summary>
        public bool noThrow;
        /// <summary>
        /// Filled from the tracker on the authority and from the network elsewhere; FireOrbBomb
        /// launches only when it is set.
        /// </summary>
        public HurtBox trackingTarget;
        private TristanaTracker tristanaTracker;

        public override void OnEnter()
        {
            base.OnEnter();

            this.hasThrown = false;

            this.duration = this.baseDuration / this.attackSpeedStat;
            this.aimRay = base.GetAimRay();
            base.StartAimMode(this.aimRay, 3f, false);
            this.childLocator = base.GetModelTransform().GetComponent<ChildLocator>();

            //give trist possbility to track their marks
            this.tristanaTracker = base.GetComponent<TristanaTracker>();
            if (this.tristanaTracker && base.isAuthority)
            {
                this.trackingTarget = this.tristanaTracker.GetTrackingTarget();
            }
            
            if(this.trackingTarget)
            {
                base.PlayAnimation("Gesture, Override", "Tristana Grenade Throw", "FireSpecial.playbackRate", this.duration);
                AkSoundEngine.PostEvent("StickyBomb_Throw", base.gameObject);
            }
            else
            {
                this.noThrow = true;
            }
            
        }


        /// <summary>
        /// Virtual so subclasses can send a different orb; it runs on the server only and fires
        /// nothing when the target is missing.
        /// </summary>
        public virtual void FireOrbBomb()
        {
            if (!NetworkServer.active) return;
            ExplosiveChargeOrb explosiveChargeOrb = new ExplosiveChargeOrb();
            explosiveChargeOrb.damageValue = this.damageStat * this.damageCoefficient;
            explosiveChargeOrb.isCrit = base.RollCrit();
            explosiveChargeOrb.damageType = DamageType.Stun1s;
            explosiveChargeOrb.attacker = base.gameObject;
            explosiveChargeOrb.procCoefficient = 0.3f;

            if (this.trackingTarget)
            {
                // The orb starts one unit above the model's weapon tip child.
                explosiveChargeOrb.origin = this.childLocator.FindChild("WeaponTip").position + Vector3.up;
                explosiveChargeOrb.target = this.trackingTarget;

                //unsichtbares netzwerk zeug
                OrbManager.instance.AddOrb(explosiveChargeOrb);
            }
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            // Sends the target as a HurtBoxReference so the receiving side resolves the same
            // hurtbox; OnDeserialize must read it back in the same form.
            writer.Write(HurtBoxReference.FromHurtBox(this.trackingTarget));
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            this.trackingTarget = reader.ReadHurtBoxReference().ResolveHurtBox();
        }

        public override void OnExit()
        {
            base.OnExit();

            //refund the charge if no target was found
            if (this.noThrow)
            {
                // The refund happens on exit, so any way of leaving the state with noThrow set
                // returns one secondary stock.
                base.skillLocator.secondary.AddOneStock();
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The throw happens at a fixed 0.22s that does not scale with attack speed, or at the
            // end of a state that attack speed makes shorter, and it only happens once per state.
            if (base.fixedAge >= Mathf.Min(0.22f, this.duration) && !hasThrown && !noThrow)
            {
                hasThrown = true;
                FireOrbBomb();
            }

            if (base.fixedAge >= this.duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
            
            // This check has no authority condition, so with no target the state asks to leave on
            // its first tick.
            if(this.noThrow)
            {
                this.outer.SetNextStateToMain();
                return;
            }

            
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
