/*
 * A variant of the explosive charge that launches a TeamExplosiveChargeOrb instead of the base
 * orb; timing, targeting, network sync and refund all come from ExplosiveCharge.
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
    public class TeamCharge : ExplosiveCharge
    {
        public override void FireOrbBomb()
        {
            // Orbs are added on the server only; clients return without doing anything.
            if (!NetworkServer.active) return;
            TeamExplosiveChargeOrb explosiveChargeOrb = new TeamExplosiveChargeOrb();
            explosiveChargeOrb.damageValue = this.damageStat * this.damageCoefficient;
            explosiveChargeOrb.isCrit = base.RollCrit();
            explosiveChargeOrb.damageType = DamageType.Stun1s;
            explosiveChargeOrb.attacker = base.gameObject;
            explosiveChargeOrb.procCoefficient = 0.3f;
            RoR2.Chat.AddMessage(this.trackingTarget + " target");
            // Without a target, nothing is fired.
            if (this.trackingTarget)
            {
                explosiveChargeOrb.origin = this.childLocator.FindChild("WeaponTip").position + Vector3.up;
                explosiveChargeOrb.target = this.trackingTarget;
                OrbManager.instance.AddOrb(explosiveChargeOrb);
            }
        }
    }
}
