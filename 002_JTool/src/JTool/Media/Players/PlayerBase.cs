/*
 * An abstract media player that keeps a state machine in front of subclass hooks: NoMedia goes to
 * Stopped on Open, Stopped or Paused goes to Playing on Play, Playing goes to Paused on Pause,
 * Playing or Paused goes to Stopped on Stop, and Stopped or Error goes to NoMedia on Close. Each
 * public action checks State first, calls the matching Internal method, and calls ChangeState only
 * when that returns true, which raises StateChanged. Balance, Speed and Volume are clamped and
 * cached when the subclass accepts them, then pushed again on every Play. Length is fetched once
 * per opened file and cleared on Close.
 */
using System;


namespace JTool.Media.Players;


//    PlayerBase Class
// ~~~~~~~~~~~~~~~~~~~~~
public abstract class PlayerBase : IDisposable
{
    /// <summary>
    /// Arguments are hours, minutes, seconds and milliseconds; for 3723456 ms TimeToString gives 1,
    /// 2, 3 and 456, which prints as "1:02:03.456".
    /// </summary>
    private const string DEF_TIME_FMT = "{0:0}:{1:00}:{2:00}.{3:000}";


    /// <summary>
    /// A value of -1 means the length has not been fetched yet; Length fills it lazily and Close
    /// resets it so the next file is queried again.
    /// </summary>
    private int    _length = -1;
    /// <summary>
    /// These hold the last value the subclass accepted; Play pushes them again before starting.
    /// </summary>
    private float  _balance;
    private float  _speed = 1;
    private float  _volume = 1;


    /// <summary>
    /// Only ChangeState writes these two, so PreviousState is always the state held just before the
    /// latest real change.
    /// </summary>
    public PlayerState PreviousState { get; private set; } = PlayerState.NoMedia;
    public PlayerState State         { get; private set; } = PlayerState.NoMedia;


    #region 内部抽象方法
    /// <summary>
    /// Each hook returns true on success; the public methods leave State untouched when a hook
    /// returns false.
    /// </summary>
    protected abstract bool InternalOpen(string path);
    protected abstract bool InternalClose();
    protected abstract bool InternalPlay();
    protected abstract bool InternalStop();
    protected abstract bool InternalPause();
    public  abstract void   Dispose();


    /// <summary>
    /// LengthString and PositionString format these values as milliseconds, and the Position setter
    /// uses Length as the upper bound.
    /// </summary>
    protected abstract int GetLength();
    protected abstract int GetPosition();
    protected abstract bool SetBalance(float balance);
    protected abstract bool SetPosition(int pos);
    protected abstract bool SetSpeed(float speed);
    protected abstract bool SetVolume(float vol);


    #endregion
    #region 事件处理
    public event PlayerErrorHandler? Error;
    protected void OnError(ErrorEventArgs e)
        => Error?.Invoke(this, e);
    protected void OnError(int id, string message)
        => Error?.Invoke(this, new ErrorEventArgs(id, message));

    public event EventHandler? PlaybackCompleted;
    /// <summary>
    /// The state becomes Stopped before PlaybackCompleted fires, so StateChanged is raised first
    /// and handlers of PlaybackCompleted already see Stopped and can call Play.
    /// </summary>
    protected virtual void OnPlaybackCompleted(EventArgs e)
    {
        ChangeState(PlayerState.Stopped);
        PlaybackCompleted?.Invoke(this, e);
    }

    public event PlayerStateChangedHandler? StateChanged;
    protected virtual void OnStateChanged(StateChangedEventArgs e)
        => StateChanged?.Invoke(this, e);
    protected virtual void OnStateChanged(PlayerState last, PlayerState state)
        => StateChanged?.Invoke(this, new StateChangedEventArgs(last, state));


    #endregion
    #region 基本属性
    public float Balance
    {
        get
        {
            return _balance;
        }
        set
        {
            // Out-of-range input is clamped, not rejected; for example 1.5 becomes 1. The field
            // changes only when the subclass accepts the value.
            value = Math.Clamp(value, -1, 1);

            if (SetBalance(value))
            {
                _balance = value;
            }
        }
    }


    public int Length
    {
        get
        {
            // If GetLength returns a negative value, nothing is cached and the next read asks the
            // subclass again.
            if (_length < 0)
            {
                _length = GetLength();
            }

            return _length;
        }
    }
    public string LengthString
    {
        get
        {
            return TimeToString(Length);
        }
    }


    public int Position
    {
        get
        {
            return GetPosition();
        }
        set
        {
            // Math.Max keeps the upper bound at 0 while Length is still negative, because
            // Math.Clamp throws ArgumentException when its minimum is greater than its maximum.
            value = Math.Clamp(value, 0, Math.Max(Length, 0));

            // When Paused or Stopped, the position moves without playback starting. The result of
            // SetPosition is not cached.
            if (SetPosition(value) && State == PlayerState.Playing)
            {
                InternalPlay(); // 改变位置(SetPosition)会导致暂停，此处恢复播放。
            }
        }
    }
    public string PositionString
    {
        get => TimeToString(GetPosition());
    }


    public float Speed
    {
        get
        {
            return _speed;
        }
        set
        {
            // The speed is limited to 0.1 through 2; for example 3 becomes 2.
            value = Math.Clamp(value, 0.1f, 2);

            if (SetSpeed(value))
            {
                _speed = value;
            }
        }
    }


    public float Volume
    {
        get
        {
            return _volume;
        }
        set
        {
            value = Math.Clamp(value, 0, 1);

            if (SetVolume(value))
            {
                _volume = value;
            }
        }
    }
    #endregion


    public string? Path { get; protected set; }
    /// <summary>
    /// Assigning null restores the default format. A custom format receives the same four arguments
    /// in the same order, so any placeholder above {3} makes string.Format throw FormatException.
    /// </summary>
    public string TimeFormat
    {
        get
        {
            return _timeFormat;
        }
        set
        {
            _timeFormat = value ?? DEF_TIME_FMT;
        }
    }


    #region 方法
    public bool Open(string file)
    {
        // Open works only from NoMedia, so a loaded file must be closed before a different one is
        // opened.
        if (State is not PlayerState.NoMedia || string.IsNullOrEmpty(file))
        {
            return false;
        }

        if (InternalOpen(file))
        {
            Path = file;
            ChangeState(PlayerState.Stopped);
            return true;
        }

        return false;
    }


    public bool Close()
    {
        // A file that is playing or paused is stopped first so it can be closed in one call; if
        // Stop fails, the state check below returns false.
        if (State is PlayerState.Playing or PlayerState.Paused)
        {
            Stop();
        }
        
        if (State is not (PlayerState.Stopped or PlayerState.Error))
        {
            return false;
        }

        if (InternalClose())
        {
            _length = -1;
            ChangeState(PlayerState.NoMedia);
            return true;
        }

        return false;
    }


    public bool Play()
    {
        if (State is not (PlayerState.Stopped or PlayerState.Paused))
        {
            return false;
        }

        // The cached settings are pushed again so a newly opened or resumed stream uses the last
        // accepted values; their results are ignored.
        SetBalance(_balance);
        SetSpeed(_speed);
        SetVolume(_volume);

        if (InternalPlay())
        {
            ChangeState(PlayerState.Playing);
            return true;
        }

        return false;
    }


    public bool Stop()
    {
        if (State is not (PlayerState.Playing or PlayerState.Paused))
        {
            return false;
        }
        
        if (InternalStop())
        {
            // The stream is rewound after stopping so the next Play starts from the beginning; the
            // result of SetPosition is ignored.
            SetPosition(0);
            ChangeState(PlayerState.Stopped);
            return true;
        }

        return false;
    }


    public bool Pause()
    {
        if (State is not PlayerState.Playing)
        {
            return false;
        }

        if (InternalPause())
        {
            ChangeState(PlayerState.Paused);
            return true;
        }

        return false;
    }
    #endregion


    protected void ChangeState(PlayerState state)
    {
        // Setting the current state again is a no-op, so no duplicate StateChanged event is
        // raised.
        if (state == State)
        {
            return;
        }

        PreviousState = State;
        State         = state;
        OnStateChanged(new StateChangedEventArgs(PreviousState, State));
    }


    #region 工具方法
    private string _timeFormat = DEF_TIME_FMT;
    /// <summary>
    /// The value is split by integer division, and hours do not wrap, so 90000000 ms shows 25
    /// hours.
    /// </summary>
    private string TimeToString(int ms)
        => string.Format(_timeFormat,
                         ms / 3600000,
                         ms / 60000 % 60,
                         ms / 1000 % 60,
                         ms % 1000);
    #endregion
}
