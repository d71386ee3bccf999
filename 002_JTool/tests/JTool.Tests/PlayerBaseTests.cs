/*
 * Tests drive PlayerBase through a subclass whose internal calls always succeed. They check which
 * state moves Open, Play, Pause, Stop and Close accept, the StateChanged, Error and
 * PlaybackCompleted events, clamping of settings, and caching and formatting of the length.
 */
using JTool.Media.Players;

namespace JTool.Tests;

public class PlayerBaseTests
{
    // A caller's player: every internal call succeeds, the media is 1:02:03.004 long.
    private class Player : PlayerBase
    {
        /// <summary>
        /// Counts GetLength calls, so the caching test can see when the base class asks for the
        /// length again.
        /// </summary>
        public int LengthCalls;
        /// <summary>
        /// Written by SetPosition, so the clamped value from the Position setter can be read back.
        /// </summary>
        public int Pos;

        protected override bool InternalOpen(string path) => true;
        protected override bool InternalClose() => true;
        protected override bool InternalPlay() => true;
        protected override bool InternalStop() => true;
        protected override bool InternalPause() => true;
        public override void Dispose() { }

        protected override int GetLength()
        {
            LengthCalls++;
            return 3723004;
        }

        protected override int GetPosition() => Pos;
        protected override bool SetBalance(float balance) => true;
        protected override bool SetPosition(int pos)
        {
            Pos = pos;
            return true;
        }

        protected override bool SetSpeed(float speed) => true;
        protected override bool SetVolume(float vol) => true;

        /// <summary>
        /// These expose the protected event raisers so that tests can trigger completion and
        /// errors.
        /// </summary>
        public void Complete() => OnPlaybackCompleted(EventArgs.Empty);
        public void Fail() => OnError(7, "broken");
    }

    [Fact]
    public void State_MovesOnlyAlongAllowedMoves()
    {
        var p = new Player();
        List<string> changes = [];
        p.StateChanged += (_, e) => changes.Add($"{e.LastState}>{e.State}");

        // Without media, Play and Close fail. An empty path fails Open, and opening again while
        // media is loaded fails too.
        Assert.False(p.Play());
        Assert.False(p.Close());
        Assert.False(p.Open(""));
        Assert.True(p.Open("a.mp3"));
        Assert.Equal("a.mp3", p.Path);
        Assert.False(p.Open("b.mp3"));
        Assert.False(p.Pause());
        Assert.False(p.Stop());
        Assert.True(p.Play());
        // Asking for the current state again (Play while playing, Pause while paused) is refused
        // and records no change. Pause and Stop fail from Stopped.
        Assert.False(p.Play());
        Assert.True(p.Pause());
        Assert.False(p.Pause());
        Assert.True(p.Play());
        Assert.True(p.Pause());
        Assert.True(p.Stop());
        Assert.True(p.Play());
        // Close from Playing goes through Stopped first and records two changes, so PreviousState
        // ends as Stopped.
        Assert.True(p.Close());
        Assert.Equal(PlayerState.NoMedia, p.State);
        Assert.Equal(PlayerState.Stopped, p.PreviousState);

        Assert.Equal(["NoMedia>Stopped", "Stopped>Playing", "Playing>Paused", "Paused>Playing", "Playing>Paused",
            "Paused>Stopped", "Stopped>Playing", "Playing>Stopped", "Stopped>NoMedia"], changes);
    }

    [Fact]
    public void Events_Error_And_PlaybackCompleted()
    {
        var p = new Player();
        ErrorEventArgs? error = null;
        var completed = 0;
        p.Error += (_, e) => error = e;
        p.PlaybackCompleted += (_, _) => completed++;

        p.Open("a.mp3");
        p.Play();
        // Completion sets the state to Stopped and fires PlaybackCompleted once. OnError passes
        // its id and message through to the handler.
        p.Complete();
        p.Fail();

        Assert.Equal(1, completed);
        Assert.Equal(PlayerState.Stopped, p.State);
        Assert.Equal((7, "broken"), (error!.Id, error.Message));
    }

    [Fact]
    public void Settings_AreClamped()
    {
        var p = new Player();
        p.Open("a.mp3");

        p.Volume = 1.5f;
        p.Balance = -3;
        p.Speed = 5;
        p.Position = 9999999;
        // Volume is clamped to 0..1, Balance to -1..1, Speed to 0.1..2 and Position to 0..Length
        // (3723004 ms).
        Assert.Equal((1f, -1f, 2f, 3723004), (p.Volume, p.Balance, p.Speed, p.Position));

        p.Volume = -1;
        p.Balance = 3;
        p.Speed = 0;
        p.Position = -5;
        Assert.Equal((0f, 1f, 0.1f, 0), (p.Volume, p.Balance, p.Speed, p.Position));
    }

    [Fact]
    public void Length_IsCachedUntilClose_AndFormatted()
    {
        var p = new Player();
        p.Open("a.mp3");

        Assert.Equal("1:02:03.004", p.LengthString);
        Assert.Equal(3723004, p.Length);
        // Reading LengthString and Length together calls GetLength only once. After Close and a
        // new Open, the length is asked for again.
        Assert.Equal(1, p.LengthCalls);
        p.Close();
        p.Open("b.mp3");
        Assert.Equal(3723004, p.Length);
        Assert.Equal(2, p.LengthCalls);

        p.Position = 62005;
        // Placeholders {1}, {2} and {3} take minutes, seconds and milliseconds, so 62005 ms gives
        // "1m2s5". Setting the format to null brings back the default h:mm:ss.fff shape.
        p.TimeFormat = "{1}m{2}s{3}";
        Assert.Equal("1m2s5", p.PositionString);
        p.TimeFormat = null!;
        Assert.Equal("0:01:02.005", p.PositionString);
    }
}
