// Stand-in for the game's sound engine (AkSoundEngine): nothing is heard; each event posted and
// each playing sound stopped is logged.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    private static readonly Dictionary<uint, string> playing = new Dictionary<uint, string>();
    private static uint lastId;

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        playing[++lastId] = eventName;
        Debug.Log("sound " + eventName + " on " + gameObject.name);
        return lastId;
    }

    public static void StopPlayingID(uint playingId)
    {
        if (playing.TryGetValue(playingId, out string eventName) && playing.Remove(playingId))
            Debug.Log("sound " + eventName + " stopped");
    }
}
