/*
 * Keeps the music object alive across scene loads and asks AppController to play music through it.
 * SetMuffle moves a low-pass filter cutoff toward 500 Hz or 5000 Hz in 100 Hz steps per frame.
 */
using System.Collections;
using UnityEngine;

public class MusicSelection : MonoBehaviour {

    private Coroutine _muffleCoroutine;

    public void Start() {
        AppController.PlayMusic(this);
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// The running fade is stopped so that two fades never pull against each other; the new fade
    /// starts from the current cutoff, so a full 5000→500 change takes 45 frames.
    /// </summary>
    public void SetMuffle(bool muffle) {
        if (_muffleCoroutine != null) {
            StopCoroutine(_muffleCoroutine);
        }

        _muffleCoroutine = StartCoroutine(SetAudioMuffle(muffle));
    }

    IEnumerator SetAudioMuffle(bool muffle) {
        AudioLowPassFilter lowpass = GetComponent<AudioLowPassFilter>();
        if (muffle) {
            while (lowpass.cutoffFrequency > 500f) {
                lowpass.cutoffFrequency -= 100;
                yield return lowpass.cutoffFrequency;
            }

            lowpass.cutoffFrequency = 500f;
        } else {
            while (lowpass.cutoffFrequency < 5000) {
                lowpass.cutoffFrequency += 100;
                yield return lowpass.cutoffFrequency;
            }

            lowpass.cutoffFrequency = 5000;
        }
    }
}
