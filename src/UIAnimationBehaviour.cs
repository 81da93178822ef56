/*
 * Abstract base for UI animations built with DOTween, where each subclass supplies three
 * sequences: go, back, and go-then-back. Start initialises DOTween, then TriggerType decides what
 * happens next. It can start a go-back that loops forever, or wire pointer enter/exit or pointer
 * down/up through an EventTrigger so that go plays on the first event and back on the second.
 * Every Pursue call pauses a sequence that is still playing and replaces it with a freshly read
 * one. It then applies the loop setting and plays the new sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

using UnityEngine.EventSystems;
using UnityEngine.Events;

public abstract class UIAnimationBehaviour : MonoBehaviour {
    /// <summary>
    /// None wires nothing; EveryTime loops the go-back from Start; MouseEnter and Click map their
    /// two pointer events to go and back.
    /// </summary>
    public enum TriggerTypes {
        None,
        EveryTime,
        MouseEnter,
        Click,
    }

    public TriggerTypes TriggerType;
    /// <summary>
    /// Most recently started sequence, kept so the next request can pause it before starting its
    /// own.
    /// </summary>
    Sequence _last_sequence;
    public bool IsLoopPlay {
        get { return TriggerType == TriggerTypes.EveryTime; }
    }
    /// <summary>
    /// Returns false, so SetupLoopSetting picks LoopType.Restart.
    /// </summary>
    public bool IsTickTack {
        get { return false; }
    }

    /// <summary>
    /// Each getter is read once per Pursue call; the shown subclasses build a new sequence on every
    /// read.
    /// </summary>
    protected abstract Sequence PursueGoSequence { get; }
    protected abstract Sequence PursueBackSequence { get; }
    protected abstract Sequence PursueGoBackSequence { get; }

    public virtual void Start() {
        // Runs before InitializeTriggerListener, whose EveryTime branch creates a sequence at
        // once.
        DOTween.Init();
        InitializeTriggerListener();
    }

    public void PursueGo() {
        // A paused or finished sequence is simply replaced; a playing one is paused, leaving the
        // transform where it stopped, and the new sequence starts from there.
        if ((null != _last_sequence) && (_last_sequence.IsPlaying())) {
            _last_sequence.Pause();
            _last_sequence = null;
        }

        _last_sequence = PursueGoSequence;
        SetupLoopSetting(_last_sequence);
        // With infinite loops (EveryTime) OnComplete never fires.
        _last_sequence.Play().OnComplete(FinishPursueGo);
    }
    public void PursueBack() {
        if ((null != _last_sequence) && (_last_sequence.IsPlaying())) {
            _last_sequence.Pause();
            _last_sequence = null;
        }

        _last_sequence = PursueBackSequence;
        SetupLoopSetting(_last_sequence);
        _last_sequence.Play().OnComplete(FinishPursueBack);
    }
    public void PursueGoBack() {
        if ((null != _last_sequence) && (_last_sequence.IsPlaying())) {
            _last_sequence.Pause();
            _last_sequence = null;
        }
        _last_sequence = PursueGoBackSequence;
        SetupLoopSetting(_last_sequence);
        _last_sequence.Play().OnComplete(FinishPursueBack);
    }
    protected void FinishPursueGo() {

    }
    protected void FinishPursueBack() {
    }
    /// <summary>
    /// Unity calls OnValidate in the editor when the script loads or a serialized value changes;
    /// with EveryTime each call starts another looping go-back.
    /// </summary>
    public virtual void OnValidate() {
        if (TriggerType == TriggerTypes.EveryTime) {
            PursueGoBack();
        }
    }
    protected void SetupLoopSetting(Sequence sequence) {
        // EveryTime gives -1, which DOTween treats as infinite loops; every other trigger plays
        // once.
        var loops = IsLoopPlay ? -1 : 1;
        var loopType = IsTickTack ? LoopType.Yoyo : LoopType.Restart;
        sequence.SetLoops(loops, loopType);
    }

    private void InitializeTriggerListener() {
        switch (TriggerType) {
            case TriggerTypes.None:
                break;
            case TriggerTypes.EveryTime:
                PursueGoBack();
                break;
            case TriggerTypes.MouseEnter:
                InitializeMouseEnterTriggerListener();
                break;
            case TriggerTypes.Click:
                InitializeClickTriggerListener();
                break;
        }
    }
    private void AddEventTrigger(EventTriggerType type, UnityAction<BaseEventData> action) {
        // Reuses an existing EventTrigger so the two entries from one initialiser share a
        // component, and adds one only if absent.
        var trigger = GetComponent<EventTrigger>();
        if (null == trigger) {
            trigger = gameObject.AddComponent<EventTrigger>();
        }

        var entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener(action);

        if (null == trigger.triggers) {
            trigger.triggers = new System.Collections.Generic.List<EventTrigger.Entry>();
        }

        // Entries are appended, never replaced; Start calls this once per event type.
        trigger.triggers.Add(entry);
    }

    /* MouseEnter */
    private void InitializeMouseEnterTriggerListener() {
        AddEventTrigger(EventTriggerType.PointerEnter, OnPointerEnter);
        AddEventTrigger(EventTriggerType.PointerExit, OnPointerExit);
    }
    private void OnPointerEnter(BaseEventData data) {
        OnTriggerEventMouseEnter();
    }
    private void OnPointerExit(BaseEventData data) {
        OnTriggerEventMouseExit();
    }
    /// <summary>
    /// Virtual so subclasses can change the pointer response; by default enter plays go and exit
    /// plays back.
    /// </summary>
    protected virtual void OnTriggerEventMouseEnter() {
        PursueGo();
    }
    protected virtual void OnTriggerEventMouseExit() {
        PursueBack();
    }

    /* Click */
    private void InitializeClickTriggerListener() {
        AddEventTrigger(EventTriggerType.PointerDown, OnPointerDown);
        AddEventTrigger(EventTriggerType.PointerUp, OnPointerUp);
    }
    private void OnPointerDown(BaseEventData data) {
        OnTriggerEventClickDown();
    }
    private void OnPointerUp(BaseEventData data) {
        OnTriggerEventClickUp();
    }
    /// <summary>
    /// By default press plays go and release plays back.
    /// </summary>
    protected virtual void OnTriggerEventClickDown() {
        PursueGo();
    }
    protected virtual void OnTriggerEventClickUp() {
        PursueBack();
    }
}
