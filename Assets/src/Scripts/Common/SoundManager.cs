using System;
using System.Collections.Generic;
using Assets.Scripts.ManageObject;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// Background music.
    /// </summary>
    public enum BgmType
    {
        LobbyBgm,
    }

    /// <summary>
    /// Plays the background music and the sound effects. Effects play in groups: 0 for the lobby,
    /// and one per open table (TableViewModel.SoundGroupId), each with its own volume. Clips load
    /// from "Sound/{name}" (Bgm under "Sound/Bgm"), bundle first, as ResourceManager does.
    /// </summary>
    public class SoundManager : ManageObjectBehaviour
    {
        private const string SoundPath = "Sound";
        private const string BgmPath = "Sound/Bgm";

        /// <summary>
        /// One group of effects with its own source and volume.
        /// </summary>
        public class SoundGroup
        {
            public AudioSource AudioSource;
            public float SoundEffectVolume;
        }

        private readonly Dictionary<int, SoundGroup> _groups = new Dictionary<int, SoundGroup>();
        private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
        private AudioSource _bgmSource;
        private BgmType? _bgmType;

        public VoiceChatPlayer VoiceChatPlayer { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            _bgmSource = gameObject.AddComponent<AudioSource>();
            _bgmSource.playOnAwake = false;
            _bgmSource.loop = true;
            VoiceChatPlayer = new VoiceChatPlayer();
        }

        public SoundGroup GetGroup(int group)
        {
            SoundGroup soundGroup;
            if (!_groups.TryGetValue(group, out soundGroup))
            {
                var source = gameObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                soundGroup = new SoundGroup
                {
                    AudioSource = source,
                    SoundEffectVolume = ManageObjectFacade.LastSettingInfoModel.GameOption.SoundEffectOn ? 1f : 0f,
                };
                _groups.Add(group, soundGroup);
            }
            return soundGroup;
        }

        public void PlaySound(Enum sound, int group = 0)
        {
            var soundGroup = GetGroup(group);
            if (soundGroup.SoundEffectVolume <= 0f)
                return;

            var clip = LoadClip(SoundPath, sound.ToString());
            if (clip != null)
                soundGroup.AudioSource.PlayOneShot(clip, soundGroup.SoundEffectVolume);
        }

        public void StopSound(int group)
        {
            GetGroup(group).AudioSource.Stop();
        }

        public void PlayBgm(BgmType bgmType)
        {
            _bgmType = bgmType;
            if (!ManageObjectFacade.LastSettingInfoModel.GameOption.BgmOn)
                return;

            _bgmSource.clip = LoadClip(BgmPath, bgmType.ToString());
            _bgmSource.Play();
        }

        /// <summary>
        /// Turning the option on starts the last music asked for again.
        /// </summary>
        public void BackGroundMugicPlayOptionChanged(bool isOn)
        {
            if (!isOn)
                _bgmSource.Stop();
            else if (_bgmType.HasValue && !_bgmSource.isPlaying)
                PlayBgm(_bgmType.Value);
        }

        private AudioClip LoadClip(string path, string name)
        {
            AudioClip clip;
            var key = path + "/" + name;
            if (!_clips.TryGetValue(key, out clip))
            {
                clip = ResourceManager.LoadAudio(path, name);
                _clips[key] = clip;
            }
            return clip;
        }
    }

    /// <summary>
    /// The voice message of a table bubble to be played; decoding and playing the packets is the
    /// VoiceChat plug-in's part.
    /// </summary>
    public class VoiceChatPlayer
    {
        public readonly ReactiveProperty<VoiceChatPacket[]> VoiceChatPackets = new ReactiveProperty<VoiceChatPacket[]>();
    }
}
