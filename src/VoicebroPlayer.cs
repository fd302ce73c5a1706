using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace Voicebro
{
    [RequireComponent(typeof(AudioSource))]
    public class VoicebroPlayer : MonoBehaviour
    {
        [Tooltip("This value needs to be set to true before the script is enabled/activated/started on the local player prefab at runtime, and disabled on the spawnable player prefab itself")]
        public bool isLocalVoiceActor = false; /* This is used to determine if this instance of VoicebroPlayer is owned by the local user that is running this program. Some other functions of this and other scripts may depend on this flag so please be sure to set it before the VoicebroPlayer script is started or enabled! */

        [Tooltip("For visual debug purposes only, do not change at runtime;  To change the local users name at runtime, please set it via VoicebroClient.instance.username via your other scripts")]
        public string username = "";

        public string uuid
        {
            get; set;
        } = ""; //Auto-generated UUID for the local user

        [Tooltip("Slot in a Text component if you want to show usernames of each player serialized thru VoiceBro")]
        public Text UserLabel = null;
        [Tooltip("Slot in a Text component if you want to use them for displaying voice level meters of each player (left)")]
        public Text VoiceMeter_Left = null;
        [Tooltip("Slot in a Text component if you want to use them for displaying voice level meters of each player (right)")]
        public Text VoiceMeter_Right = null; 


        private AudioSource audioSource;

        const int MeterLength=4;
        float interval=0.25f; //Used for Update() feedback throttle limiting (we don't need to have visual feedback update that often)
        float elapsedTime = 0f; //Used for Update() feedback throttle limiting 

        void Start()
        {
            // RequireComponent makes sure the AudioSource exists, and the voice meters rely on it.
            audioSource = GetComponent<AudioSource>();
            StartCoroutine(DelayedStart());
        }

        //This is required so that positional (local UUID of VoicebroUser / transform.position) values have time to get initialized before VoicebroClient.instance.PlayerTracker.Add() is called:
        private IEnumerator DelayedStart()
        {
            // Waiting zero seconds still yields until the next frame, so other scripts have
            // finished Start before the position and id are read.
            yield return new WaitForSeconds(0f);

            //Add the local user to the VoicebroClient.instance.PlayerTracker list:
            if (isLocalVoiceActor == true)
            {
                VoicebroClient.instance.myWorldPosition = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
                // A fresh id is made on every start, so a respawned local player gets a different
                // uuid from the one it had before.
                uuid = Guid.NewGuid().ToString();
                VoicebroClient.instance.uuid = uuid;
                VoicebroClient.instance.username = username.ToString();
                // The local user is added to the tracker only once, here. Update refreshes the
                // client fields but never touches the tracker.
                VoicebroClient.instance.PlayerTracker.Add(new PlayerTrackerEntry(username.ToString(), VoicebroClient.instance.uuid, 0f, gameObject, null, gameObject.transform.position, Time.time));
            }
        }

        void Update() //Do not do anything realtime expensive in Update() always use the "elapsedTime >= interval" logic like here to throttle it instead..
        {
            elapsedTime += Time.deltaTime; //Used for Update() feedback throttle limiting
            
            if (elapsedTime >= interval) //Throttled to once every 0.25 sec:
            { 
                //Set to visible if we are the local user:
                if (isLocalVoiceActor == true)
                {   //must match the code in "DelayedStart()", too:
                    // The position is pushed again on every throttled tick, so it follows the player;
                    // the username is read back, so a rename set on the client sticks.
                    VoicebroClient.instance.myWorldPosition = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
                    username = VoicebroClient.instance.username.ToString();
                    VoicebroClient.instance.uuid = uuid.ToString();

                    //Set Username Label string:
                    if (UserLabel != null) UserLabel.color = new UnityEngine.Color(1,1,1);
                    if (UserLabel != null) UserLabel.text=(uuid+"\n("+username+")");
                }
                else //Ghost the player prefab UserLabel text if we are not the local user:
                {
                    // Remote players get a grey label, while the local player keeps a white one.
                    if (UserLabel != null) UserLabel.color = new UnityEngine.Color(0.4f,0.4f,0.4f);
                    if (UserLabel != null) UserLabel.text=(uuid+"\n("+username+")");
                }

                //Set Voice Meters:
                if (audioSource.isPlaying)
                { 
                    // GetAudioVolume returns a peak sample magnitude, so this scales it up before
                    // the meter maths. A peak of 0.01 gives 100, and 100*4/100 rounds to 4 bars.
                    float audioVolume = GetAudioVolume(audioSource) * 10000;
                    
                    int clampedAudioVolume_Left;
                    int clampedAudioVolume_Right;
                    
                    // The result is clamped to 0..MeterLength bars, so any peak of about 0.01 or
                    // more fills the meter and a silent clip shows no bars.
                    clampedAudioVolume_Left = Mathf.Clamp(Mathf.RoundToInt(audioVolume*MeterLength/100),0,MeterLength);
                    // The right meter uses the same mono peak as the left, so both sides always
                    // show the same number of bars.
                    clampedAudioVolume_Right = Mathf.Clamp(Mathf.RoundToInt(audioVolume*MeterLength/100),0,MeterLength);
                    string audioVolumeStr_Left = new string('(', clampedAudioVolume_Left);
                    string audioVolumeStr_Right = new string(')', clampedAudioVolume_Right);

                    if (VoiceMeter_Left != null) VoiceMeter_Left.text = audioVolumeStr_Left;
                    if (VoiceMeter_Right != null) VoiceMeter_Right.text = audioVolumeStr_Right;
                }

                // The timer is reset to zero rather than reduced by the interval, so any time past
                // the interval is dropped.
                elapsedTime = 0f; //Used for Update() feedback throttle limiting 
            } //  if (elapsedTime >= interval) [Feedback Throttle Limiter]
        }

        public float GetAudioVolume(AudioSource audioSource)
        {
            // A stopped source reports zero, so the buffer is never allocated or read for it.
            if (!audioSource.isPlaying) return 0f;

            // Create an array to hold the audio samples
            float[] samples = new float[256];
            float maxVolume = 0f;

            // Get the audio samples from the AudioSource's AudioClip
            audioSource.clip.GetData(samples, audioSource.timeSamples);

            // Find the maximum volume in the samples
            for (int i = 0; i < samples.Length; i++)
            {
                // The absolute value is taken so that negative half-waves count as loudness too.
                float volumeSample = Mathf.Abs(samples[i]);
                if (volumeSample > maxVolume)
                {
                    maxVolume = volumeSample;
                }
            }

            return maxVolume;
        }
    }
} //namespace Voicebro
