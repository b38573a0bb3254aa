// Stand-in for iTween, a third-party tweening script: a small working replacement of Hash, MoveTo,
// ScaleBy and ScaleTo. Each tween runs frame by frame in scaled game time (Engine.Frame), then sends
// "oncomplete" to "oncompletetarget" (the tweened object when not given) with "oncompleteparams".
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
    static readonly List<iTween> tweens = new List<iTween>();

    GameObject target;
    bool move;
    Vector3 from, to;
    float time, elapsed;
    Hashtable args;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// <summary>Moves to "x" (and "y") over "time" seconds (1 when not given) or at "speed" units a second.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 from = target.transform.position;
        Vector3 to = new Vector3(Get(args, "x", from.x), Get(args, "y", from.y), from.z);
        float distance = (float)Math.Sqrt((to.x - from.x) * (to.x - from.x) + (to.y - from.y) * (to.y - from.y));
        Start(target, true, to, args.ContainsKey("speed") ? distance / Get(args, "speed", 1) : Get(args, "time", 1), args);
    }

    public static void ScaleBy(GameObject target, Hashtable args)
    {
        Vector3 scale = target.transform.localScale;
        Start(target, false, new Vector3(scale.x * Get(args, "x", 1), scale.y * Get(args, "y", 1), scale.z), Get(args, "time", 1), args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Vector3 scale = target.transform.localScale;
        Start(target, false, new Vector3(Get(args, "x", scale.x), Get(args, "y", scale.y), scale.z), Get(args, "time", 1), args);
    }

    static float Get(Hashtable args, string key, float otherwise)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
    }

    /// <summary>A new tween replaces the one of the same kind running on the object.</summary>
    static void Start(GameObject target, bool move, Vector3 to, float time, Hashtable args)
    {
        tweens.RemoveAll(t => t.target == target && t.move == move);
        Vector3 from = move ? target.transform.position : target.transform.localScale;
        tweens.Add(new iTween { target = target, move = move, from = from, to = to, time = time, args = args });
    }

    internal static void Update(float step)
    {
        foreach (iTween t in tweens.ToArray())
        {
            if (t.target.dead)
            {
                tweens.Remove(t);
                continue;
            }
            t.elapsed += step;
            float k = t.time > 0 ? Math.Min(1, t.elapsed / t.time) : 1;
            Vector3 v = new Vector3(t.from.x + (t.to.x - t.from.x) * k, t.from.y + (t.to.y - t.from.y) * k, t.from.z);
            if (t.move)
            {
                t.target.transform.position = v;
            }
            else
            {
                t.target.transform.localScale = v;
            }
            if (k >= 1)
            {
                tweens.Remove(t);
                if (t.args.ContainsKey("oncomplete"))
                {
                    Engine.Send((GameObject)(t.args["oncompletetarget"] ?? t.target), (string)t.args["oncomplete"], t.args["oncompleteparams"]);
                }
            }
        }
    }
}
