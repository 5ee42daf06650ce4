// Stand-in for PUN's PhotonView: a networked object's id and owner; its RPCs run the [PunRPC] methods of this machine's components.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// PUN's PhotonView also has observed components, a synchronization mode and an interest group,
/// none of which exist in this stub, and the owner is looked up only among the current room's
/// players.
/// </summary>
public class PhotonView : MonoBehaviour
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public int ownerId;

    public int viewID { get; set; }

    public object[] instantiationData { get; internal set; }

    public PhotonPlayer owner
    {
        get { return PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ownerId); }
    }

    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient); }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, null, parameters);
    }

    /// <summary>
    /// A remote targetPlayer's RPC runs nowhere here, since that player has no client of its own,
    /// while PUN sends it through the server to that player.
    /// </summary>
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == null)
            Debug.LogError("RPC \"" + methodName + "\" can't be sent to a null PhotonPlayer.");
        else
            PhotonNetwork.RPC(this, methodName, PhotonTargets.All, targetPlayer, parameters);
    }

    internal void ExecuteRpc(string methodName, object[] args, PhotonMessageInfo info)
    {
        bool named = false, ran = false;
        foreach (var behaviour in GetComponents<MonoBehaviour>())
        {
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            {
                var methods = type.GetMethods(Flags).Where(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), true)).ToArray();
                named |= methods.Length > 0;
                var call = methods.Select(m => new { m, arguments = Arguments(m.GetParameters(), args, info) }).FirstOrDefault(c => c.arguments != null);
                if (call == null)
                    continue;
                ran = true;
                try
                {
                    call.m.Invoke(behaviour, call.arguments);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                break;
            }
        }
        if (!named)
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute!");
        else if (!ran)
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
    }

    static object[] Arguments(ParameterInfo[] parameters, object[] args, PhotonMessageInfo info)
    {
        if (Fits(parameters, args))
            return args;
        if (parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo) && Fits(parameters.Take(args.Length).ToArray(), args))
            return args.Concat(new object[] { info }).ToArray();
        if (parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(args))
            return new object[] { args };
        return null;
    }

    static bool Fits(ParameterInfo[] parameters, object[] args)
    {
        if (parameters.Length != args.Length)
            return false;
        for (int i = 0; i < args.Length; i++)
        {
            var type = parameters[i].ParameterType;
            if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i]) && !(type.IsEnum && Enum.GetUnderlyingType(type) == args[i].GetType()))
                return false;
        }
        return true;
    }
}
