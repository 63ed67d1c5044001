// Stand-in for Microsoft.CognitiveServices.Speech, which is not served here and whose cloud
// service can't be reached: synthesis is handed to espeak-ng. No key is checked; there is no service.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.CognitiveServices.Speech
{
    public enum ResultReason { SynthesizingAudioCompleted, Canceled }
    public enum CancellationReason { Error }
    public enum CancellationErrorCode { NoError, RuntimeError }

    public class SpeechConfig
    {
        public string SpeechSynthesisVoiceName { get; set; }

        /// <summary>
        /// Key and region are ignored here and nothing is configured from them, unlike the SDK,
        /// whose config carries them to the service.
        /// </summary>
        public static SpeechConfig FromSubscription(string subscriptionKey, string region)
        {
            return new SpeechConfig();
        }
    }

    public class SpeechSynthesisResult
    {
        public ResultReason Reason { get; internal set; }
        public byte[] AudioData { get; internal set; }
        internal string ErrorDetails;
    }

    public class SpeechSynthesisCancellationDetails
    {
        public CancellationReason Reason { get; private set; }
        public CancellationErrorCode ErrorCode { get; private set; }
        public string ErrorDetails { get; private set; }

        public static SpeechSynthesisCancellationDetails FromResult(SpeechSynthesisResult result)
        {
            // Always reports Error with RuntimeError here, whatever went wrong; the SDK reads the
            // reason and code from the result.
            return new SpeechSynthesisCancellationDetails { Reason = CancellationReason.Error, ErrorCode = CancellationErrorCode.RuntimeError, ErrorDetails = result.ErrorDetails };
        }
    }

    public class SpeechSynthesizer : IDisposable
    {
        readonly SpeechConfig config;
        public SpeechSynthesizer(SpeechConfig speechConfig) { config = speechConfig; }

        public Task<SpeechSynthesisResult> SpeakTextAsync(string text)
        {
            return Task.Run(() =>
            {
                // "zh-CN-XiaoxiaoNeural" -> language "zh-CN"
                string language = string.Join("-", config.SpeechSynthesisVoiceName.Split('-').Take(2));
                try
                {
                    var start = new ProcessStartInfo("espeak-ng") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
                    start.Arguments = "-v " + language + " --stdout \"" + text.Replace("\"", "\\\"") + "\"";
                    using (var process = Process.Start(start))
                    using (var wave = new MemoryStream())
                    {
                        Task<string> error = process.StandardError.ReadToEndAsync();
                        process.StandardOutput.BaseStream.CopyTo(wave);
                        process.WaitForExit();
                        if (process.ExitCode != 0)
                        {
                            return new SpeechSynthesisResult { Reason = ResultReason.Canceled, ErrorDetails = "espeak-ng exited with " + process.ExitCode + ": " + error.Result };
                        }
                        return new SpeechSynthesisResult { Reason = ResultReason.SynthesizingAudioCompleted, AudioData = wave.ToArray() };
                    }
                }
                catch (Exception ex)
                {
                    return new SpeechSynthesisResult { Reason = ResultReason.Canceled, ErrorDetails = "espeak-ng failed: " + ex.Message };
                }
            });
        }

        public void Dispose() { }
    }

    public class Connection : IDisposable
    {
        public static Connection FromSpeechSynthesizer(SpeechSynthesizer synthesizer) { return new Connection(); }
        /// <summary>
        /// Opening does nothing here; the SDK's Open starts the connection to the service ahead of
        /// synthesis.
        /// </summary>
        public void Open(bool forContinuousRecognition) { }
        public void Dispose() { }
    }
}
