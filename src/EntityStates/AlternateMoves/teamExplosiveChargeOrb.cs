/*
 * The same orb as ExplosiveChargeOrb, with the same 0.5s travel and inherited arrival damage; it
 * differs only in the effect prefab it spawns in Begin.
 */
using RoR2;
using RoR2.Orbs;
using EntityStates.AlternateMoves;

namespace EntityStates.AlternateMoves
{ 
    public class TeamExplosiveChargeOrb : ExplosiveChargeOrb
    {
        public override void Begin()
        {
            duration = 0.5f;

            EffectData effectData = new EffectData
            {
                origin = origin,
                genericFloat = this.duration
            };
            effectData.SetHurtBoxReference(this.target);

            EffectManager.SpawnEffect(ATestModLaser.ATestModLaser.teamExplosiveChargeBullet, effectData, true);
        }
    }
}
