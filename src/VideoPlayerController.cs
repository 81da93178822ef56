/*
 * Plays serialized clips by id into a RawImage through a render texture sized to each clip. Awake
 * numbers the clips, and the Play coroutine sets up the texture, starts playback and an
 * end-watching coroutine, then fades the image in. OnFinishPlay, reached on clip end or through
 * Skip, stops playback, fades out and runs the stored callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
 
public class VideoPlayerController : MonoBehaviour
{
    [SerializeField] private VideoPlayer _videoPlayer;
    [SerializeField] private List<VideoClip> _clipList;
    [SerializeField] private RawImage _videoImage;

    private Dictionary<int, VideoClip> _dicClip=new Dictionary<int, VideoClip>();
    private Action _onFinish;
    private RenderTexture _currentTexture;
    private Coroutine _endCheck;

    public Action onFinish
    {
        set => _onFinish = value;
    }
    
    void Start()
    {
        
    }
    void Awake()
    {
        // Ids start at 1, so the third clip in the list gets id 3, and Play with an id not in the
        // dictionary throws.
        int id = 1;
        _videoPlayer.frame = 0;

        foreach (var clip in _clipList)
        {
            _dicClip.Add(id,clip);
            id++;
        }
    }

    public IEnumerator Play(int id,Action onFinish)
    {
        _onFinish = onFinish;
        _videoPlayer.clip = _dicClip[id];
        
        // The previous texture is released and destroyed before a new one replaces it, so only one
        // render texture is held at a time.
        if (_currentTexture != null)
        {
            _currentTexture.Release();
            Destroy(_currentTexture);
        }
        var _renderTexture = new RenderTexture((int)_videoPlayer.clip.width, (int)_videoPlayer.clip.height, 24);
        _currentTexture = _renderTexture;
        _videoPlayer.targetTexture = _renderTexture;
        _videoImage.texture = _renderTexture;
        
        yield return new WaitWhile(() => _videoPlayer.isPrepared);
        
        _videoPlayer.Play();
        // The handle is kept so that OnFinishPlay can stop this check when playback is skipped.
        _endCheck = StartCoroutine(CheckVideoPlayerEnd());

        _videoImage.gameObject.SetActive(true);
        
        DOTween.Sequence()
            .Append(_videoImage.DOFade(1f, 0.3f).SetEase(Ease.Linear))
            .OnComplete(() => { })
            .Play();
    }

    public void OnFinishPlay()
    {
        // Because the callback is cleared before it runs, a second call from either a skip or the
        // clip's end returns here without doing anything.
        if (_onFinish==null) return;
        if (_endCheck != null)
        {
            StopCoroutine(_endCheck);
            _endCheck = null;
        }
        _videoPlayer.Stop();
        _videoImage.DOFade(0,0.3f).SetEase(Ease.Linear);
        // Clearing the field before invoking the callback lets the callback start another Play and
        // set a new callback that this call will not then wipe.
        var finish = _onFinish;
        _onFinish = null;
        finish();
    }

    public void Skip()
    {
        OnFinishPlay();
    }
    
    IEnumerator CheckVideoPlayerEnd()
    {
        // frame is -1 until the clip is prepared, and -1 again once it has ended.
        yield return new WaitUntil(() => _videoPlayer.frame >= 0);
        // Once the clip has ended, frame is -1, which casts to the largest ulong value, so the
        // condition fails. With frameCount 100, the wait also ends when frame passes 99.
        yield return new WaitWhile(() => (ulong)_videoPlayer.frame <= _videoPlayer.frameCount-1);

        OnFinishPlay();
    }
}
