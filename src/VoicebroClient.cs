using UnityEngine;

using System.Net.Sockets;


using Debug = UnityEngine.Debug;
using System.Security.Cryptography;

namespace Voicebro
{
    /// <summary>
    /// The encoding names only list the available formats, and this file attaches no behaviour to
    /// them.
    /// </summary>
    public enum AudioEncodingType //Can be PCM, ADPCM, uLaw, etc
    {
        UncompressedPCM,
        MuLaw,
        ADPCM
    }

    /// <summary>
    /// These values only name the networking modes; no selection logic is shown here.
    /// </summary>
    public enum StreamlinedNetworkingMode
    {
        Standalone,
        Netcode,
        NetcodePlus,
        Mirror,
        Fusion,
        PUN2,
        Custom
    }
} //namespace Voicebro
