// Stand-in for iTween (Bob Berkebile's tweening script): tweens run over frames as a component on the target.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    // Numbers as in iTween's own enum.
    public enum EaseType
    {
        easeInQuad = 0,
        easeInCubic = 3,
        easeOutCubic = 4,
        easeInOutCubic = 5,
        easeInOutQuint = 11,
        easeInSine = 12,
        easeInExpo = 15,
        easeOutExpo = 16,
        linear = 21,
        easeInBack = 26,
        easeOutBack = 27,
    }

    public enum LoopType
    {
        none = 0,
        loop = 1,
    }

    // iTween.Defaults
    const float DefaultTime = 1f;
    const EaseType DefaultEaseType = EaseType.easeOutExpo;
    const float DefaultLookAhead = 0.05f;

    // Live tweens in creation order (stands in for GetComponents<iTween>()).
    static readonly List<iTween> running = new List<iTween>();
    static int nextId;

    Hashtable tweenArguments;
    string type;
    string method;
    string _name;
    float time;
    float delay;
    EaseType easeType;
    LoopType loopType;
    bool isLocal;
    bool isRunning;
    bool loop;
    float runningTime;
    float percentage;
    Func<float, float, float, float> ease;
    Action apply;

    Vector3[] vector3s;
    Vector2[] vector2s;
    float[] floats;
    Color[] colors;
    Vector3[] pathPoints;

    #region Static API

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
            hashTable.Add(args[i], args[i + 1]);
        return hashTable;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "move";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "scale";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        Hashtable args = CleanArgs(Hash("scale", scale, "time", time));
        Vector3 tempScale = target.transform.localScale;
        target.transform.localScale = (Vector3)args["scale"];
        args["scale"] = tempScale;
        args["type"] = "scale";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "rotate";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void RotateBy(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["type"] = "rotate";
        args["method"] = "by";
        Launch(target, args);
    }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        args["a"] = args["alpha"];
        ColorTo(target, args);
    }

    static void ColorTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("includechildren") || (bool)args["includechildren"])
        {
            Transform t = target.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                Hashtable argsCopy = (Hashtable)args.Clone();
                argsCopy["ischild"] = true;
                ColorTo(t.GetChild(i).gameObject, argsCopy);
            }
        }
        if (!args.Contains("easetype"))
            args.Add("easetype", EaseType.linear);
        args["type"] = "color";
        args["method"] = "to";
        Launch(target, args);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.  The supplied 'onupdate' callback must accept a single argument that is the same type as the supplied 'from' and 'to' properties!");
            return;
        }
        args["type"] = "value";
        Type fromType = args["from"].GetType();
        if (fromType == typeof(Vector2))
            args["method"] = "vector2";
        else if (fromType == typeof(Vector3))
            args["method"] = "vector3";
        else if (fromType == typeof(float))
            args["method"] = "float";
        else if (fromType == typeof(Color))
            args["method"] = "color";
        else
        {
            Debug.LogError("iTween Error: ValueTo() only works with interpolating Vector3s, Vector2s, floats, ints, Rects and Colors!");
            return;
        }
        if (!args.Contains("easetype"))
            args.Add("easetype", EaseType.linear);
        Launch(target, args);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween item in TweensOn(target))
            item.Dispose();
    }

    // type is matched against the start of type+method, e.g. "move" or "rotate".
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween item in TweensOn(target))
        {
            string targetType = item.type + item.method;
            if (targetType.Length < type.Length)
                continue;
            if (targetType.Substring(0, type.Length).ToLower() == type.ToLower())
                item.Dispose();
        }
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween item in TweensOn(target))
        {
            if (item._name == name)
                item.Dispose();
        }
    }

    public static float PathLength(Vector3[] path)
    {
        Vector3[] suppliedPath = new Vector3[path.Length];
        Array.Copy(path, suppliedPath, path.Length);
        Vector3[] points = PathControlPointGenerator(suppliedPath);
        float pathLength = 0f;
        Vector3 prevPt = Interp(points, 0f);
        int smoothAmount = path.Length * 20;
        for (int i = 1; i <= smoothAmount; i++)
        {
            float pm = (float)i / smoothAmount;
            Vector3 currPt = Interp(points, pm);
            pathLength += Vector3.Distance(prevPt, currPt);
            prevPt = currPt;
        }
        return pathLength;
    }

    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        Vector3[] suppliedPath = new Vector3[path.Length];
        Array.Copy(path, suppliedPath, path.Length);
        return Interp(PathControlPointGenerator(suppliedPath), percent);
    }

    #endregion

    #region Launching and stopping

    // Ints and doubles become floats, keys become lower case (iTween's CleanArgs).
    static Hashtable CleanArgs(Hashtable args)
    {
        List<DictionaryEntry> entries = new List<DictionaryEntry>();
        foreach (DictionaryEntry item in args)
            entries.Add(item);
        foreach (DictionaryEntry item in entries)
        {
            if (item.Value is int)
                args[item.Key] = (float)(int)item.Value;
            else if (item.Value is double)
                args[item.Key] = (float)(double)item.Value;
        }
        Hashtable argsCaseUnified = new Hashtable(args.Count);
        foreach (DictionaryEntry item in args)
            argsCaseUnified[item.Key.ToString().ToLower()] = item.Value;
        return argsCaseUnified;
    }

    static void Launch(GameObject target, Hashtable args)
    {
        if (!args.Contains("id"))
            args["id"] = "tween" + (++nextId);
        if (!args.Contains("target"))
            args["target"] = target;
        iTween tween = target.AddComponent<iTween>();
        tween.RetrieveArgs(args);
        running.Add(tween);
    }

    static List<iTween> TweensOn(GameObject target)
    {
        running.RemoveAll(t => t == null);
        List<iTween> result = new List<iTween>();
        foreach (iTween t in running)
        {
            if (t.gameObject == target)
                result.Add(t);
        }
        return result;
    }

    void RetrieveArgs(Hashtable args)
    {
        tweenArguments = args;
        type = (string)args["type"];
        method = (string)args["method"];
        if (args.Contains("name"))
            _name = (string)args["name"];
        time = args.Contains("time") ? (float)args["time"] : DefaultTime;
        delay = args.Contains("delay") ? (float)args["delay"] : 0f;
        isLocal = args.Contains("islocal") && (bool)args["islocal"];

        loopType = ReadEnum(args, "looptype", LoopType.none, "iTween: Unsupported loopType supplied! Default will be used.");
        easeType = ReadEnum(args, "easetype", DefaultEaseType, "iTween: Unsupported easeType supplied! Default will be used.");
        ease = EaseFunction(easeType);
    }

    // An enum argument given as the enum or by name (any case); the fallback when missing or unknown.
    static T ReadEnum<T>(Hashtable args, string key, T fallback, string warning) where T : struct
    {
        if (!args.Contains(key))
            return fallback;
        object value = args[key];
        if (value is T)
            return (T)value;
        try
        {
            return (T)Enum.Parse(typeof(T), (string)value, true);
        }
        catch
        {
            Debug.LogWarning(warning);
            return fallback;
        }
    }

    void Dispose()
    {
        isRunning = false;
        running.Remove(this);
        Destroy(this);
    }

    // A running tween of the same kind is replaced; an identical one makes this one go away.
    void ConflictCheck()
    {
        foreach (iTween item in TweensOn(gameObject))
        {
            if (item.type == "value")
                return;
            if (item == this || !item.isRunning || item.type != type)
                continue;
            if (item.method != method)
                return;
            if (item.tweenArguments.Count != tweenArguments.Count)
            {
                item.Dispose();
                return;
            }
            foreach (DictionaryEntry currentProp in tweenArguments)
            {
                if (!item.tweenArguments.Contains(currentProp.Key)
                    || (!Equals(item.tweenArguments[currentProp.Key], currentProp.Value) && (string)currentProp.Key != "id"))
                {
                    item.Dispose();
                    return;
                }
            }
            Dispose();
        }
    }

    #endregion

    #region Running (messages from the player loop)

    IEnumerator Start()
    {
        if (tweenArguments == null)
        {
            // A copy made by Instantiate: iTween gives it no arguments.
            Destroy(this);
            yield break;
        }
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        TweenStart();
    }

    void TweenStart()
    {
        CallBack("onstart");
        if (!loop)
        {
            ConflictCheck();
            if (tweenArguments == null || !running.Contains(this))
                return;
            GenerateTargets();
        }
        isRunning = true;
    }

    void Update()
    {
        if (!isRunning)
            return;
        if (percentage < 1f)
            TweenUpdate();
        else
            TweenComplete();
    }

    void OnDestroy()
    {
        running.Remove(this);
    }

    void TweenUpdate()
    {
        apply();
        CallBack("onupdate");
        runningTime += Time.deltaTime;
        percentage = runningTime / time;
    }

    void TweenComplete()
    {
        isRunning = false;
        percentage = percentage > 0.5f ? 1f : 0f;
        apply();
        if (type == "value")
            CallBack("onupdate");
        if (loopType == LoopType.none)
            Dispose();
        else
            TweenLoop();
        CallBack("oncomplete");
    }

    void TweenLoop()
    {
        percentage = 0f;
        runningTime = 0f;
        apply();
        StartCoroutine(TweenRestart());
    }

    IEnumerator TweenRestart()
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);
        loop = true;
        TweenStart();
    }

    void CallBack(string callbackType)
    {
        if (!tweenArguments.Contains(callbackType) || tweenArguments.Contains("ischild"))
            return;
        GameObject target = tweenArguments.Contains(callbackType + "target")
            ? (GameObject)tweenArguments[callbackType + "target"]
            : gameObject;
        string methodName = tweenArguments[callbackType] as string;
        if (methodName == null)
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            Destroy(this);
            return;
        }
        if (target != null)
            target.SendMessageToComponents(methodName, tweenArguments[callbackType + "params"]);
    }

    #endregion

    #region Targets

    void GenerateTargets()
    {
        switch (type)
        {
            case "value":
                switch (method)
                {
                    case "float":
                        floats = new float[3];
                        floats[0] = (float)tweenArguments["from"];
                        floats[1] = (float)tweenArguments["to"];
                        if (tweenArguments.Contains("speed"))
                            time = Math.Abs(floats[0] - floats[1]) / (float)tweenArguments["speed"];
                        apply = ApplyFloatTargets;
                        break;
                    case "vector2":
                        vector2s = new Vector2[3];
                        vector2s[0] = ToVector2(tweenArguments["from"]);
                        vector2s[1] = ToVector2(tweenArguments["to"]);
                        if (tweenArguments.Contains("speed"))
                            time = Math.Abs(Vector2.Distance(vector2s[0], vector2s[1])) / (float)tweenArguments["speed"];
                        apply = ApplyVector2Targets;
                        break;
                    case "vector3":
                        vector3s = new Vector3[3];
                        vector3s[0] = (Vector3)tweenArguments["from"];
                        vector3s[1] = (Vector3)tweenArguments["to"];
                        if (tweenArguments.Contains("speed"))
                            time = Math.Abs(Vector3.Distance(vector3s[0], vector3s[1])) / (float)tweenArguments["speed"];
                        apply = ApplyVector3Targets;
                        break;
                    case "color":
                        colors = new Color[3];
                        colors[0] = (Color)tweenArguments["from"];
                        colors[1] = (Color)tweenArguments["to"];
                        apply = ApplyColorValueTargets;
                        break;
                }
                break;
            case "color":
                GenerateColorToTargets();
                apply = ApplyColorToTargets;
                break;
            case "move":
                if (tweenArguments.Contains("path"))
                {
                    GenerateMoveToPathTargets();
                    apply = ApplyMoveToPathTargets;
                }
                else
                {
                    GenerateMoveToTargets();
                    apply = ApplyMoveToTargets;
                }
                break;
            case "scale":
                GenerateScaleToTargets();
                apply = ApplyScaleToTargets;
                break;
            case "rotate":
                if (method == "by")
                {
                    GenerateRotateByTargets();
                    apply = ApplyRotateAddTargets;
                }
                else
                {
                    GenerateRotateToTargets();
                    apply = ApplyRotateToTargets;
                }
                break;
        }
    }

    static Vector2 ToVector2(object value)
    {
        if (value is Vector3)
            return (Vector3)value;
        return (Vector2)value;
    }

    void ApplyFloatTargets()
    {
        floats[2] = ease(floats[0], floats[1], percentage);
        tweenArguments["onupdateparams"] = percentage == 1f ? floats[1] : floats[2];
    }

    void ApplyVector2Targets()
    {
        vector2s[2].x = ease(vector2s[0].x, vector2s[1].x, percentage);
        vector2s[2].y = ease(vector2s[0].y, vector2s[1].y, percentage);
        tweenArguments["onupdateparams"] = percentage == 1f ? vector2s[1] : vector2s[2];
    }

    void ApplyVector3Targets()
    {
        vector3s[2] = EaseVector(vector3s[0], vector3s[1]);
        tweenArguments["onupdateparams"] = percentage == 1f ? vector3s[1] : vector3s[2];
    }

    void ApplyColorValueTargets()
    {
        colors[2] = EaseColor(colors[0], colors[1]);
        tweenArguments["onupdateparams"] = percentage == 1f ? colors[1] : colors[2];
    }

    Vector3 EaseVector(Vector3 from, Vector3 to)
    {
        return new Vector3(ease(from.x, to.x, percentage), ease(from.y, to.y, percentage), ease(from.z, to.z, percentage));
    }

    Color EaseColor(Color from, Color to)
    {
        return new Color(ease(from.r, to.r, percentage), ease(from.g, to.g, percentage),
            ease(from.b, to.b, percentage), ease(from.a, to.a, percentage));
    }

    // FadeTo: the sprite's, text mesh's or renderer material's colour.
    void GenerateColorToTargets()
    {
        colors = new Color[3];
        colors[0] = colors[1] = CurrentColor();
        if (tweenArguments.Contains("a"))
            colors[1].a = (float)tweenArguments["a"];
    }

    Color CurrentColor()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
            return sprite.color;
        TextMesh textMesh = GetComponent<TextMesh>();
        if (textMesh != null)
            return textMesh.color;
        Renderer rend = GetComponent<Renderer>();
        if (rend != null && rend.material != null)
            return rend.material.color;
        return Color.white;
    }

    void ApplyColorToTargets()
    {
        colors[2] = EaseColor(colors[0], colors[1]);
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = colors[2];
            return;
        }
        TextMesh textMesh = GetComponent<TextMesh>();
        if (textMesh != null)
        {
            textMesh.color = colors[2];
            return;
        }
        Renderer rend = GetComponent<Renderer>();
        if (rend != null && rend.material != null)
            rend.material.color = colors[2];
    }

    // The "x", "y" and "z" arguments, where given, replace those parts of the target.
    void ReadAxes(ref Vector3 target)
    {
        if (tweenArguments.Contains("x"))
            target.x = (float)tweenArguments["x"];
        if (tweenArguments.Contains("y"))
            target.y = (float)tweenArguments["y"];
        if (tweenArguments.Contains("z"))
            target.z = (float)tweenArguments["z"];
    }

    void GenerateMoveToTargets()
    {
        vector3s = new Vector3[3];
        vector3s[0] = vector3s[1] = isLocal ? transform.localPosition : transform.position;
        if (tweenArguments.Contains("position"))
            vector3s[1] = (Vector3)tweenArguments["position"];
        else
        {
            ReadAxes(ref vector3s[1]);
        }
        if (tweenArguments.Contains("orienttopath") && (bool)tweenArguments["orienttopath"])
            tweenArguments["looktarget"] = vector3s[1];
        if (tweenArguments.Contains("speed"))
            time = Math.Abs(Vector3.Distance(vector3s[0], vector3s[1])) / (float)tweenArguments["speed"];
    }

    void ApplyMoveToTargets()
    {
        vector3s[2] = EaseVector(vector3s[0], vector3s[1]);
        if (isLocal)
            transform.localPosition = vector3s[2];
        else
            transform.position = vector3s[2];
        LookUpdate();
    }

    void GenerateMoveToPathTargets()
    {
        Vector3[] temp = (Vector3[])tweenArguments["path"];
        if (temp.Length == 1)
        {
            Debug.LogError("iTween Error: Attempting a path movement with MoveTo requires an array of more than 1 entry!");
            return;
        }
        Vector3[] suppliedPath = new Vector3[temp.Length];
        Array.Copy(temp, suppliedPath, temp.Length);

        // A leg from the current position to the path's start is added unless "movetopath" is false.
        bool plotStart = transform.position != suppliedPath[0]
            && (!tweenArguments.Contains("movetopath") || (bool)tweenArguments["movetopath"]);
        vector3s = new Vector3[suppliedPath.Length + (plotStart ? 3 : 2)];
        int offset = 1;
        if (plotStart)
        {
            vector3s[1] = transform.position;
            offset = 2;
        }
        Array.Copy(suppliedPath, 0, vector3s, offset, suppliedPath.Length);
        pathPoints = AddControlPoints(vector3s);

        if (tweenArguments.Contains("speed"))
            time = PathLength(pathPoints) / (float)tweenArguments["speed"];
    }

    void ApplyMoveToPathTargets()
    {
        float t = ease(0f, 1f, percentage);
        Vector3 point = Interp(pathPoints, Mathf.Clamp(t, 0f, 1f));
        if (isLocal)
            transform.localPosition = point;
        else
            transform.position = point;
        if (tweenArguments.Contains("orienttopath") && (bool)tweenArguments["orienttopath"])
        {
            float lookAheadAmount = tweenArguments.Contains("lookahead") ? (float)tweenArguments["lookahead"] : DefaultLookAhead;
            float lookAheadEasedPercentage = ease(0f, 1f, Mathf.Min(1f, percentage + lookAheadAmount));
            tweenArguments["looktarget"] = Interp(pathPoints, Mathf.Clamp(lookAheadEasedPercentage, 0f, 1f));
        }
        LookUpdate();
    }

    // orienttopath: the object's forward axis turned towards the look target (looktime is taken as 0).
    void LookUpdate()
    {
        if (!tweenArguments.Contains("looktarget"))
            return;
        Vector3 forward = (Vector3)tweenArguments["looktarget"] - transform.position;
        if (forward.sqrMagnitude < 1e-10f)
            return;
        transform.rotation = LookRotation(forward.normalized, Vector3.up);
    }

    static Quaternion LookRotation(Vector3 z, Vector3 up)
    {
        Vector3 x = Vector3.Cross(up, z);
        if (x.sqrMagnitude < 1e-10f)
            x = Vector3.Cross(Vector3.back, z);
        x.Normalize();
        Vector3 y = Vector3.Cross(z, x);
        float m00 = x.x, m01 = y.x, m02 = z.x;
        float m10 = x.y, m11 = y.y, m12 = z.y;
        float m20 = x.z, m21 = y.z, m22 = z.z;
        float trace = m00 + m11 + m22;
        float s;
        if (trace > 0f)
        {
            s = Mathf.Sqrt(trace + 1f) * 2f;
            return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
        }
        if (m00 > m11 && m00 > m22)
        {
            s = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
            return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
        }
        if (m11 > m22)
        {
            s = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
            return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
        }
        s = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
        return new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
    }

    void GenerateScaleToTargets()
    {
        vector3s = new Vector3[3];
        vector3s[0] = vector3s[1] = transform.localScale;
        if (tweenArguments.Contains("scale"))
            vector3s[1] = (Vector3)tweenArguments["scale"];
        else
        {
            ReadAxes(ref vector3s[1]);
        }
        if (tweenArguments.Contains("speed"))
            time = Math.Abs(Vector3.Distance(vector3s[0], vector3s[1])) / (float)tweenArguments["speed"];
    }

    void ApplyScaleToTargets()
    {
        vector3s[2] = EaseVector(vector3s[0], vector3s[1]);
        transform.localScale = vector3s[2];
    }

    void GenerateRotateToTargets()
    {
        vector3s = new Vector3[3];
        vector3s[0] = vector3s[1] = isLocal ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles;
        ReadAxes(ref vector3s[1]);
        // the shortest way round
        vector3s[1] = new Vector3(Clerp(vector3s[0].x, vector3s[1].x, 1f), Clerp(vector3s[0].y, vector3s[1].y, 1f),
            Clerp(vector3s[0].z, vector3s[1].z, 1f));
        if (tweenArguments.Contains("speed"))
            time = Math.Abs(Vector3.Distance(vector3s[0], vector3s[1])) / (float)tweenArguments["speed"];
    }

    void ApplyRotateToTargets()
    {
        vector3s[2] = EaseVector(vector3s[0], vector3s[1]);
        if (isLocal)
            transform.localRotation = Quaternion.Euler(vector3s[2]);
        else
            transform.rotation = Quaternion.Euler(vector3s[2]);
    }

    // Amounts are in whole turns ("z", -1 = one turn clockwise).
    void GenerateRotateByTargets()
    {
        vector3s = new Vector3[4];
        vector3s[0] = vector3s[1] = transform.rotation.eulerAngles;
        if (tweenArguments.Contains("x"))
            vector3s[1].x += 360f * (float)tweenArguments["x"];
        if (tweenArguments.Contains("y"))
            vector3s[1].y += 360f * (float)tweenArguments["y"];
        if (tweenArguments.Contains("z"))
            vector3s[1].z += 360f * (float)tweenArguments["z"];
        vector3s[3] = vector3s[0];
        if (tweenArguments.Contains("speed"))
            time = Math.Abs(Vector3.Distance(vector3s[0], vector3s[1])) / (float)tweenArguments["speed"];
    }

    // Transform.Rotate(delta, Space.Self)
    void ApplyRotateAddTargets()
    {
        vector3s[2] = EaseVector(vector3s[0], vector3s[1]);
        transform.localRotation = transform.localRotation * Quaternion.Euler(vector3s[2] - vector3s[3]);
        vector3s[3] = vector3s[2];
    }

    static float Clerp(float start, float end, float value)
    {
        const float min = 0f, max = 360f;
        float half = Mathf.Abs((max - min) * 0.5f);
        if (end - start < -half)
            return start + (max - start + end) * value;
        if (end - start > half)
            return start - (max - end + start) * value;
        return start + (end - start) * value;
    }

    #endregion

    #region Paths (Catmull-Rom, as iTween)

    static Vector3[] PathControlPointGenerator(Vector3[] path)
    {
        Vector3[] points = new Vector3[path.Length + 2];
        Array.Copy(path, 0, points, 1, path.Length);
        return AddControlPoints(points);
    }

    // Fills the first and last entries as control points; a closed path gets a continuous spline.
    static Vector3[] AddControlPoints(Vector3[] points)
    {
        int n = points.Length;
        points[0] = points[1] + (points[1] - points[2]);
        points[n - 1] = points[n - 2] + (points[n - 2] - points[n - 3]);
        if (points[1] == points[n - 2])
        {
            points[0] = points[n - 3];
            points[n - 1] = points[2];
        }
        return points;
    }

    static Vector3 Interp(Vector3[] pts, float t)
    {
        int numSections = pts.Length - 3;
        int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;
        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];
        return .5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
            + (2f * a - 5f * b + 4f * c - d) * (u * u)
            + (-a + c) * u
            + 2f * b);
    }

    #endregion

    #region Easing (iTween's equations)

    static Func<float, float, float, float> EaseFunction(EaseType type)
    {
        switch (type)
        {
            case EaseType.easeInQuad: return EaseInQuad;
            case EaseType.easeInCubic: return EaseInCubic;
            case EaseType.easeOutCubic: return EaseOutCubic;
            case EaseType.easeInOutCubic: return EaseInOutCubic;
            case EaseType.easeInOutQuint: return EaseInOutQuint;
            case EaseType.easeInSine: return EaseInSine;
            case EaseType.easeInExpo: return EaseInExpo;
            case EaseType.easeOutExpo: return EaseOutExpo;
            case EaseType.easeInBack: return EaseInBack;
            case EaseType.easeOutBack: return EaseOutBack;
            default: return Linear;
        }
    }

    static float Linear(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, value);
    }

    static float EaseInQuad(float start, float end, float value)
    {
        end -= start;
        return end * value * value + start;
    }

    static float EaseInCubic(float start, float end, float value)
    {
        end -= start;
        return end * value * value * value + start;
    }

    static float EaseOutCubic(float start, float end, float value)
    {
        value--;
        end -= start;
        return end * (value * value * value + 1) + start;
    }

    static float EaseInOutCubic(float start, float end, float value)
    {
        value /= .5f;
        end -= start;
        if (value < 1)
            return end * 0.5f * value * value * value + start;
        value -= 2;
        return end * 0.5f * (value * value * value + 2) + start;
    }

    static float EaseInOutQuint(float start, float end, float value)
    {
        value /= .5f;
        end -= start;
        if (value < 1)
            return end * 0.5f * value * value * value * value * value + start;
        value -= 2;
        return end * 0.5f * (value * value * value * value * value + 2) + start;
    }

    static float EaseInSine(float start, float end, float value)
    {
        end -= start;
        return -end * Mathf.Cos(value * (Mathf.PI * 0.5f)) + end + start;
    }

    static float EaseInExpo(float start, float end, float value)
    {
        end -= start;
        return end * Mathf.Pow(2, 10 * (value - 1)) + start;
    }

    static float EaseOutExpo(float start, float end, float value)
    {
        end -= start;
        return end * (-Mathf.Pow(2, -10 * value) + 1) + start;
    }

    static float EaseInBack(float start, float end, float value)
    {
        end -= start;
        const float s = 1.70158f;
        return end * value * value * ((s + 1) * value - s) + start;
    }

    static float EaseOutBack(float start, float end, float value)
    {
        const float s = 1.70158f;
        end -= start;
        value = value - 1;
        return end * (value * value * ((s + 1) * value + s) + 1) + start;
    }

    #endregion
}
