/*
 * Loads the mod's embedded asset bundle and sound bank from the assembly's manifest resources, and
 * keeps the loaded portrait, mesh, material, prefabs and skill sprites in static fields for other
 * code to read. PopulateAssets must run before those fields are used, since they stay null until
 * it does. The bundle is loaded once and registered with ResourcesAPI under the "@ATestModLaser"
 * prefix. The sound bank is read and added on every call.
 */
using RoR2;
using System.Reflection;
using UnityEngine;
using R2API;
using R2API.Utils;

namespace ATestModLaser
{
    public static class Assets
    {
        /// <summary>
        /// Stays null until the first PopulateAssets call, which doubles as the "already loaded"
        /// flag.
        /// </summary>
        public static AssetBundle MainAssetBundle = null;
        public static AssetBundleResourcesProvider Provider;

        public static Texture charPortrait;
        public static Mesh tristPirateMesh;
        public static Material tristPirateTex;

        public static GameObject cannonBallAsset;
        public static GameObject explosiveBallAsset;
        public static GameObject blastBallAsset;
        public static GameObject smokeParticleAsset;
        public static GameObject stickyBombPulseAsset;
        public static GameObject stickyBombPulseAsset2;

        public static Sprite iconP;
        public static Sprite icon1;
        public static Sprite icon2;
        public static Sprite icon3;
        public static Sprite icon4;
        public static Sprite icon5;
        public static Sprite icon6;
        public static Sprite icon7;

        public static void PopulateAssets()
        {
            // Stops a second call from loading and registering the bundle again; later calls reuse
            // the stored bundle for the asset lookups below.
            if (MainAssetBundle == null)
            {
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Test_Mod_Laser.tristanabundle"))
                {
                    MainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                    Provider = new AssetBundleResourcesProvider("@ATestModLaser", MainAssetBundle);
                    ResourcesAPI.AddProvider(Provider);
                }
            }
            
            using (var SoundBanksStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Test_Mod_Laser.Tristana.bnk"))
            {
                // The buffer is sized to the full embedded bank, which is handed to SoundAPI as
                // raw bytes.
                byte[] array = new byte[SoundBanksStream.Length];
                SoundBanksStream.Read(array, 0, array.Length);
                SoundAPI.SoundBanks.Add(array);
            }
            
            // Only the sprite's underlying texture is kept, so the field holds a Texture rather
            // than a Sprite.
            charPortrait = MainAssetBundle.LoadAsset<Sprite>("TristanaIcon").texture;
            cannonBallAsset = MainAssetBundle.LoadAsset<GameObject>("Cannonball");
            explosiveBallAsset = MainAssetBundle.LoadAsset<GameObject>("Fireball");
            blastBallAsset = MainAssetBundle.LoadAsset<GameObject>("Blastball_spikes");
            stickyBombPulseAsset = MainAssetBundle.LoadAsset<GameObject>("StickyBombPulse");
            // Registered as an effect here; TristanaBombComponent instantiates this prefab as a
            // child of the bomb carrier.
            EffectAPI.AddEffect(stickyBombPulseAsset);

            iconP = MainAssetBundle.LoadAsset<Sprite>("SkillPassiveIcon");
            icon1 = MainAssetBundle.LoadAsset<Sprite>("Skill1Icon");
            icon2 = MainAssetBundle.LoadAsset<Sprite>("Skill2Icon");
            icon3 = MainAssetBundle.LoadAsset<Sprite>("Skill3Icon");
            icon4 = MainAssetBundle.LoadAsset<Sprite>("Skill4Icon");
            icon5 = MainAssetBundle.LoadAsset<Sprite>("Skill2-2Icon");
            icon6 = MainAssetBundle.LoadAsset<Sprite>("Skill1-2Icon");
            icon7 = MainAssetBundle.LoadAsset<Sprite>("Skill2-3Icon");

            tristPirateMesh = MainAssetBundle.LoadAsset<Mesh>("tristPirateMesh");
            tristPirateTex = MainAssetBundle.LoadAsset<Material>("tristana_scurvydog_tx_cm");
        }
    }
}
