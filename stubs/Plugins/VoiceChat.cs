// Stand-in for the VoiceChat plug-in's recorder (a microphone device): plain, records nothing.
using System;
using Norsatix.Services.Protocol.GameTable;

namespace VoiceChat
{
    public class VoiceChatRecorder
    {
        static readonly VoiceChatRecorder s_Instance = new VoiceChatRecorder();
        public static VoiceChatRecorder Instance { get { return s_Instance; } }

        public Guid TableId { get; set; }
        public event Action<VoiceChatPacket, Guid> NewTableSampleCallabck;
        public event Action<bool> ProcessRecordingCallback;

        /// <summary>There is no microphone, so recording never starts.</summary>
        public bool StartRecording() { return false; }

        public void StopRecording() { if (ProcessRecordingCallback != null) ProcessRecordingCallback(false); }
    }
}
