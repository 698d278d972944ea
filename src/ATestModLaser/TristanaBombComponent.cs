using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using BepInEx;
using R2API.Utils;
using R2API;
using RoR2.Projectile;

namespace ATestModLaser
{
    public class TristanaBombComponent : MonoBehaviour
    {
        private GameObject bombTicker;
        public float tristBombSize;
        public uint tristBombSFX;
        private CharacterBody charBody;

        public void Start()
        {
            // Searches this object and its children, so the bomb must sit on or above the
            // carrier's body.
            charBody = this.GetComponentInChildren<CharacterBody>();
            // The playing ID is kept so OnDestroy can stop this exact loop instance.
            tristBombSFX = AkSoundEngine.PostEvent("StickyBomb_Loop", this.gameObject);
            bombTicker = Instantiate(Assets.stickyBombPulseAsset, this.gameObject.transform);
            
        }

        /// <summary>
        /// Runs every frame; when the carrier's health reaches zero the buff is removed and the
        /// component goes, which cleans up the sound and pulse.
        /// </summary>
        public void Update()
        {
            if(charBody.healthComponent.health <= 0)
            {
                charBody.RemoveBuff(ATestModLaser.tristbombset);
                Destroy(this);
            }
        }
        public void OnDestroy()
        {
            AkSoundEngine.StopPlayingID(tristBombSFX);
            Destroy(bombTicker);
        }
    }
}
