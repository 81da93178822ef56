/*
 * Collects every non-empty message Unity reports through Application.logMessageReceived into a
 * shared, size-limited static list and draws it on screen with IMGUI. Only one instance stays
 * alive: Awake destroys any later copy, subscribes the handler and keeps the object across scene
 * loads, and OnDestroy unsubscribes only when the object being destroyed is the registered
 * instance. Each message gets a category by searching its text for enum names, is flattened to a
 * single line and is timestamped. OnGUI draws a column of control buttons first and then the
 * newest matching entries inside areaRect.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

public class DebugLogRenderer : MonoBehaviour
{
    /// <summary>
    /// The order of these members matters: Max must stay last because its value serves as the count
    /// when matching text and when cycling the filter, and All and None are never assigned from
    /// message text.
    /// </summary>
    public enum LogCategory
    {
        All,
        None,
        SOLTEDOR,
        Max,
    }

    /// <summary>
    /// One captured message; its text already has line breaks replaced by spaces, so each entry
    /// fills exactly one label row.
    /// </summary>
    public struct LogData
    {
        public string _i_logText;

        public string _i_stackTrace;

        public LogType _i_type;

        public DateTime _time;

        public LogCategory _logCategory;
    }

    public FontStyle fontStyle;

    /// <summary>
    /// _colorIndex indexes this array, and the Color button wraps it back to 0 at Length.
    /// </summary>
    private static readonly Color[] COLOR_LIST = { Color.magenta, Color.blue, Color.green, Color.yellow, Color.cyan, Color.red, Color.black, Color.white };

    private static DebugLogRenderer instance = null;

    /// <summary>
    /// Static, so the entries outlive the instance, and Log appends to it only while an instance
    /// exists.
    /// </summary>
    private static List<LogData> _logMsg = new List<LogData>();

    private int _colorIndex = 0;

    private bool _isShow = false;

    /// <summary>
    /// Current filter; because it starts at None, only messages that matched no category name are
    /// shown until the filter button is pressed.
    /// </summary>
    private LogCategory _logCategoty = LogCategory.None;

    /// <summary>
    /// Both components are fractions of Screen.height, so buttons keep their shape on any
    /// resolution; on a 1080-pixel-high screen a button is 162 by 54 pixels with 21.6 pixels of
    /// spacing.
    /// </summary>
    private static readonly Vector2 BUTTON_SIZE = new Vector2( 0.15f, 0.05f );

    private static readonly float BUTTON_SPACE = 0.02f;

    /// <summary>
    /// Number of entries the view is scrolled back from the newest; 0 shows the most recent ones.
    /// </summary>
    private int _offset = 0;

    private int _animationCount = 0;

    /// <summary>
    /// Visible row count; the Lines button cycles 16, 24, 32 and jumps any other value, including
    /// this initial 5, to 16.
    /// </summary>
    public int lines = 5;

    /// <summary>
    /// Normalized to the screen, so (0, 0, 1, 1) covers the whole screen.
    /// </summary>
    public Rect areaRect = new Rect( 0.0f, 0.0f, 1.0f, 1f );

    Color FontColor
    {
        get { return COLOR_LIST[ _colorIndex ]; }
    }

    /// <summary>
    /// Each Log call adds one entry and removes at most one, so the list stays at _logMax entries
    /// once it is full.
    /// </summary>
    public int _logMax = 200;

    // スクリプト初期化
    void Awake()
    {
        if( instance != null )
        {
            // 同一シーンに２つ目が作成されたので自身を消滅させる
            GameObject.Destroy( this.gameObject );
            return;
        }

        instance = this;

        // Only the first instance subscribes, so each message is recorded once even if duplicates
        // are created.
        Application.logMessageReceived += OnLogMessage;

        // シーンを切り替えてもオブジェクトを消さない設定
        DontDestroyOnLoad( this.gameObject );
    }

    void OnDestroy()
    {
        // A duplicate destroyed in Awake also reaches OnDestroy; this check keeps it from removing
        // the live instance's handler and clearing instance.
        if( instance != this )
        {
            return;
        }
        Application.logMessageReceived -= OnLogMessage;
        instance = null;
    }

    private void OnLogMessage( string i_logText, string i_stackTrace, LogType i_type )
    {
        // Null and empty messages are dropped before categorizing.
        if( string.IsNullOrEmpty( i_logText ) )
        {
            return;
        }

        LogCategory logCategory = LogCategory.None;
        // Every category name except All and None is searched for as a substring; a later match
        // overwrites an earlier one, so text containing several names gets the last one in enum
        // order, and text containing SOLTEDOR becomes SOLTEDOR.
        for( int i = 0; i < (int)LogCategory.Max; ++i )
        {
            if( i == (int)LogCategory.None )
            {
                continue;
            }
            if( i == (int)LogCategory.All )
            {
                continue;
            }
            if( i_logText.IndexOf( ( (LogCategory)i ).ToString() ) >= 0 )
            {
                logCategory = (LogCategory)i;
            }
        }

        Log( i_logText, i_stackTrace, i_type, logCategory );
    }

    private static void Log( string i_logText_, string i_stackTrace_, LogType i_type_, LogCategory logCategory_ )
    {
        // Static, but reads _logMax from the instance, so nothing is stored while no instance
        // exists.
        if( instance )
        {
            LogData logData = new LogData();
            // Replacing "\r\n" first turns a Windows line break into one space instead of two.
            logData._i_logText = i_logText_.Replace( "\r\n", " " ).Replace( '\r', ' ' ).Replace( '\n', ' ' );
            logData._i_stackTrace = i_stackTrace_;
            logData._i_type = i_type_;
            logData._logCategory = logCategory_;
            logData._time = DateTime.Now;

            _logMsg.Add( logData );

            if( _logMsg.Count > instance._logMax )
            {
                _logMsg.RemoveAt( 0 );
            }
        }
    }

    void Update()
    {
    }

    void OnGUI()
    {
        DrawButtons();

        DrawDebugLogs();
    }

    private bool IsDrawLogType( LogData log_ )
    {
        if( _logCategoty == LogCategory.All )
        {
            return true;
        }

        return log_._logCategory == _logCategoty;
    }

    private void DrawButtons()
    {
        Vector2 size = new Vector2( Screen.height * BUTTON_SIZE.x, Screen.height * BUTTON_SIZE.y );

        float offset = Screen.height * BUTTON_SPACE;

        // The first button sits in the bottom-left corner, and each following one moves up by one
        // button height plus the spacing.
        Vector2 pos = new Vector2( offset, Screen.height - size.y - offset );

        if( GUI.Button( new Rect( pos, size ), "Show" ) )
        {
            _isShow = _isShow ? false : true;
        }

        if( _isShow )
        {
            pos.y -= size.y + offset;
            if( GUI.Button( new Rect( pos, size ), "Color" ) )
            {
                _colorIndex++;
                if( COLOR_LIST.Length <= _colorIndex )
                {
                    _colorIndex = 0;
                }
            }

            pos.y -= size.y + offset;
            if( GUI.Button( new Rect( pos, size ), "Lines" ) )
            {
                if( lines == 16 )
                {
                    lines = 24;
                }
                else if( lines == 24 )
                {
                    lines = 32;
                }
                else
                {
                    lines = 16;
                }
            }

            pos.y -= size.y + offset;
            if( GUI.Button( new Rect( pos, size ), "" + _logCategoty ) )
            {
                // Cycles All, None, SOLTEDOR and back to All, because 3 % 3 = 0; the scroll offset
                // is reset since the filtered list changes.
                int index = (int)_logCategoty;
                index++;
                index %= (int)LogCategory.Max;
                _logCategoty = (LogCategory)index;
                _offset = 0;
            }

            pos.y -= size.y + offset;
            // RepeatButton returns true on every frame while it is held, so scrolling continues
            // while pressed; Down stops at 0, and Up is bounded only by the clamp on the start
            // index when drawing.
            if( GUI.RepeatButton( new Rect( pos, size ), "Down" ) )
            {
                _offset--;
                _offset = Mathf.Max( 0, _offset );
            }

            pos.y -= size.y + offset;
            if( GUI.RepeatButton( new Rect( pos, size ), "Up" ) )
            {
                _offset++;
            }
        }
    }

    private void DrawDebugLogs()
    {
        if( _isShow )
        {
            float X = Screen.width * instance.areaRect.x;
            float Y = Screen.height * instance.areaRect.y;

            Rect rect = new Rect( X, Y, Screen.width * instance.areaRect.width, Screen.height * instance.areaRect.height );

            GUIStyle style = new GUIStyle();
            // The font is 85% of one row's height; a full-height area of 1080 pixels with 16 lines
            // gives 67.5 × 0.85 = 57.375, truncated to 57.
            style.fontSize = (int)( ( rect.height / instance.lines ) * 0.85f );
            style.fontStyle = instance.fontStyle;
            style.normal.textColor = instance.FontColor;

            string logs = string.Empty;

            List<LogData> logDataList = null;
            if( _logCategoty == LogCategory.All )
            {
                logDataList = _logMsg;
            }
            else
            {
                logDataList = _logMsg.Where( ( i ) => i._logCategory == _logCategoty ).ToList();
            }

            // With 100 entries, 16 lines and offset 10, drawing starts at entry 74 and shows
            // entries 74 to 89; an offset past count − lines clamps to 0 and shows the oldest
            // entries.
            int index = Mathf.Max( 0, logDataList.Count - lines - _offset );
            int line = 0;
            for( int i = index; i < logDataList.Count; ++i )
            {
                logs += logDataList[ i ]._time.ToString( "HH:mm:ss" ) + " : " + logDataList[ i ]._i_logText + System.Environment.NewLine;
                line++;
                if( line >= lines )
                {
                    break;
                }
            }

            // Text longer than 14999 characters is cut to 14999 before it is drawn.
            if( logs.Length >= 15000 )
            {
                logs = logs.Substring( 0, 14999 );
            }

            GUI.Label( rect, logs, style );
        }
    }

    private void DrawFPS()
    {
        float X = Screen.width * 0.9f;
        float Y = Screen.height * 0.9f;
        Rect rect = new Rect( X, Y, Screen.width * 0.1f, Screen.height * 0.15f );

        GUIStyle style = new GUIStyle();
        style.fontSize = (int)( rect.height / 5f );
        style.fontStyle = instance.fontStyle;
        style.normal.textColor = instance.FontColor;

        string[] fps = { "/", "-", @"\", "|" };
        GUI.Label( rect, fps[ ( _animationCount / 5 % 4 ) ] + " " + ( 1f / Time.deltaTime ), style );
        _animationCount++;
    }
}
