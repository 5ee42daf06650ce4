/*
 * Plays Animator states by name on layer 0 and turns their end into callbacks or coroutine waits.
 * Each Play variant restarts the state through PlayReturnHash. It then registers a one-shot
 * handler in one of two places. In animationHandlers the key is "state.event" and animation events
 * reaching OnAnimationEvent fire it. In stateExitHandlers the key is the state hash and the
 * SMBEvents exit callback wired in Awake fires it. The PlayAndWait coroutines set a local flag
 * from such a handler and yield each frame until it flips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Animator))]
public class AnimationPlayer : MonoBehaviour {
    public delegate void AnimationHandler();

    private const string kCompleteEvent = "complete";

    /// <summary>
    /// Maps state names to their Animator.StringToHash value, so each name is hashed once.
    /// </summary>
    private Dictionary<string, int> animationHashCache;

    /// <summary>
    /// Holds at most one pending callback per state short-name hash; OnStateExit consumes it.
    /// </summary>
    private Dictionary<int, AnimationHandler> stateExitHandlers;
    /// <summary>
    /// Holds at most one pending callback per "animationName.eventName" key; OnAnimationEvent
    /// consumes it.
    /// </summary>
    private Dictionary<string, AnimationHandler> animationHandlers;

    public Animator animator { get; private set; }

    // Use this for initialization
    private void Awake() {
        this.animationHashCache = new Dictionary<string, int>();

        this.stateExitHandlers = new Dictionary<int, AnimationHandler>();
        this.animationHandlers = new Dictionary<string, AnimationHandler>();

        this.animator = this.GetComponent<Animator>();
        // GetBehaviour returns null when the controller has no SMBEvents, so this line needs one
        // on the controller to route state exits here.
        this.animator.GetBehaviour<SMBEvents>().OnStateExitEvent += this.OnStateExit;
    }

    public void Play(string animationName) {
        this.PlayReturnHash(animationName);
    }

    public IEnumerator PlayAndWait(string animationName) {
        bool finished = false;

        // The closure captures finished; the loop below resumes each frame until the complete
        // event or the state exit sets it.
        this.PlayWithHandler(animationName, delegate {
            finished = true;
        });

        while (!finished)
            yield return null;
    }

    /// <summary>
    /// Runs handler once, on whichever comes first: the "complete" animation event or the state
    /// exit. Each wrapper removes the other registration before calling handler, so the later
    /// signal finds nothing. For example, "Walk" registers "Walk.complete" and
    /// Animator.StringToHash("Walk").
    /// </summary>
    public void PlayWithHandler(string animationName, AnimationPlayer.AnimationHandler handler) {
        int animationHash = this.PlayReturnHash(animationName);

        string eventHandlerKey = AnimationPlayer.GetEventHandlerKey(animationName, AnimationPlayer.kCompleteEvent);

        this.animationHandlers.Add(eventHandlerKey, delegate() {
            this.stateExitHandlers.Remove(animationHash);

            handler();
        });

        this.stateExitHandlers.Add(animationHash, delegate() {
            this.animationHandlers.Remove(eventHandlerKey);

            handler();
        });
    }

    public IEnumerator PlayAndWaitStateExit(string animationName) {
        bool stateExited = false;

        this.PlayWithStateExitHandler(animationName, delegate {
            stateExited = true;
        });

        while (!stateExited)
            yield return null;
    }

    /// <summary>
    /// Only the event key is registered, and it stays pending until that event arrives; a second
    /// call with the same key before then throws in Dictionary.Add.
    /// </summary>
    public void PlayWithEventHandler(string animationName, string eventName, AnimationPlayer.AnimationHandler handler) {
        this.Play(animationName);

        string key = AnimationPlayer.GetEventHandlerKey(animationName, eventName);
        this.animationHandlers.Add(key, handler);
    }

    public IEnumerator PlayAndWaitForCompleteEvent(string animationName) {
        return this.PlayAndWaitForEvent(animationName, AnimationPlayer.kCompleteEvent);
    }

    /// - Convenience

    public void PlayWithStateExitHandler(string animationName, AnimationHandler handler) {
        int animationHash = this.PlayReturnHash(animationName);

        // Keyed by state hash; registering the same state again before its exit throws in
        // Dictionary.Add.
        this.stateExitHandlers.Add(animationHash, handler);
    }

    public IEnumerator PlayAndWaitForEvent(string animationName, string eventName) {
        bool eventReceived = false;

        this.PlayWithEventHandler(animationName, eventName, delegate() {
            eventReceived = true;
        });

        while (!eventReceived)
            yield return null;
    }

    public void PlayWithCompleteEventHandler(string animationName, AnimationPlayer.AnimationHandler handler) {
        this.PlayWithEventHandler(animationName, AnimationPlayer.kCompleteEvent, handler);
    }

    //****************
    // Private Methods
    //****************

    private int PlayReturnHash(string animationName) {
        int animationHash;

        // On a cache miss the name is hashed and stored, and later calls reuse it.
        if (this.animationHashCache.TryGetValue(animationName, out animationHash) == false) {
            animationHash = Animator.StringToHash(animationName);
            this.animationHashCache.Add(animationName, animationHash);
        }

        // Layer 0 at normalized time 0 restarts the state from its beginning, even when it is
        // already playing.
        this.animator.Play(animationHash, 0, 0f);

        return animationHash;
    }

    private static string GetEventHandlerKey(string animationName, string eventName) {
        return string.Format("{0}.{1}", animationName, eventName);
    }

    /// <summary>
    /// Unity animation events call this by name on the same object, and their string parameter must
    /// be the full key, for example "Attack.complete". The entry is removed before invoking, so the
    /// handler may register the same key again.
    /// </summary>
    private void OnAnimationEvent(string animationEvent) {
        AnimationHandler animationHandler;

        if (this.animationHandlers.TryGetValue(animationEvent, out animationHandler) == false)
            return;

        this.animationHandlers.Remove(animationEvent);

        animationHandler();
    }

    private void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        AnimationHandler animationHandler;

        // shortNameHash matches Animator.StringToHash of the bare state name, which is the value
        // PlayReturnHash returned when the handler was registered.
        if (this.stateExitHandlers.TryGetValue(stateInfo.shortNameHash, out animationHandler) == false)
            return;

        this.stateExitHandlers.Remove(stateInfo.shortNameHash);

        animationHandler();
    }
}
