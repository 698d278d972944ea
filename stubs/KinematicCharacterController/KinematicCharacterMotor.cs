// Stand-in for the game's character controller library (KinematicCharacterController): the motor's
// settings and its grounding status, which CharacterMotor's plain physics keeps.
using UnityEngine;

namespace KinematicCharacterController
{
    public enum RigidbodyInteractionType { None, Kinematic, SimulatedDynamic }
    public enum StepHandlingMethod { None, Standard, Extra }

    public abstract class BaseCharacterController : MonoBehaviour { }

    public struct CharacterGroundingReport
    {
        public bool IsStableOnGround;
    }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public BaseCharacterController CharacterController;
        public CapsuleCollider Capsule;
        public Rigidbody Rigidbody;
        public bool DetectDiscreteCollisions, PreventSnappingOnLedges, PreserveAttachedRigidbodyMomentum, HasPlanarConstraint;
        public bool LedgeHandling, InteractiveRigidbodyHandling, SafeMovement;
        public float GroundDetectionExtraDistance, MaxStepHeight, MinRequiredStepDepth, MaxStableSlopeAngle, MaxStableDistanceFromLedge, MaxStableDenivelationAngle;
        public RigidbodyInteractionType RigidbodyInteractionType;
        public Vector3 PlanarConstraintAxis;
        public StepHandlingMethod StepHandling;
        public CharacterGroundingReport GroundingStatus, LastGroundingStatus;

        /// <summary>
        /// Only the flag is cleared here; the library's motor also skips ground probing briefly, so
        /// it cannot snap straight back to the ground.
        /// </summary>
        public void ForceUnground() => GroundingStatus.IsStableOnGround = false;
    }
}
