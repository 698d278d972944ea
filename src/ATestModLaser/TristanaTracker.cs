using System.Linq;
using RoR2;
using UnityEngine;

namespace Test_Mod_Laser
{
    /// <summary>
    /// Keeps the enemy that Tristana aims at: the nearest enemy hurtbox within the range and the
    /// cone around her aim, refreshed every fixed step.
    /// </summary>
    public class TristanaTracker : MonoBehaviour
    {
        //tweaks / balance
        public float maxTrackingDistance = 60f;
        public float maxTrackingAngle = 20f;

        private readonly BullseyeSearch search = new BullseyeSearch();
        private HurtBox trackingTarget;

        public HurtBox GetTrackingTarget()
        {
            return this.trackingTarget;
        }

        public void FixedUpdate()
        {
            Ray aimRay = base.GetComponent<InputBankTest>().GetAimRay();
            this.search.teamMaskFilter = TeamMask.GetEnemyTeams(base.GetComponent<TeamComponent>().teamIndex);
            this.search.searchOrigin = aimRay.origin;
            this.search.searchDirection = aimRay.direction;
            this.search.sortMode = BullseyeSearch.SortMode.Distance;
            this.search.maxDistanceFilter = this.maxTrackingDistance;
            this.search.maxAngleFilter = this.maxTrackingAngle;
            this.search.RefreshCandidates();
            this.search.FilterOutGameObject(base.gameObject);
            this.trackingTarget = this.search.GetResults().FirstOrDefault();
        }
    }
}
