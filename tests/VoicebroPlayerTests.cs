/*
 * Checks VoicebroPlayer and VoicebroClient by driving the stub engine: each test builds players on
 * new GameObjects, advances the clock in frames of 0.1 s, then reads the client's tracker and
 * fields, a player's label or meter texts, or GetAudioVolume. Start runs in a player's first frame
 * and a coroutine resumes no sooner than the frame after it was stepped, so the frame counts here
 * mark the first frame in which each effect can be seen. Audio tests set samples and timeSamples
 * by hand, since the stub never advances a playing source.
 */
using UnityEngine;
using UnityEngine.UI;
using Voicebro;
using Xunit;

// One class, so that the tests share the engine's scene one at a time.
public class VoicebroPlayerTests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so this reset and a new client give each test an
    /// empty scene with the clock at zero.
    /// </summary>
    public VoicebroPlayerTests()
    {
        Engine.Reset();
        new GameObject("VoicebroClient").AddComponent<VoicebroClient>();
    }

    static VoicebroPlayer Player(bool local, string username, Vector3 position = default)
    {
        GameObject gameObject = new GameObject(username);
        gameObject.transform.position = position;
        VoicebroPlayer player = gameObject.AddComponent<VoicebroPlayer>();
        player.isLocalVoiceActor = local;
        player.username = username;
        return player;
    }

    /// <summary>
    /// Writes the samples into a silent 1024-sample mono clip starting at offset; Play resets
    /// timeSamples to 0, so a test that needs another read position must set it afterwards, as the
    /// last test does.
    /// </summary>
    static AudioSource Play(VoicebroPlayer player, int offset, params float[] samples)
    {
        AudioClip clip = AudioClip.Create("voice", 1024, 1, 16000, false);
        clip.SetData(samples, offset);
        AudioSource source = player.GetComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        return source;
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame(0.1f);
    }

    [Fact]
    public void LocalPlayerRegistersOnceOneFrameAfterStart()
    {
        VoicebroPlayer player = Player(true, "alice", new Vector3(1f, 2f, 3f));
        VoicebroClient client = VoicebroClient.instance;

        // Frame one runs Start; the entry appears only on frame two, when Time.time is 0.2 after
        // two 0.1 s frames.
        Frames(1);
        Assert.Empty(client.PlayerTracker);

        Frames(1);
        PlayerTrackerEntry entry = Assert.Single(client.PlayerTracker);
        Assert.Equal(("alice", player.uuid, 0f, player.gameObject, null, new Vector3(1f, 2f, 3f), Time.time),
            (entry.username, entry.uuid, entry.volume, entry.gameObject, entry.audioSource, entry.position, entry.time));
        Assert.True(System.Guid.TryParse(player.uuid, out _));
        Assert.Equal(player.uuid, client.uuid);
        Assert.Equal(new Vector3(1f, 2f, 3f), client.myWorldPosition);

        // No label slotted in: the player runs on, and the tracker keeps its one entry.
        Frames(5);
        Assert.Single(client.PlayerTracker);
    }

    [Fact]
    public void LocalPlayerRefreshesClientAndWhiteLabelEveryQuarterSecond()
    {
        VoicebroPlayer player = Player(true, "alice");
        player.UserLabel = new GameObject("label").AddComponent<Text>();
        VoicebroClient client = VoicebroClient.instance;

        // After two frames, at 0.2 s, the label is still empty though the client already has the
        // username; after the third, at 0.3 s, the label is filled.
        Frames(2);
        Assert.Equal("", player.UserLabel.text);
        Assert.Equal("alice", client.username);

        Frames(1);
        Assert.Equal(player.uuid + "\n(alice)", player.UserLabel.text);
        Assert.Equal(new Color(1f, 1f, 1f), player.UserLabel.color);

        client.username = "carol";
        player.gameObject.transform.position = new Vector3(5f, 0f, -1f);
        // Three more frames bring the clock to 0.6 s, by which time both the label and the client
        // show the new name and position.
        Frames(3);
        Assert.Equal(player.uuid + "\n(carol)", player.UserLabel.text);
        Assert.Equal(("carol", player.uuid, new Vector3(5f, 0f, -1f)), (client.username, client.uuid, client.myWorldPosition));
    }

    [Fact]
    public void RemotePlayerIsNotRegisteredAndHasGreyLabel()
    {
        VoicebroPlayer player = Player(false, "bob", new Vector3(1f, 2f, 3f));
        player.UserLabel = new GameObject("label").AddComponent<Text>();

        Frames(3);
        Assert.Empty(VoicebroClient.instance.PlayerTracker);
        Assert.Equal(("", "", default(Vector3)), (VoicebroClient.instance.username, VoicebroClient.instance.uuid, VoicebroClient.instance.myWorldPosition));
        // Nothing stands before the newline, where a local player's label shows its uuid.
        Assert.Equal("\n(bob)", player.UserLabel.text);
        Assert.Equal(new Color(0.4f, 0.4f, 0.4f), player.UserLabel.color);
    }

    [Theory]
    [InlineData(0.01f, 4)]
    [InlineData(0.005f, 2)]
    [InlineData(1f, 4)]
    [InlineData(0f, 0)]
    public void MetersShowBarsForThePeakWhilePlaying(float peak, int bars)
    {
        VoicebroPlayer player = Player(false, "bob");
        player.VoiceMeter_Left = new GameObject("left").AddComponent<Text>();
        player.VoiceMeter_Right = new GameObject("right").AddComponent<Text>();
        // The peak is the magnitude of -peak; the table shows the bars top out at four, since 0.01
        // and 1 both give four, while 0.005 gives two and silence none.
        Play(player, 0, peak / 2, -peak);

        Frames(3);
        Assert.Equal(new string('(', bars), player.VoiceMeter_Left.text);
        Assert.Equal(new string(')', bars), player.VoiceMeter_Right.text);
    }

    [Fact]
    public void StoppedSourceReadsZeroAndLeavesTheMeters()
    {
        VoicebroPlayer player = Player(false, "bob");
        player.VoiceMeter_Left = new GameObject("left").AddComponent<Text>();
        AudioSource source = Play(player, 0, 0.01f);
        Frames(3);

        source.Stop();
        // Once stopped the volume reads as 0, yet three more frames leave the meter at its last
        // four bars rather than emptying it.
        Assert.Equal(0f, player.GetAudioVolume(source));
        Frames(3);
        Assert.Equal("((((", player.VoiceMeter_Left.text);
    }

    [Fact]
    public void PeakIsTheLargestMagnitudeOf256SamplesAtTimeSamples()
    {
        VoicebroPlayer player = Player(false, "bob");
        // In the 1024-sample clip, 0.9, 0.2, -0.7 and 0.1 land at indices 255 to 258; reading 256
        // samples from timeSamples 256 covers 256 to 511, so 0.9 is left out and the peak is 0.7.
        AudioSource source = Play(player, 255, 0.9f, 0.2f, -0.7f, 0.1f);
        source.timeSamples = 256;
        Assert.Equal(0.7f, player.GetAudioVolume(source));

        // Index 512 lies just past that window and leaves the peak at 0.7, while -0.75 at 511, the
        // window's last index, raises it to 0.75.
        source.clip.SetData(new[] { 0.8f }, 512);
        Assert.Equal(0.7f, player.GetAudioVolume(source));
        source.clip.SetData(new[] { -0.75f }, 511);
        Assert.Equal(0.75f, player.GetAudioVolume(source));
    }
}
