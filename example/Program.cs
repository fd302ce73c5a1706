// The start: plays the engine's part for a client object, a local player whose clip of the given
// peak is playing, and a remote player, then prints what the players and the client show.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Voicebro;

// Both a username and a peak are needed; with fewer arguments the program prints the usage line
// and exits with code 1.
if (args.Length < 2)
{
    Console.WriteLine("usage: dotnet run --project example -- USERNAME PEAK");
    return 1;
}

// The client object is made first and is reached later only through VoicebroClient.instance, as
// the tests also do.
new GameObject("VoicebroClient").AddComponent<VoicebroClient>();

VoicebroPlayer local = Player("LocalPlayer", new Vector3(1f, 2f, 3f), args[0]);
local.isLocalVoiceActor = true;
local.VoiceMeter_Left = new GameObject("VoiceMeter_Left").AddComponent<Text>();
local.VoiceMeter_Right = new GameObject("VoiceMeter_Right").AddComponent<Text>();
// Only the first three of the clip's 256 samples are set and the rest stay zero; for a peak of
// 0.01 they are 0.005, -0.01 and 0.0025, so the loudest magnitude is 0.01.
AudioClip clip = AudioClip.Create("voice", 256, 1, 16000, false);
// Parsing with the invariant culture reads "0.01" the same way on machines whose locale uses a
// decimal comma.
float peak = float.Parse(args[1], CultureInfo.InvariantCulture);
clip.SetData(new[] { peak / 2, -peak, peak / 4 }, 0);
AudioSource source = local.GetComponent<AudioSource>();
source.clip = clip;
// Play puts timeSamples back to 0, so the volume is read from the start of the clip, where the
// three samples were written.
source.Play();

VoicebroPlayer remote = Player("RemotePlayer", new Vector3(-4f, 0f, 2f), "remote");

// Ten frames of 0.1 s take Time.time to about one second, so work begun in Start and resumed by
// coroutines in later frames has run before anything is printed.
for (int frame = 0; frame < 10; frame++) Engine.Frame(0.1f);

Print("local label", local.UserLabel);
Print("remote label", remote.UserLabel);
Console.WriteLine($"meters: {local.VoiceMeter_Left.text} {local.VoiceMeter_Right.text}");
foreach (PlayerTrackerEntry entry in VoicebroClient.instance.PlayerTracker)
    Console.WriteLine($"tracker entry: {entry.username} {entry.uuid} at {entry.position} ({entry.gameObject.name}, t={entry.time:0.0})");
Console.WriteLine($"client: username={VoicebroClient.instance.username} uuid={VoicebroClient.instance.uuid} position={VoicebroClient.instance.myWorldPosition}");
return 0;

// The position is set before AddComponent so it is already in place when the engine sends Awake
// during that call.
static VoicebroPlayer Player(string name, Vector3 position, string username)
{
    GameObject gameObject = new GameObject(name);
    gameObject.transform.position = position;
    VoicebroPlayer player = gameObject.AddComponent<VoicebroPlayer>();
    player.username = username;
    player.UserLabel = new GameObject(name + "Label").AddComponent<Text>();
    return player;
}

static void Print(string what, Text label) =>
    Console.WriteLine($"{what} (colour {label.color.r}, {label.color.g}, {label.color.b}):\n{label.text}");
