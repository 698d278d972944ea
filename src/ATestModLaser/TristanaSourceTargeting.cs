using BepInEx;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Utils;
using R2API;
using RoR2;
using RoR2.Projectile;
using EntityStates;

namespace ATestModLaser
{
    /// <summary>
    /// Marker component that records which object a targeting effect came from.
    /// </summary>
    public class TristanaSourceTargeting : MonoBehaviour
    {
        public GameObject source;
        // The source's damage and team when it planted, for a detonation after it has died or left.
        public float sourceDamage;
        public TeamIndex sourceTeam;
    }
}
