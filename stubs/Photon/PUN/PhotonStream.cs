// Stand-in for PUN's PhotonStream: the values OnPhotonSerializeView writes, in order.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
    readonly List<object> data = new List<object>();
    int readIndex;

    internal PhotonStream(bool write)
    {
        isWriting = write;
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj)
    {
        if (isWriting)
            data.Add(obj);
        else
            Debug.LogError("Error: you cannot write/send to this stream that you are reading!");
    }

    /// <summary>
    /// A reading stream never receives data in this stub, so ReceiveNext returns null, while PUN's
    /// reading stream holds the values sent by the owner.
    /// </summary>
    public object ReceiveNext()
    {
        if (!isWriting)
            return readIndex < data.Count ? data[readIndex++] : null;
        Debug.LogError("Error: you cannot read this stream that you are writing!");
        return null;
    }
}
