using System.Collections.Generic;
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
    /// These values only name the networking modes; nothing in this project selects between them.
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

    /// <summary>
    /// The client singleton on a scene object: the local VoicebroPlayer hands it its username,
    /// uuid and world position, and adds itself to PlayerTracker.
    /// </summary>
    public class VoicebroClient : MonoBehaviour
    {
        public static VoicebroClient instance = null;

        public string username = "";
        public string uuid = "";
        public Vector3 myWorldPosition;
        public List<PlayerTrackerEntry> PlayerTracker = new List<PlayerTrackerEntry>();

        void Awake()
        {
            instance = this;
        }
    }

    /// <summary>
    /// One player known to the client, as VoicebroPlayer adds it.
    /// </summary>
    public class PlayerTrackerEntry
    {
        public string username;
        public string uuid;
        public float volume;
        public GameObject gameObject;
        public AudioSource audioSource;
        public Vector3 position;
        public float time;

        public PlayerTrackerEntry(string username, string uuid, float volume, GameObject gameObject, AudioSource audioSource, Vector3 position, float time)
        {
            this.username = username;
            this.uuid = uuid;
            this.volume = volume;
            this.gameObject = gameObject;
            this.audioSource = audioSource;
            this.position = position;
            this.time = time;
        }
    }
} //namespace Voicebro
