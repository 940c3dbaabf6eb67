using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// 効果音とステージ音楽を管理するクラス
/// </summary>
public class SoundManager : SingletonMonoBehaviour<SoundManager> {
    #region Variables definition

    [Header("Audio Sources")]
    [SerializeField] private AudioSource seAudioSource;
    [SerializeField] private AudioSource stageMusicAudioSource;

    [Header("Clips")]
    [SerializeField] private AudioClip confirmClip;
    [SerializeField] private AudioClip cancelClip;

    [Header("Mixer")]
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private string playerSeVolumeName = "PlayerSE";
    [SerializeField] private float mutedVolume = -80f;

    #endregion

    #region Public methods

    /// <summary>
    /// 決定音を再生する
    /// </summary>
    public void PlayConfirmSound() {
        PlayOneShot(confirmClip);
    }

    /// <summary>
    /// キャンセル音を再生する
    /// </summary>
    public void PlayCancelSound() {
        PlayOneShot(cancelClip);
    }

    /// <summary>
    /// 効果音を一度だけ再生する
    /// </summary>
    /// <param name="clip">再生する効果音</param>
    /// <param name="delay">再生までの待ち時間</param>
    public void PlayOneShot(AudioClip clip, float delay = 0f) {
        if (delay > 0f) {
            StartCoroutine(PlayOneShotRoutine(clip, delay));
        } else {
            seAudioSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// プレイヤーの効果音をミュートする
    /// </summary>
    public void SetMutePlayerSE(bool isMute) {
        audioMixer.SetFloat(playerSeVolumeName, isMute ? mutedVolume : 0f);
    }

    /// <summary>
    /// ステージ音楽をフェードアウトして停止する
    /// </summary>
    public void StopStageMusic(float fadeTime = 0f) {
        StartCoroutine(StopStageMusicRoutine(fadeTime));
    }

    #endregion

    #region Other methods

    private IEnumerator PlayOneShotRoutine(AudioClip clip, float delay) {
        yield return new WaitForSeconds(delay);
        seAudioSource.PlayOneShot(clip);
    }

    private IEnumerator StopStageMusicRoutine(float fadeTime) {
        float startVolume = stageMusicAudioSource.volume;
        float elapsedTime = 0f;
        while (elapsedTime < fadeTime) {
            elapsedTime += Time.deltaTime;
            stageMusicAudioSource.volume = Mathf.Lerp(startVolume, 0f, elapsedTime / fadeTime);
            yield return null;
        }
        stageMusicAudioSource.Stop();
        stageMusicAudioSource.volume = startVolume;
    }

    #endregion
}
