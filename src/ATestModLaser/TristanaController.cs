using UnityEngine;

namespace Test_Mod_Laser
{
    /// <summary>
    /// Tristana's own controller on her body; CreatePrefab adds it and nothing calls into it yet.
    /// </summary>
    public class TristanaController : MonoBehaviour
    {
    }
}
