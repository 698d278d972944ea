/*
 * A rocket jump skill with the same flow as ChargeJunp but larger launch speeds and blast damage,
 * and no buff on exit. OnEnter launches the body along a steep aim, sets its own air control and
 * fall-damage immunity and, on the authority, subscribes to movement hits. After minimumDuration,
 * the authority detonates a blast at the feet on a hit or on landing and returns to the main
 * state. OnExit restores the saved air control and flags and plays the end animation.
 */
using RoR2;
using UnityEngine;

namespace EntityStates.Lannevio
{
	public class RocketJunp : BaseSkillState
	{
		//junp
		public static float blastRadius = 10f;
		public float blastBonusForce = 10f;
		public static float minimumDuration = 1f;
		public static float airControl = 1f;
		public static float minimumY = 4f;
		public static float upwardVelocity = 3f;
		public static float aimVelocity = 5f;
		public static float forwardVelocity = 20f;

		public float previousAirControl;
		/// <summary>
		/// Multiplies damageStat for the landing blast and gives a base force of 50 (damageMult ×
		/// 10).
		/// </summary>
		public float damageMult = 5f;
		protected bool isCritAuthority;
		/// <summary>
		/// Never reset once set, so a movement hit in the first second triggers detonation as soon
		/// as minimumDuration passes.
		/// </summary>
		private bool detonateNextFrame;

		public GameObject blastPrefab;

		public override void OnEnter()
		{
			base.OnEnter();
			this.previousAirControl = base.characterMotor.airControl;
			base.characterMotor.airControl = RocketJunp.airControl;
			Vector3 aimDirection = base.GetAimRay().direction;

			if (base.isAuthority)
			{
				base.characterBody.isSprinting = true;
				// Since the aim is a unit vector, this always sets y to minimumY (4), keeping the
				// launch steep even when aiming downward.
				aimDirection.y = Mathf.Max(aimDirection.y, RocketJunp.minimumY);
				Vector3 aimPush = aimDirection.normalized * RocketJunp.aimVelocity * 7f;
				Vector3 upwardPush = Vector3.up * RocketJunp.upwardVelocity;
				Vector3 forwardPush = new Vector3(aimDirection.x, 0f, aimDirection.z).normalized * RocketJunp.forwardVelocity;
				// Ungrounding first lets the new velocity lift the body instead of the motor
				// keeping it on the ground.
				base.characterMotor.Motor.ForceUnground();
				// For a level aim (1,0,0): (1,4,0) normalizes to about (0.24,0.97,0), and times 35
				// gives about (8.5,34.0,0); adding 3 up and 20 forward yields about (28.5,37.0,0).
				base.characterMotor.velocity = aimPush + upwardPush + forwardPush;

				// Rolled once on the authority and reused for the landing blast.
				this.isCritAuthority = base.RollCrit();
			}

			AkSoundEngine.PostEvent("RocketJump2", base.gameObject);
			if (!ATestModLaser.ATestModLaser.tristVoiceConfig.Value)
            {
				AkSoundEngine.PostEvent("VoiceRocketJump", base.gameObject);
            }
			base.PlayAnimation("Fullbody, Override", "Tristana_rocket_flight");
			Vector3 footPosition = base.characterBody.footPosition;
			this.blastPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/CrocoLeapExplosion");
			// The launch effect is at half the blast radius; the landing effect uses the full 10.
			EffectManager.SpawnEffect(this.blastPrefab, new EffectData
			{
				origin = footPosition,
				scale = RocketJunp.blastRadius / 2f
			}, true);
			base.characterBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
			base.GetModelTransform().GetComponent<AimAnimator>().enabled = true;
			// On the authority this is the clamped aim; other peers use the raw aim, because the
			// clamp only runs there.
			base.characterDirection.moveVector = aimDirection;

			if (base.isAuthority)
			{
				base.characterMotor.onMovementHit += OnMovementHit;
			}
		}

		private void OnMovementHit(ref CharacterMotor.MovementHitInfo movementHitInfo)
		{
			detonateNextFrame = true;
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			if (base.isAuthority && base.characterMotor)
			{
				base.characterMotor.moveDirection = base.inputBank.moveVector;

				// Landing counts only on the tick the motor becomes stable on ground after not
				// being stable the tick before.
				if (base.fixedAge >= RocketJunp.minimumDuration && (this.detonateNextFrame || (base.characterMotor.Motor.GroundingStatus.IsStableOnGround && !base.characterMotor.Motor.LastGroundingStatus.IsStableOnGround)))
				{
					this.DetonateAuthority();
					this.outer.SetNextStateToMain();
					return;
				}
			}
		}

		protected BlastAttack.Result DetonateAuthority()
		{
			Vector3 footPosition = base.characterBody.footPosition;
			AkSoundEngine.PostEvent("RocketJump1", base.gameObject);
			EffectManager.SpawnEffect(this.blastPrefab, new EffectData
			{
				origin = footPosition,
				scale = RocketJunp.blastRadius
			}, true);
			// With no falloff, every target within the 10 radius takes the full 5 × damageStat;
			// the caster is excluded.
			return new BlastAttack
			{
				attacker = base.gameObject,
				baseDamage = this.damageStat * this.damageMult,
				baseForce = this.damageMult * 10f,
				bonusForce = new Vector3(0f, 0f, 0f),
				crit = this.isCritAuthority,
				damageType = DamageType.Generic,
				falloffModel = BlastAttack.FalloffModel.None,
				procCoefficient = 1f,
				
				radius = RocketJunp.blastRadius,
				position = footPosition,
				attackerFiltering = AttackerFiltering.NeverHitSelf,
				teamIndex = base.teamComponent.teamIndex
			}.Fire();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.PrioritySkill;
		}

		public override void OnExit()
		{
			if (base.isAuthority)
            {
				// Removed only on the authority, where it was added.
				base.characterMotor.onMovementHit -= OnMovementHit;
			}
			base.characterBody.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
			base.characterMotor.airControl = this.previousAirControl;
			base.characterBody.isSprinting = false;
			base.PlayAnimation("Fullbody, Override", "Tristana_rocket_end");

			//clip bug fix
			base.PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
			base.PlayCrossfade("Gesture, AdditiveHigh", "BufferEmpty", 0.1f);

			base.OnExit();
		}
	}
}
