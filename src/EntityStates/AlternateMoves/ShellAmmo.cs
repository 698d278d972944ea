/*
 * Replaces the primary shot's projectile with a single hitscan bullet while keeping the base
 * state's timing; the base FixedUpdate calls this override every tick past the fire point, and the
 * hasFired guard lets it fire once.
 */
using EntityStates.Commando.CommandoWeapon;
using RoR2;
using UnityEngine;

namespace EntityStates.AlternateMoves
{
	public class ShellAmmo : EntityStates.Lannevio.PrimaryAttack
	{
		/// <summary>
		/// Hides the base coefficient of 3; FireBullet here reads this field, so each shot deals
		/// 1.5 × damageStat.
		/// </summary>
		public new float damageCoefficient = 1.5f;

		public override void FireBullet(string targetMuzzle)
		{
			if (!this.hasFired)
			{
				this.hasFired = true;

                //sound
                AkSoundEngine.PostEvent("ShootAlt", base.gameObject);
                AkSoundEngine.PostEvent("Shoot", base.gameObject);

                //muzzle flash
                EffectManager.SimpleMuzzleFlash(FireBarrage.effectPrefab, base.gameObject, targetMuzzle, false);
				// Recoil scales from ExampleState's shared amplitude of 10, giving -2, -4, -2 and
				// 2.
				base.AddRecoil(-0.2f * EntityStates.Lannevio.ExampleState.recoilAmplitude, -0.4f * EntityStates.Lannevio.ExampleState.recoilAmplitude, -0.2f * EntityStates.Lannevio.ExampleState.recoilAmplitude, 0.2f * EntityStates.Lannevio.ExampleState.recoilAmplitude);
				if (base.isAuthority)
				{
					new BulletAttack
					{
						owner = base.gameObject,
						weapon = base.gameObject,
						origin = this.aimRay.origin,
						aimVector = this.aimRay.direction,
						minSpread = 0f,
						maxSpread = 0f,
						damage = this.damageCoefficient * this.damageStat,
						force = 0f,
						tracerEffectPrefab = ATestModLaser.ATestModLaser.tracerEffectPrefab,
						muzzleName = targetMuzzle,
						hitEffectPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/EngiGrenadeExplosion"),
						isCrit = Util.CheckRoll(this.critStat, base.characterBody.master)
					}.Fire();
				}
				base.characterBody.AddSpreadBloom(EntityStates.Lannevio.ExampleState.spreadBloomValue);
			}
		}
	}
}
