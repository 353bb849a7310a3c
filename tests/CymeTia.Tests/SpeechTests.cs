/*
 * Tests TencentASRHelper end to end against a local StandInServer whose AsrStandIn handler is
 * built with a given secret key. Transcribe writes a PCM recording, starts the server and lets the
 * status callback send the file once Entry arrives, while the result callback collects sentences
 * until Finished is signalled. Each Fact checks the statuses and the sentences' indexes and times
 * against the layout of the written sound.
 */
using CymeTia.TencentCloud.ASR;
using CymeTia.TencentCloud.ASR.Response;
using Newtonsoft.Json;
using ServiceStub;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace CymeTia.Tests
{
    /// <summary>
    /// TencentASRHelper against the speech-recognition stand-in, reached through the tests'
    /// StandInHost.
    /// </summary>
    public class SpeechTests
    {
        /// <summary>
        /// Returns the statuses in the order the callback saw them and appends kept sentences to
        /// the caller's list. Both Facts use one fixed port, which works because xUnit runs the
        /// Facts of one class one after another.
        /// </summary>
        private static List<eTranlateTextStatus> Transcribe(string secretKey, List<ResultInfo> sentences)
        {
            // 16 kHz 16-bit mono: 200 ms quiet, 1 s sound, 500 ms quiet, 1.5 s sound, 400 ms quiet
            string pcm = Path.GetTempFileName();
            // At 16 samples per millisecond, 200 ms is 3200 samples. The sign flips every 16
            // samples, giving a 500 Hz square wave of amplitude 8000, and amplitude 0 writes
            // silence.
            using (BinaryWriter w = new BinaryWriter(File.Create(pcm)))
                foreach (int[] part in new[] { new[] { 200, 0 }, new[] { 1000, 8000 }, new[] { 500, 0 }, new[] { 1500, 8000 }, new[] { 400, 0 } })
                    for (int i = 0; i < part[0] * 16; i++)
                        w.Write((short)(i % 32 < 16 ? part[1] : -part[1]));

            // The signature's time is UTC whatever the machine's zone.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT-8");
            // Drops the cached local zone so the changed TZ is read again.
            TimeZoneInfo.ClearCachedData();
            StandInServer server = new StandInServer("http://127.0.0.1:5093/asr/v2/");
            server.Handlers.Add(new AsrStandIn(secretKey).Handle);
            server.Start();
            List<eTranlateTextStatus> statuses = new List<eTranlateTextStatus>();
            // created keeps the status callback waiting until helper has been assigned, so an
            // early status cannot call TranslateText on a null helper.
            ManualResetEvent created = new ManualResetEvent(false), finished = new ManualResetEvent(false);
            TencentASRHelper helper = null;
            try
            {
                // As PreviewLocalRecordWindow does: send the voice on Entry, keep finished sentences.
                helper = new TencentASRHelper(result =>
                {
                    BaseReponse message = JsonConvert.DeserializeObject<BaseReponse>(result);
                    if (message.result != null && message.result.slice_type == 2)
                        sentences.Add(message.result);
                }, status =>
                {
                    statuses.Add(status);
                    created.WaitOne();
                    if (status == eTranlateTextStatus.Entry)
                        helper.TranslateText(pcm);
                    else if (status == eTranlateTextStatus.Finished)
                        finished.Set();
                });
                created.Set();
                // Fails the test if Finished has not arrived within 20 seconds.
                Assert.True(finished.WaitOne(20000));
            }
            finally
            {
                // Restores TZ, which removes it again if it was unset before.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
                server.Stop();
                File.Delete(pcm);
            }
            return statuses;
        }

        [Fact]
        public void VoiceGivesItsSentencesInOrderThenFinished()
        {
            List<ResultInfo> sentences = new List<ResultInfo>();
            List<eTranlateTextStatus> statuses = Transcribe("YOUR_SECRET_KEY", sentences);

            Assert.Equal(eTranlateTextStatus.Entry, statuses.First());
            Assert.Equal(eTranlateTextStatus.Finished, statuses.Last());
            Assert.Equal(new[] { 0, 1 }, sentences.Select(s => s.index));
            // The times follow the written sound. The first sentence runs from 200 to 1200 ms, and
            // the second from 200+1000+500 = 1700 to 1700+1500 = 3200 ms.
            Assert.Equal(new[] { 200, 1700 }, sentences.Select(s => s.start_time));
            Assert.Equal(new[] { 1200, 3200 }, sentences.Select(s => s.end_time));
        }

        [Fact]
        public void AnotherSecretKeyRefusesTheConnection()
        {
            List<ResultInfo> sentences = new List<ResultInfo>();
            // Exactly one status, Finished, means Entry never came, so no voice was sent.
            Assert.Equal(eTranlateTextStatus.Finished, Assert.Single(Transcribe("another key", sentences)));
            Assert.Empty(sentences);
        }
    }
}
