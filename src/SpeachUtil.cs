/*
 * Wraps an Azure Speech synthesizer set to a Chinese neural voice. The constructor builds the
 * config and synthesizer and opens the service connection ahead of the first request. Speach then
 * synthesizes text and hands the result to OutputSpeechSynthesisResult, which saves the audio or
 * logs why synthesis was canceled.
 */
using Microsoft.CognitiveServices.Speech;
using System;
using System.IO;
using System.Threading.Tasks;

namespace mwBigScrean
{
    class SpeachUtil
    {
        string YourSubscriptionKey = "YOUR_SPEECH_SUBSCRIPTION_KEY";
        string YourServiceRegion = "eastus";
        SpeechConfig speechConfig = null;
        SpeechSynthesizer speechSynthesizer = null;
        public SpeachUtil()
        {
            this.speechConfig = SpeechConfig.FromSubscription(YourSubscriptionKey, YourServiceRegion);
            this.speechConfig.SpeechSynthesisVoiceName = "zh-CN-XiaoxiaoNeural";
            this.speechSynthesizer = new SpeechSynthesizer(speechConfig);
            using (Connection connection = Connection.FromSpeechSynthesizer(this.speechSynthesizer))
            {
                // Pre-connects so that the first SpeakTextAsync need not set up the connection.
                connection.Open(true);
            }
        }
        private void OutputSpeechSynthesisResult(SpeechSynthesisResult speechSynthesisResult, string text)
        {
            switch (speechSynthesisResult.Reason)
            {
                case ResultReason.SynthesizingAudioCompleted:
                    // Each completed synthesis overwrites the same wav file, creating its
                    // directory if needed.
                    Directory.CreateDirectory("d:/work");
                    File.WriteAllBytes("d:/work/test.wav", speechSynthesisResult.AudioData);
                    Console.WriteLine($"Speech synthesized for text: [{text}]");
                    break;
                case ResultReason.Canceled:
                    var cancellation = SpeechSynthesisCancellationDetails.FromResult(speechSynthesisResult);
                    Console.WriteLine($"CANCELED: Reason={cancellation.Reason}");

                    // Only an Error cancellation carries an error code and details worth logging.
                    if (cancellation.Reason == CancellationReason.Error)
                    {
                        Console.WriteLine($"CANCELED: ErrorCode={cancellation.ErrorCode}");
                        Console.WriteLine($"CANCELED: ErrorDetails=[{cancellation.ErrorDetails}]");
                        Console.WriteLine($"CANCELED: Did you set the speech resource key and region values?");
                    }
                    break;
                // Other result reasons are ignored.
                default:
                    break;
            }
        }
        public async Task Speach(String text)
        {
            var speechSynthesisResult = await this.speechSynthesizer.SpeakTextAsync(text);
            OutputSpeechSynthesisResult(speechSynthesisResult, text);
        }
        public void Dispose()
        {
            // Exceptions from disposing the synthesizer are swallowed, so Dispose never throws.
            try
            {
                this.speechSynthesizer.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
