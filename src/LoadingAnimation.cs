/*
 * Rotates an Image by angle degrees in steps, one step each time more than repeatTime has built
 * up, using Photon network time or Unity time. A coroutine adds the elapsed time each frame and
 * resets the rotation to identity once StopAnimation or disabling ends its loop.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingAnimation : MonoBehaviour {

    [SerializeField]
    bool usePhotonTime;

    [SerializeField]
    bool startAnimationOnEnable;

    [SerializeField]
    float angle;

    [SerializeField]
    float repeatTime;

    Func<double> currentTime;
    Image image;
    RectTransform rectTransform;

    double timer;
    double oldTime;
    bool inAnimation;

    void OnEnable() {
        if (startAnimationOnEnable)
            StartAnimation();
    }

    void Start() {
        // The coroutine yields before its first time read, so by then Start has set this even when
        // OnEnable started the animation.
        currentTime = () => { return usePhotonTime ? PhotonNetwork.time : Time.time; };
    }

    void OnDisable() {
        StopAnimation();
    }

    public void StartAnimation() {
        image = GetComponent<Image>();
        if (image == null)
            return;

        rectTransform = image.GetComponent<RectTransform>();
        inAnimation = true;
        StartCoroutine(StartAnimationCor());
    }

    public void StopAnimation() {
        inAnimation = false;
    }

    IEnumerator StartAnimationCor() {
        while(inAnimation) {
            yield return null;
            // On the first pass oldTime is 0, so the whole current time is added; the timer also
            // carries over between runs.
            timer += currentTime() - oldTime;

            oldTime = currentTime();
            // Any excess over repeatTime is discarded, so at most one step is taken per frame.
            if(timer > repeatTime) {
                rectTransform.localRotation = rectTransform.localRotation * Quaternion.AngleAxis(angle, Vector3.forward);
                timer = 0;
            }
        }
        if (rectTransform != null)
            rectTransform.localRotation = Quaternion.identity;
    }
}
