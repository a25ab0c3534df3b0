/*
 * Plays a named sound through Common.PlayForcedSound, at most playCount times in total.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
    public int playCount = 1;

    public void PlayForcedSound(string fileName) {
        if (playCount <= 0) {
            return;
        }
        playCount--;
        Common.PlayForcedSound(fileName);
    }
}
