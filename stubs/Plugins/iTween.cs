// Stand-in for the iTween tweening plug-in. Written from the game's own calls (MoveBy, MoveTo,
// MoveFrom, ScaleTo, ScaleFrom, PunchRotation, Stop); it does the tweening itself. Each tween is
// an iTween component on the tweened GameObject, advanced in its own Update, so it runs only while
// that object is active, and removes itself with Destroy(this) when it ends or is stopped. One
// tween of a type (move, scale, punch) runs on an object: one that starts ends the one running.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only six ease types exist in this stub. Real iTween has many more, such as easeOutQuad and
    /// spring, and ParseEase turns any of those names into easeOutExpo here.
    /// </summary>
    public enum EaseType { linear, easeInQuad, easeInCubic, easeInExpo, easeOutExpo, elastic }

    enum Kind { MoveBy, MoveTo, MoveFrom, ScaleTo, ScaleFrom, PunchRotation }

    // Settings, copied from the Hashtable when the tween is created.
    Kind kind;
    float duration = 1f;
    float delay;
    EaseType ease = EaseType.easeOutExpo;
    bool realTime;
    string onComplete;
    GameObject onCompleteTarget;
    object onCompleteParams;
    bool hasParams;
    Hashtable args;              // only the axis/vector keys are read again at start

    // State.
    bool started, finished;
    float delayElapsed, elapsed, lastRealTime;
    Vector3 from, to;            // MoveTo/MoveFrom: world position; Scale: localScale; MoveBy: amount
    float lastEased;             // MoveBy: eased fraction already applied
    Vector3 punchAmount;
    Vector3 startEuler;
    Quaternion startRotation;

    // ---- Public calls -------------------------------------------------------------------------

    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveFrom); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleFrom); }
    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchRotation); }

    public static void Stop(GameObject target)
    {
        Stop(target, false);
    }

    public static void Stop(GameObject target, bool includeChildren)
    {
        if (target == null) return;
        iTween[] tweens = target.GetComponents<iTween>();
        if (tweens != null)
        {
            foreach (iTween tween in tweens)
            {
                if (tween == null || tween.finished) continue;
                tween.finished = true;
                Destroy(tween);
            }
        }
        if (includeChildren)
        {
            foreach (Transform child in target.transform)
                Stop(child.gameObject, true);
        }
    }

    // ---- Setup --------------------------------------------------------------------------------

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null) return;
        if (args == null) args = new Hashtable();
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = (Hashtable)args.Clone();
        // Only the keys read below take effect. Real iTween's looptype, speed, islocal, onstart
        // and onupdate are ignored in this stub, so every tween runs once over its time.
        if (args.ContainsKey("time")) tween.duration = Convert.ToSingle(args["time"]);
        if (args.ContainsKey("delay")) tween.delay = Convert.ToSingle(args["delay"]);
        if (args.ContainsKey("easetype")) tween.ease = ParseEase(args["easetype"]);
        if (args.ContainsKey("ignoretimescale")) tween.realTime = Convert.ToBoolean(args["ignoretimescale"]);
        if (args.ContainsKey("oncomplete")) tween.onComplete = args["oncomplete"] as string;
        tween.onCompleteTarget = args["oncompletetarget"] as GameObject;
        if (tween.onCompleteTarget == null) tween.onCompleteTarget = target;
        if (args.ContainsKey("oncompleteparams"))
        {
            tween.hasParams = true;
            tween.onCompleteParams = args["oncompleteparams"];
        }
        tween.lastRealTime = Time.realtimeSinceStartup;
        if (tween.delay <= 0f) tween.Begin();
    }

    static EaseType ParseEase(object value)
    {
        if (value is EaseType) return (EaseType)value;
        EaseType parsed;
        if (value != null && Enum.TryParse(value.ToString(), true, out parsed)) return parsed;
        return EaseType.easeOutExpo;
    }

    // Replaces the axes named in the args ("x"/"y"/"z") or the whole vector (vectorKey) in basis.
    Vector3 ReadVector(string vectorKey, Vector3 basis)
    {
        if (vectorKey != null && args.ContainsKey(vectorKey)) return (Vector3)args[vectorKey];
        if (args.ContainsKey("x")) basis.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) basis.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) basis.z = Convert.ToSingle(args["z"]);
        return basis;
    }

    static int TypeOf(Kind kind)
    {
        return kind <= Kind.MoveFrom ? 0 : kind <= Kind.ScaleFrom ? 1 : 2;
    }

    // Takes the start values and ends the running tween of the same type; called when the delay ends.
    void Begin()
    {
        foreach (iTween other in gameObject.GetComponents<iTween>())
        {
            if (other == this || !other.started || other.finished || TypeOf(other.kind) != TypeOf(kind)) continue;
            other.finished = true;
            Destroy(other);
        }
        started = true;
        Transform t = transform;
        switch (kind)
        {
            case Kind.MoveBy:
                // MoveBy and PunchRotation read only the x, y and z keys in this stub. Real iTween
                // also takes the whole vector under "amount", which is ignored here, so a call
                // that gives only "amount" moves or punches by zero.
                to = ReadVector(null, Vector3.zero);
                lastEased = 0f;
                break;
            case Kind.MoveTo:
                from = t.position;
                to = ReadVector("position", from);
                break;
            case Kind.MoveFrom:
                to = t.position;
                from = ReadVector("position", to);
                t.position = from;
                break;
            case Kind.ScaleTo:
                from = t.localScale;
                to = ReadVector("scale", from);
                break;
            case Kind.ScaleFrom:
                to = t.localScale;
                from = ReadVector("scale", to);
                t.localScale = from;
                break;
            case Kind.PunchRotation:
                punchAmount = ReadVector(null, Vector3.zero);
                startEuler = t.localEulerAngles;
                startRotation = t.localRotation;
                break;
        }
    }

    // ---- Running ------------------------------------------------------------------------------

    void Update()
    {
        if (finished) return;
        float dt;
        if (realTime)
        {
            float now = Time.realtimeSinceStartup;
            dt = now - lastRealTime;
            lastRealTime = now;
        }
        else
        {
            dt = Time.deltaTime;
        }

        if (!started)
        {
            delayElapsed += dt;
            if (delayElapsed < delay) return;
            dt = delayElapsed - delay;   // the part of this frame past the delay
            Begin();
        }

        elapsed += dt;
        bool done = duration <= 0f || elapsed >= duration;
        float fraction = done ? 1f : elapsed / duration;
        Apply(fraction, done);
        if (done) Complete();
    }

    void Apply(float fraction, bool done)
    {
        Transform t = transform;
        float e = done ? 1f : Ease(ease, fraction);
        switch (kind)
        {
            case Kind.MoveBy:
                // The stub always moves in Space.Self. Real iTween reads a "space" argument for
                // MoveBy, which this stub ignores.
                t.Translate(to * (e - lastEased), Space.Self);
                lastEased = e;
                break;
            case Kind.MoveTo:
            case Kind.MoveFrom:
                t.position = done ? to : from + (to - from) * e;
                break;
            case Kind.ScaleTo:
            case Kind.ScaleFrom:
                t.localScale = done ? to : from + (to - from) * e;
                break;
            case Kind.PunchRotation:
                if (done) t.localRotation = startRotation;
                else t.localEulerAngles = startEuler + punchAmount * Punch(fraction);
                break;
        }
    }

    void Complete()
    {
        finished = true;
        Destroy(this);
        if (string.IsNullOrEmpty(onComplete) || onCompleteTarget == null) return;
        if (hasParams)
            onCompleteTarget.SendMessage(onComplete, onCompleteParams, SendMessageOptions.DontRequireReceiver);
        else
            onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
    }

    // ---- Curves (t in 0..1) -------------------------------------------------------------------

    // Decaying shake: swings out toward the amount first, oscillates three times, ends at 0.
    static float Punch(float t)
    {
        return Mathf.Sin(t * Mathf.PI * 6f) * (1f - t);
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.linear:
                return t;
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeInExpo:
                return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.elastic:
            {
                if (t <= 0f) return 0f;
                if (t >= 1f) return 1f;
                const float period = 0.3f;
                float s = period / 4f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / period) + 1f;
            }
            default: // easeOutExpo
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        }
    }
}
