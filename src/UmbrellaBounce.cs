/*
 * Bobs this object up and down around the height it had at Start, pausing and playing a random
 * footstep sound at each end. StartMoving restarts the loop from scratch, and StopMoving lets the
 * current full cycle finish before the loop ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UmbrellaBounce : SPBehavior {
    AudioSource audioSource;
    public List<AudioClip> feetSounds = new List<AudioClip>();

    [SerializeField] float spread = 2.0f;
    [SerializeField] float bounceSpeed = 1.0f;
    [SerializeField] public float apexDelay = 0.1f;

    bool bounceEnabled;
    float startY;
    float yTop;
    float yBottom;

    void Awake() {
        audioSource = this.GetComponent<AudioSource>();
    }

    /// <summary>
    /// With spread 2 and a start height of 0, the object bobs between -1 and 1, and at bounceSpeed
    /// 1 each leg takes about 2 seconds.
    /// </summary>
    void Start() {
        startY = this.transform.position.y;
        yTop = startY + (spread / 2.0f);
        yBottom = startY - (spread / 2.0f);
    }

    public void StartMoving() {
        // A bounce still finishing its half-cycle is stopped, so only one loop runs.
        StopAllCoroutines();
        bounceEnabled = true;
        StartCoroutine(BounceRoutine());
    }

    public void StopMoving() {
        bounceEnabled = false;
    }

    IEnumerator BounceRoutine() {
        // The flag is checked only here, after a full up-and-down cycle, so StopMoving takes
        // effect at the bottom.
        while (bounceEnabled) {
            // going up to yTop
            float y = transform.position.y;
            // The last step can overshoot yTop by up to one frame's movement, and the descent then
            // starts from that overshoot.
            while (y < yTop) {
                y += (Time.deltaTime * bounceSpeed);
                transform.SetY(y);
                yield return null;
            }
            PlayFeetSound();
            yield return new WaitForSeconds(apexDelay);

            // going down to yBottom
            while (y > yBottom) {
                y -= (Time.deltaTime * bounceSpeed);
                transform.SetY(y);
                yield return null;
            }
            PlayFeetSound();
            yield return new WaitForSeconds(apexDelay);
        }
    }

    /// <summary>
    /// Picks one of the first two clips with a random roll, so feetSounds needs at least two
    /// entries, and lowers the pitch by up to 10 percent for variety.
    /// </summary>
    void PlayFeetSound() {
        int roll = Random.Range(0, 100);
        float pitch = Random.Range(0.9f, 1.0f);
        audioSource.pitch = pitch;
        if (roll.Between(0, 50)) {
            audioSource.PlayOneShot(feetSounds[0]);
        } else {
            audioSource.PlayOneShot(feetSounds[1]);
        }
    }
}
