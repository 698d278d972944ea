/*
 * Performs a leap skill: on entry it launches the body steeply along the aim, swaps in its own air
 * control and turns off fall damage, and on the authority it listens for movement hits.
 * FixedUpdate on the authority waits at least minimumDuration, then detonates a blast at the feet
 * on a hit or on touching stable ground, and returns to the main state. OnExit undoes the air
 * control, fall-damage and sprint changes and, on the server, grants a timed attack speed buff.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates.AlternateMoves
{
	public class ChargeJunp : BaseSkillState
	{
		//leap
		public static float blastRadius = 10f;
		public float blastBonusForce = 10f;
		public static float minimumDuration = 1f;
		public static float airControl = 1f;
		public static float minimumY = 4f;
		public static float upwardVelocity = 3f;
		public static float aimVelocity = 3f;
		public static float forwardVelocity = 10f;

		/// <summary>
		/// Saved in OnEnter and written back in OnExit, so the leap's air control lasts only for
		/// this state.
		/// </summary>
		public float previousAirControl;
		public float damageMult = 2f;
		protected bool isCritAuthority;
		/// <summary>
		/// Set by the movement-hit handler at any time and never cleared, so a hit inside the first
		/// second still detonates once minimumDuration is reached.
		/// </summary>
		private bool detonateNextFrame;

		public GameObject blastPrefab;

		public override void OnEnter()
		{
			base.OnEnter();
			this.previousAirControl = base.characterMotor.airControl;
			base.characterMotor.airControl = ChargeJunp.airControl;
			Vector3 aimDirection = base.GetAimRay().direction;

			if (base.isAuthority)
			{
				base.characterBody.isSprinting = true;
				// The aim is a unit vector, so its y is at most 1 and this always raises it to
				// minimumY; a level aim (1,0,0) becomes (1,4,0), which normalizes to about
				// (0.24,0.97,0).
				aimDirection.y = Mathf.Max(aimDirection.y, ChargeJunp.minimumY);
				Vector3 aimPush = aimDirection.normalized * ChargeJunp.aimVelocity * 7f;
				Vector3 upwardPush = Vector3.up * ChargeJunp.upwardVelocity;
				Vector3 forwardPush = new Vector3(aimDirection.x, 0f, aimDirection.z).normalized * ChargeJunp.forwardVelocity;
				// Ungrounding first lets the new velocity lift the body instead of the motor
				// keeping it on the ground.
				base.characterMotor.Motor.ForceUnground();
				// Continuing the level aim: aimPush is about (5.1,20.4,0) from the 3 × 7 scale,
				// upwardPush adds 3 and forwardPush adds 10 on x, so velocity is about
				// (15.1,23.4,0).
				base.characterMotor.velocity = aimPush + upwardPush + forwardPush;
				// Crit is rolled once at launch and kept for the landing blast.
				this.isCritAuthority = base.RollCrit();
			}

			AkSoundEngine.PostEvent("RocketJump2", base.gameObject);
			base.PlayAnimation("Fullbody, Override", "Tristana_rocket_flight");
			Vector3 footPosition = base.characterBody.footPosition;
			
			this.blastPrefab = Resources.Load<GameObject>("prefabs/effects/impacteffects/CrocoLeapExplosion");
			// The launch effect uses half the blast radius as its scale; the landing effect in
			// DetonateAuthority uses the full radius.
			EffectManager.SpawnEffect(this.blastPrefab, new EffectData
			{
				origin = footPosition,
				scale = ChargeJunp.blastRadius / 2f
			}, true);
			base.characterBody.bodyFlags |= CharacterBody.BodyFlags.IgnoreFallDamage;
			base.GetModelTransform().GetComponent<AimAnimator>().enabled = true;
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

				// Detonates only after minimumDuration, and then either on a flagged movement hit
				// or on the first tick where the motor is stable on ground after not being so the
				// tick before.
				if (base.fixedAge >= ChargeJunp.minimumDuration && (this.detonateNextFrame || (base.characterMotor.Motor.GroundingStatus.IsStableOnGround && !base.characterMotor.Motor.LastGroundingStatus.IsStableOnGround)))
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
				scale = ChargeJunp.blastRadius
			}, true);
			// Damage is damageStat × damageMult (2), base force is 20, and radius is 10 with no
			// falloff, so every target inside takes full damage; the caster is excluded.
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
				
				radius = ChargeJunp.blastRadius,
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
				// Unsubscribes only on the authority, matching where OnEnter subscribed.
				base.characterMotor.onMovementHit -= OnMovementHit;
			}
			base.characterBody.bodyFlags &= ~CharacterBody.BodyFlags.IgnoreFallDamage;
			base.characterMotor.airControl = this.previousAirControl;
			base.characterBody.isSprinting = false;
			base.PlayAnimation("Fullbody, Override", "Tristana_rocket_end");

			//sound
			AkSoundEngine.PostEvent("SpeedBuff", base.gameObject);
			// The voice line plays only when this config value is false.
			if (!ATestModLaser.ATestModLaser.tristVoiceConfig.Value)
			{
				AkSoundEngine.PostEvent("VoiceBuff", base.gameObject);
			}

			//buff
			if (NetworkServer.active)
			{
				// Added only on the server, lasting 5 seconds after each leap ends.
				base.characterBody.AddTimedBuff(ATestModLaser.ATestModLaser.attackSpeedBuff, 5f);
			}

			//clip bug fix
			base.PlayCrossfade("Gesture, Override", "BufferEmpty", 0.1f);
			base.PlayCrossfade("Gesture, AdditiveHigh", "BufferEmpty", 0.1f);

			base.OnExit();
		}
	}
}
