// Stand-in for Easy Movie Texture's MediaPlayerCtrl: plays a blank one-second video of any named file on the frame loop.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR
    {
        NONE,
        NO_FILE_NAME
    }

    private enum State
    {
        Empty,
        Loading,
        Ready,
        Playing,
        Paused
    }

    private const float Length = 1f;

    public string m_strFileName;

    public Action OnReady;
    public Action OnEnd;
    public Action OnClick;
    public Action<MEDIAPLAYER_ERROR, MEDIAPLAYER_ERROR> OnVideoError;

    private State _state;
    private float _position;

    public void Load(string fileName)
    {
        m_strFileName = fileName;
        _position = 0f;
        _state = State.Loading;
    }

    public void Play()
    {
        if (_state == State.Ready || _state == State.Paused)
        {
            _state = State.Playing;
        }
    }

    public void Pause()
    {
        if (_state == State.Playing)
        {
            _state = State.Paused;
        }
    }

    public void Stop()
    {
        if (_state != State.Empty && _state != State.Loading)
        {
            _state = State.Ready;
            _position = 0f;
        }
    }

    public void UnLoad()
    {
        _state = State.Empty;
        m_strFileName = null;
    }

    // A blank video has no sound to set.
    public void SetVolume(float volume)
    {
    }

    // Loading finishes on the frame after Load, so handlers attached after Load hear it.
    private void Update()
    {
        switch (_state)
        {
            case State.Loading:
                if (string.IsNullOrEmpty(m_strFileName))
                {
                    _state = State.Empty;
                    OnVideoError?.Invoke(MEDIAPLAYER_ERROR.NO_FILE_NAME, MEDIAPLAYER_ERROR.NONE);
                    return;
                }
                _state = State.Ready;
                OnReady?.Invoke();
                return;
            case State.Playing:
                if (Input.GetMouseButtonDown(0))
                {
                    OnClick?.Invoke();
                }
                _position += Time.deltaTime;
                if (_state == State.Playing && _position >= Length)
                {
                    _state = State.Ready;
                    OnEnd?.Invoke();
                }
                return;
        }
    }
}
