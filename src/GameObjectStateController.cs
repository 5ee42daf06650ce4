/*
 * Drives a game object through named states. Each state is a serializable IState whose Enter and
 * Exit act on that object: switching objects on or off, giving an IProps a new bounds collider,
 * firing animator triggers, playing sounds, moving transforms or spawning prefabs. The controller
 * keeps one current state, and assigning it calls Exit on the old state before Enter on the new
 * one. SetState picks a state by Name and can force it through IForceable, while disabling the
 * component interrupts the current state through IInterruptable. States that hold object
 * references can switch to name lookups through INamesInsteadRefs, and ComplexState passes every
 * call on to its child states.
 */
using DG.Tweening;
using FullInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameObjectStateController : BaseBehavior
{
    /// <summary>
    /// Order matters: the first entry becomes the initial state on enable, so the array needs at
    /// least one entry, because First throws on an empty sequence.
    /// </summary>
    [SerializeField]
    private IState[] states;
    
    private IState currentState;
    
    public IState CurrentState
    {
        get
        {
            return this.currentState;
        }
        // Exit runs on the old state before the field changes, and Enter runs on the new one
        // after. Assigning the state that is already current exits it and enters it again.
        private set
        {
            if (this.currentState != null)
            {
                this.currentState.Exit(base.gameObject);
            }
            this.currentState = value;
            if (this.currentState != null)
            {
                this.currentState.Enter(base.gameObject);
            }
        }
    }
    
    private void OnEnable()
    {
        // On the first enable the setter enters the first configured state. On later enables the
        // current state gets Enter again without a matching Exit.
        if (this.CurrentState == null)
        {
            this.CurrentState = this.states.First<IState>();
        }
        else
        {
            this.CurrentState.Enter(base.gameObject);
        }
    }
    
    /// <summary>
    /// Exit is not called here. The state stays current and is re-entered by the next OnEnable.
    /// </summary>
    private void OnDisable()
    {
        IInterruptable interruptable = this.CurrentState as IInterruptable;
        if (interruptable != null)
        {
            interruptable.Interrupt();
        }
    }
    
    /// <summary>
    /// Null entries are reported and then filtered out before the lookup, and when several states
    /// share a name the first match is used. An unknown name is logged at info level and leaves the
    /// current state unchanged. force takes effect only after Enter, and only for states that
    /// implement IForceable.
    /// </summary>
    public void SetState(string name, bool force = false)
    {
        if ((from x in this.states
         where x == null
         select x).Any<IState>())
        {
            LogModule<LogModuleConfigs.Global>.e("Some of states for object {0} is null", new object[]
            {
                base.gameObject.name
            });
        }
        IState state = this.states.FindAll((IState st) => st != null).Find((IState x) => x.Name == name);
        if (state == null)
        {
            LogModule<LogModuleConfigs.Global>.i("Can't find state {0} for object {1}", new object[]
            {
                name,
                base.gameObject.name
            });
        }
        else
        {
            this.CurrentState = state;
            IForceable forceable = this.CurrentState as IForceable;
            if (forceable != null && force)
            {
                forceable.Force();
            }
        }
    }
    
    /// <summary>
    /// Editor button. Converts each top-level state that supports it, and ComplexState passes the
    /// call on to its own children.
    /// </summary>
    [InspectorButton]
    public void ReplaceRefsToNames()
    {
        (from s in this.states.OfType<INamesInsteadRefs>()
         select s).ForEach(delegate (INamesInsteadRefs s){
            s.ReplaceRefToName();
         });
    }
    
    /// <summary>
    /// A state that does nothing, so the object can be switched to a named state that changes
    /// nothing.
    /// </summary>
    [Serializable]
    public class EmptyState : IState
    {
        [SerializeField]
        private string stateName = "EmptyState";
        
        public string Name
        {
            get
            {
                return (stateName);
            }
        }
        
        public void Enter(GameObject obj)
        {
            
        }
        
        public void Exit(GameObject obj)
        {
            
        }
    }
    
    [Serializable]
    public class SoundObjects : IState
    {
        [SerializeField]
        private string stateName;
        
        private bool isIdle;
        
        [SerializeField]
        private SoundConfig onEnterSound;
        
        [SerializeField]
        private SoundConfig activeStateSound;
        
        [SerializeField]
        private SoundConfig onExitSound;
        
        [SerializeField]
        private bool soundLoop;
        
        /// <summary>
        /// One audio source per state instance, created on each Enter on the controlled object.
        /// </summary>
        private AudioSource source;
        
        public string Name
        {
            get
            {
                return this.stateName;
            }
        }
        
        public void Enter(GameObject obj)
        {
            this.isIdle = false;
            // A source left from an earlier Enter, for example a re-entry from OnEnable without
            // Exit, has its game object destroyed before a new source is created.
            if (this.source != null)
            {
                UnityEngine.Object.Destroy(this.source.gameObject);
            }
            this.source = AudioSourceCreator.Create3DAudioSource(obj);
            // With an enter sound, the active sound is started with the value returned by the
            // enter sound's PlaySound call. Without an enter sound, the active sound starts
            // directly.
            if (this.onEnterSound != null && this.onEnterSound.clips.Count > 0)
            {
                float timeFromStart = SingletonComponent<SoundManager>.Instance.PlaySound(this.source, this.onEnterSound, false);
                if (this.activeStateSound != null && this.activeStateSound.clips.Count > 0)
                {
                    SingletonComponent<SoundManager>.Instance.PlaySound(this.source, this.activeStateSound, timeFromStart, this.soundLoop);
                }
            }
            else if (this.activeStateSound != null && this.activeStateSound.clips.Count > 0)
            {
                SingletonComponent<SoundManager>.Instance.PlaySound(this.source, this.activeStateSound, this.soundLoop);
            }
        }
        
        public void Exit(GameObject obj)
        {
            if (this.source != null)
            {
                if (this.onExitSound != null && this.onExitSound.clips.Count > 0)
                {
                    // Looping is switched off so the exit sound plays once. The source object is
                    // destroyed after the clip's length so the sound can finish, or destroyed at
                    // once when no clip is set.
                    this.source.loop = false;
                    SingletonComponent<SoundManager>.Instance.PlaySound(this.source, this.onExitSound, false);
                    if (source.clip == null)
                    {
                        Destroy(this.source.gameObject);
                    }
                    else
                        Destroy(this.source.gameObject, this.source.clip.length);
                }
                else
                {
                    Destroy(this.source.gameObject);
                }
            }
        }
     }
    
    /// <summary>
    /// On Enter, sets each listed object's active flag to its paired value. Exit leaves those flags
    /// as they are.
    /// </summary>
    [Serializable]
    public class ActivateObjects : INamesInsteadRefs, IState
    {
        [SerializeField]
        private bool byName;
        
        [InspectorShowIf("byName"), SerializeField]
        private KeyValuePair<string, bool>[] objectsName;
        
        [SerializeField, InspectorHideIf("byName")]
        private KeyValuePair<GameObject, bool>[] objects;
        
        [SerializeField]
        private string stateName;
        
        private bool isIdle;
        
        public string Name
        {
            get
            {
                return this.stateName;
            }
        }
        
        public void Enter(GameObject obj)
        {
            this.isIdle = false;
            if (this.byName)
            {
                this.EnterByName(obj);
            }
            else
            {
                // Null references are logged and skipped; the remaining entries are still applied.
                for (int i = 0; i < this.objects.Length; i++)
                {
                    if (this.objects[i].Key == null)
                    {
                        LogModule<LogModuleConfigs.Global>.e("ActivateObjects state in {0} has invalid references!", new object[]
                        {
                            obj.name
                        });
                    }
                    else
                    {
                        this.objects[i].Key.SetActive(this.objects[i].Value);
                    }
                }
            }
        }
        
        public void Exit(GameObject obj)
        {

        }
        
        private void EnterByName(GameObject obj)
        {
            // The search starts at the hierarchy root, so a name can resolve to an object outside
            // this object's own subtree.
            Transform root = obj.transform.root;
            for (int i = 0; i < this.objectsName.Length; i++)
            {
                Transform gameObjectByName = root.FindChildRecursively(this.objectsName[i].Key);
                if (gameObjectByName == null)
                {
                    LogModule<LogModuleConfigs.Global>.e("Object {0} was not found!", new object[]
                    {
                        this.objectsName[i].Key
                    });
                }
                else
                {
                    gameObjectByName.SetActive(this.objectsName[i].Value);
                }
            }
        }
        
        /// <summary>
        /// Keeps the order and the active flags. Once byName is on, Enter uses the names, while the
        /// object references stay stored.
        /// </summary>
        public void ReplaceRefToName()
        {
            this.byName = true;
            this.objectsName = new KeyValuePair<string, bool>[this.objects.Length];
            for (int i = 0; i < this.objects.Length; i++)
            {
                this.objectsName[i] = new KeyValuePair<string, bool>((!(this.objects[i].Key == null)) ? this.objects[i].Key.name : string.Empty, this.objects[i].Value);
            }
        }
    }
    
    /// <summary>
    /// On Enter, passes a BoxCollider to the IProps on the controlled object through SetBounds.
    /// </summary>
    [Serializable]
    public class ChangeBounds : INamesInsteadRefs, IState
    {
        [SerializeField]
        private bool byName;
        
        private KeyValuePair<GameObject, bool>[] objects;
        
        [InspectorHideIf("byName"), SerializeField]
        private BoxCollider bounds;
        
        [SerializeField, InspectorShowIf("byName")]
        private string boundsName;
        
        [SerializeField]
        private string stateName;
        
        private bool isIdle;
        
        public string Name
        {
            get
            {
                return this.stateName;
            }
        }
        
        public void Enter(GameObject obj)
        {
            // The controlled object must carry an IProps component, because SetBounds is called on
            // it without a null check.
            IProps component = obj.GetComponent<IProps>();
            // The name lookup runs only while bounds is unset, and the result is cached in the
            // field, so later entries skip the search.
            if (this.bounds == null && this.byName)
            {
                Transform childRecursively = obj.transform.root.FindChildRecursively(this.boundsName);
                if (childRecursively != null)
                {
                    this.bounds = childRecursively.gameObject.GetComponent<BoxCollider>();
                }
            }
            if (this.bounds == null)
            {
                LogModule<LogModuleConfigs.Global>.e("ChangeBounds state in {0} has invalid references!", new object[]
                {
                    obj.name
                });
            }
            else
            {
                component.SetBounds(this.bounds);
            }
        }
        
        public void Exit(GameObject obj)
        {
            
        }
        
        public void ReplaceRefToName()
        {
            this.byName = true;
            this.boundsName = ((!(this.bounds == null)) ? this.bounds.gameObject.name : string.Empty);
        }
    }
    
    /// <summary>
    /// Fires triggerName on an animator on Enter. Force fast-forwards that animator until no
    /// trigger parameter is still set.
    /// </summary>
    [Serializable]
    public class PlayStopAnimation : INamesInsteadRefs, IForceable, IInterruptable, IState
    {
        [SerializeField]
        private bool byName;
        
        [InspectorShowIf("byName"), SerializeField]
        protected string animatorName;
        
        [InspectorHideIf("byName"), SerializeField]
        protected Animator animator;
        
        [SerializeField]
        protected string triggerName;
        
        [SerializeField]
        private string stateName;
        
        private Coroutine forceRoutine;
        
        public string Name
        {
            get
            {
                return (stateName);
            }
        }
        
        public virtual void Enter(GameObject obj)
        {
            // The animator is looked up by name once and then cached. If it is not found, the
            // error is logged and no trigger fires.
            if (this.animator == null && this.byName)
            {
                Transform childRecursively = obj.transform.root.FindChildRecursively(this.animatorName);
                this.animator = ((!(childRecursively == null)) ? childRecursively.GetComponent<Animator>() : null);
                if (this.animator == null)
                {
                    LogModule<LogModuleConfigs.Global>.e("Animator by name {0} was not found!", new object[]
                    {
                        this.animatorName
                    });
                    return;
                }
            }
            this.animator.SetTrigger(this.triggerName);
        }
        
        public void Exit(GameObject obj)
        {
            
        }
        
        /// <summary>
        /// Runs only while the animator is initialized. The ?? keeps a single force routine at a
        /// time, and the routine runs on the IProps found in the animator's parents, so that
        /// component must exist.
        /// </summary>
        public void Force()
        {
            if (this.animator.isInitialized)
            {
                this.forceRoutine = (this.forceRoutine ?? this.animator.GetComponentInParent<IProps>().StartCoroutine(this.ForceAnimator()));
            }
        }
        
        /// <summary>
        /// Only clears the handle, so the next Force can start a new routine. The running coroutine
        /// itself is not stopped here.
        /// </summary>
        public virtual void Interrupt()
        {
            this.forceRoutine = null;
        }
        
        /// <summary>
        /// Each pass jumps the current layer-0 state to its end (normalized time 1), then stops
        /// once every trigger parameter reads false. Otherwise it waits for the end of the frame
        /// and for any layer-0 transition to finish, then checks again. So a trigger that leads to
        /// a further state has that state skipped to its end on the next pass.
        /// </summary>
        private IEnumerator ForceAnimator()
        {
            for (; ; )
            {
                if (!this.animator.isInitialized)
                {
                    break;
                }
                // A deferred query, evaluated anew by the All check below on each pass.
                IEnumerable<AnimatorControllerParameter> triggers = from param in this.animator.parameters
                                                                    where param.type == AnimatorControllerParameterType.Trigger
                                                                    select param;
                AnimatorStateInfo state = this.animator.GetCurrentAnimatorStateInfo(0);
                if (state.normalizedTime < 1f)
                {
                    this.animator.Play(state.fullPathHash, -1, 1f);
                }
                if (triggers.All((AnimatorControllerParameter t) => !this.animator.GetBool(t.name)))
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
                yield return new WaitWhile(() => this.animator.IsInTransition(0));
            }
            this.forceRoutine = null;
        }
        
        public void ReplaceRefToName()
        {
            this.byName = true;
            this.animatorName = ((!(this.animator == null)) ? this.animator.gameObject.name : string.Empty);
        }
    }
    
    /// <summary>
    /// Delays the inherited trigger by a wait between minTime and maxTime.
    /// </summary>
    [Serializable]
    public class PlayStopAnimDelay : PlayStopAnimation
    {
        [SerializeField]
        private float minTime;
        
        [SerializeField]
        private float maxTime;
        
        private Coroutine triggerRoutine;
        
        public override void Enter(GameObject obj)
        {
            // An inactive object cannot run the delay coroutine, so the trigger fires immediately.
            if (!obj.activeInHierarchy)
            {
                base.Enter(obj);
            }
            else
            {
                GameObjectStateController component = obj.GetComponent<GameObjectStateController>();
                // A pending delayed trigger from an earlier Enter is stopped, so only one trigger
                // is outstanding. The coroutine runs on the controller component itself.
                if (this.triggerRoutine != null)
                {
                    component.StopCoroutine(this.triggerRoutine);
                }
                this.triggerRoutine = component.StartCoroutine(this.SetTrigger(obj));
            }
        }
        
        /// <summary>
        /// Clears both coroutine handles without stopping either coroutine.
        /// </summary>
        public override void Interrupt()
        {
            base.Interrupt();
            this.triggerRoutine = null;
        }
        
        private IEnumerator SetTrigger(GameObject obj)
        {
            // The delay timer does not start until InputController has a current character.
            yield return new WaitWhile(() => InputController.CurrentCharacter == null);
            // Single player picks a random delay in the range. Multiplayer uses the midpoint
            // instead: min 2 and max 6 always give 4 seconds.
            float time = (!R.game.IsMultiPlayer) ? UnityRandom.Range(this.minTime, this.maxTime) : ((this.minTime + this.maxTime) / 2f);
            yield return new WaitForSeconds(time);
            base.Enter(obj);
            this.triggerRoutine = null;
        }
    }
    
    /// <summary>
    /// On Enter, applies one local transform property to each listed object, either replacing it or
    /// adding to it. Exit leaves the changes in place.
    /// </summary>
    [Serializable]
    public class ChangeTransform : IState
    {
        [Tooltip("Можно менять позицию, вращение и масштаб объекта."), SerializeField]
        private TransformProperty property;
        
        [Tooltip("Использовать ли относительное измнение?")]
        [SerializeField]
        private bool delta;
        
        [Tooltip("Объекты, для которых применить изменения."), SerializeField]
        private GameObject[] objects;
        
        [Tooltip("Новое значение (асболютное | относительное)."), SerializeField]
        private Vector3 newProperty;
        
        [Tooltip("Имя состояния используется для перехода в состояние, например из тасок."), SerializeField]
        private string stateName;
        
        public string Name
        {
            get
            {
                return (stateName);
            }
        }
        
        public void Enter(GameObject obj)
        {
            foreach (GameObject gameObject in this.objects)
            {
                switch (this.property)
                {
                    case TransformProperty.Position:
                        // With delta, repeated entries accumulate: entering twice with newProperty
                        // (0, 1, 0) raises the local Y position by 2.
                        gameObject.transform.localPosition = ((!this.delta) ? this.newProperty : (gameObject.transform.localPosition + this.newProperty));
                        break;
                    case TransformProperty.Rotation:
                        // Delta rotation is added to the Euler angles in degrees, component by
                        // component.
                        gameObject.transform.localEulerAngles = ((!this.delta) ? this.newProperty : (gameObject.transform.localEulerAngles + this.newProperty));
                        break;
                    case TransformProperty.Scale:
                        // Delta scale is added, not multiplied: (1, 1, 1) plus (0.5, 0.5, 0.5)
                        // gives (1.5, 1.5, 1.5).
                        gameObject.transform.localScale = ((!this.delta) ? this.newProperty : (gameObject.transform.localScale + this.newProperty));
                        break;
                }
            }
        }
        
        public void Exit(GameObject obj)
        {
        }
        
        private enum TransformProperty
        {
            Position,
            Rotation,
            Scale
        }
    }
    
    /// <summary>
    /// On Enter, creates a prefab instance under parent, and on Exit destroys it. With
    /// smoothAppearance, the instance can be hidden for delayTime and then faded in over fadeTime.
    /// </summary>
    [Serializable]
    public class InstantiatePrefab : IForceable, IState
    {
        [SerializeField]
        private string stateName;
        
        [SerializeField]
        private GameObject prefab;
        
        [SerializeField]
        private GameObject parent;
        
        [SerializeField]
        private Vector3 positionOffset;
        
        [SerializeField]
        private Vector3 rotationOffset;
        
        [SerializeField]
        private bool smoothAppearance;
        
        [SerializeField, InspectorShowIf("smoothAppearance")]
        private float delayTime = 2f, fadeTime = 2f;
        
        private GameObject instance;
        
        private Coroutine coroutine;
        
        private IProps props;
        
        public string Name
        {
            get
            {
                return (stateName);
            }
        }
        
        public void Enter(GameObject obj)
        {
            this.Instantiate();
            if (this.smoothAppearance)
            {
                // The IProps in the object's parents runs the coroutine and is kept so that Exit
                // and Force can stop it.
                this.props = obj.GetComponentInParent<IProps>();
                this.coroutine = this.props.StartCoroutine(this.AppearanceRoutine());
            }
        }
        
        public void Exit(GameObject obj)
        {
            // The routine is stopped before the instance is destroyed, so it does not go on to
            // touch the destroyed object.
            if (this.coroutine != null)
            {
                this.props.StopCoroutine(this.coroutine);
            }
            UnityEngine.Object.Destroy(this.instance);
        }
        
        /// <summary>
        /// Acts only while the appearance routine is still pending. It replaces the hidden instance
        /// with a new one that the routine never hides, which skips the delay and the fade.
        /// </summary>
        public void Force()
        {
            if (this.coroutine == null)
            {
                return;
            }
            this.props.StopCoroutine(this.coroutine);
            UnityEngine.Object.Destroy(this.instance);
            this.Instantiate();
        }
        
        private void Instantiate()
        {
            this.instance = UnityEngine.Object.Instantiate(this.prefab);
            // The offsets are applied in the parent's local space after the instance is parented.
            this.instance.transform.SetParent(this.parent);
            this.instance.transform.localPosition = this.positionOffset;
            this.instance.transform.localEulerAngles = this.rotationOffset;
        }
        
        /// <summary>
        /// Starts the instance hidden: faded to 0 over zero seconds, children inactive and scale
        /// zero. After delayTime it restores the saved scale, reactivates the children and fades to
        /// 1 over fadeTime. Clearing coroutine at the end makes later Force calls do nothing.
        /// </summary>
        private IEnumerator AppearanceRoutine()
        {
            this.instance.DOFade(0f, 0f);
            this.instance.SetActiveChildren(false);
            Vector3 scale = this.instance.transform.localScale;
            this.instance.transform.localScale = Vector3.zero;
            yield return new WaitForSeconds(this.delayTime);
            this.instance.transform.localScale = scale;
            this.instance.SetActiveChildren(true);
            this.instance.DOFade(1f, this.fadeTime);
            this.coroutine = null;
            yield break;
        }
    }
    
    /// <summary>
    /// Groups several states under one name. Enter and Exit run on the children in array order,
    /// while Force, Interrupt and ReplaceRefToName reach only the children that implement the
    /// matching interface.
    /// </summary>
    [Serializable]
    public class ComplexState : INamesInsteadRefs, IForceable, IInterruptable, IState
    {
        [SerializeField]
        private string stateName;
        
        [SerializeField]
        private IState[] states;
        
        public string Name
        {
            get
            {
                return (stateName);
            }
        }
        
        /// <summary>
        /// Exposes the child states to callers outside this class.
        /// </summary>
        public IEnumerable<IState> States
        {
            get
            {
                return (states);
            }
            
        }
        
        public void Enter(GameObject obj)
        {
            for (int i = 0; i < this.states.Length; i++)
            {
                this.states[i].Enter(obj);
            }
        }
        
        public void Exit(GameObject obj)
        {
            for (int i = 0; i < this.states.Length; i++)
            {
                this.states[i].Exit(obj);
            }
        }
        
        public void Force()
        {
            (from s in this.states.OfType<IForceable>()
             select s).ForEach(delegate (IForceable s){

            s.Force();

            });
        }
        
        public void Interrupt()
        {
            (from s in this.states.OfType<IInterruptable>()
             select s).ForEach(delegate (IInterruptable s){

            s.Interrupt();

            });
        }
        
        public void ReplaceRefToName()
        {
            (from s in this.states.OfType<INamesInsteadRefs>()
             select s).ForEach(delegate (INamesInsteadRefs s){
            s.ReplaceRefToName();
         });
        }
    }
    
    /// <summary>
    /// Optional capabilities that the controller and ComplexState detect by type checks: IForceable
    /// finishes a state at once, IInterruptable is told when the controller is disabled, and
    /// INamesInsteadRefs turns stored references into names.
    /// </summary>
    private interface IForceable
    {
        void Force();
    }
    
    private interface IInterruptable
    {
        void Interrupt();
    }
    
    private interface INamesInsteadRefs
    {
        void ReplaceRefToName();
    }
    
    /// <summary>
    /// Name is the key that SetState matches. Enter and Exit receive the controller's game object.
    /// </summary>
    public interface IState
    {
        string Name
        {
            get;
        }
        
        void Enter(GameObject obj);
        
        void Exit(GameObject obj);
    }
}
