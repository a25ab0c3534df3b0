// Stand-in for PUN's PhotonView, PhotonTargets and [PunRPC]: RPCs between this client and the simulated ones.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets
{
    All,
    Others
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class PhotonView : MonoBehaviour
{
    static List<PhotonView> views = new List<PhotonView>();

    void Awake()
    {
        views.Add(this);
    }

    void OnDestroy()
    {
        views.Remove(this);
    }

    /// <summary>
    /// Nothing is sent outside a room. In a room the call goes on PhotonCloud.sent for the other
    /// clients; All also runs it here at once.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom)
        {
            return;
        }
        bool isLocal = target == PhotonTargets.All;
        PhotonCloud.sent.Add(new PhotonCloud.SentRPC() { method = methodName, args = parameters });
        if (isLocal)
        {
            invoke(methodName, parameters);
        }
    }

    void invoke(string methodName, object[] parameters)
    {
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (m.Name == methodName && m.IsDefined(typeof(PunRPC), true))
                {
                    m.Invoke(mb, parameters);
                }
            }
        }
    }

    internal static void receive(string methodName, object[] parameters)
    {
        views.RemoveAll(v => !v);
        foreach (PhotonView view in views.ToArray())
        {
            view.invoke(methodName, parameters);
        }
    }
}
