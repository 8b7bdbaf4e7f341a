// Stand-in for the iTween tweening library: tweens finish at once. MoveTo puts the object at the
// position, ScaleFrom ends at the object's own scale, and "oncomplete" is sent to "oncompletetarget".
using System.Collections;
using UnityEngine;

public class iTween
{
    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) => target.transform.position = position;

    public static void ScaleFrom(GameObject target, Vector3 scale, float time) { }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        if (args["oncomplete"] is string method)
            ((args["oncompletetarget"] as GameObject) ?? target).SendMessage(method);
    }
}
