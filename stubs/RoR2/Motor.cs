// Stand-in for the game's movement (RoR2): plain physics on a flat floor at y = 0 with gravity,
// the character's direction and its input bank (aim and move input, set by the player's part).
using KinematicCharacterController;
using UnityEngine;

namespace RoR2
{
    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public Transform targetTransform, overrideAnimatorForwardTransform;
        public RootMotionAccumulator rootMotionAccumulator;
        public Animator modelAnimator;
        public bool driveFromRootRotation;
        public float turnSpeed;
    }

    public class RootMotionAccumulator : MonoBehaviour { }

    public class InputBankTest : MonoBehaviour
    {
        public Vector3 moveVector;
        public Vector3 aimDirection = Vector3.forward;
        public Vector3 aimOrigin => GetComponent<CharacterBody>().aimOriginTransform.position;
        public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);
    }

    public class CharacterMotor : BaseCharacterController
    {
        public struct MovementHitInfo
        {
            public Vector3 velocity;
        }

        public delegate void MovementHitDelegate(ref MovementHitInfo movementHitInfo);

        private static readonly Vector3 gravity = new Vector3(0f, -30f, 0f);

        public float walkSpeedPenaltyCoefficient, mass, airControl;
        public CharacterDirection characterDirection;
        public bool muteWalkMotion, disableAirControlUntilCollision, generateParametersOnAwake;
        public Vector3 velocity, moveDirection;
        public event MovementHitDelegate onMovementHit;

        public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();

        /// <summary>
        /// disableAirControlUntilCollision is ignored here, while the game's motor keeps air
        /// control off until the body next collides.
        /// </summary>
        public void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            if (force.sqrMagnitude == 0f) return;
            velocity += force / mass;
            Debug.Log(name + " pushed, velocity " + velocity);
        }

        private void Awake()
        {
            if (GetComponent<CharacterBody>().footPosition.y > 0f) return;
            StandOnFloor();
            Motor.GroundingStatus.IsStableOnGround = Motor.LastGroundingStatus.IsStableOnGround = true;
        }

        private void StandOnFloor() => transform.position += Vector3.up * -GetComponent<CharacterBody>().footPosition.y;

        // On the ground the body runs toward its move direction, speed and acceleration its own;
        // in the air it falls. Landing zeroes the fall and counts as a movement hit.
        private void FixedUpdate()
        {
            KinematicCharacterMotor motor = Motor;
            CharacterBody body = GetComponent<CharacterBody>();
            motor.LastGroundingStatus = motor.GroundingStatus;
            if (motor.GroundingStatus.IsStableOnGround && velocity.y <= 0f)
                velocity = Vector3.MoveTowards(new Vector3(velocity.x, 0f, velocity.z), moveDirection * body.moveSpeed, body.acceleration * Time.fixedDeltaTime);
            else
            {
                motor.GroundingStatus.IsStableOnGround = false;
                velocity += gravity * Time.fixedDeltaTime;
            }
            transform.position += velocity * Time.fixedDeltaTime;
            if (body.footPosition.y > 0f || velocity.y > 0f) return;
            StandOnFloor();
            if (motor.GroundingStatus.IsStableOnGround) return;
            var hit = new MovementHitInfo { velocity = velocity };
            velocity.y = 0f;
            motor.GroundingStatus.IsStableOnGround = true;
            Debug.Log(name + " landed at " + body.footPosition);
            onMovementHit?.Invoke(ref hit);
        }
    }
}
