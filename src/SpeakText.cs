/*
 * Speaks a short text (spot and watch-list alerts) without waiting for the speech to end.
 */
using System.Speech.Synthesis;

namespace ZalleDor
{
    public class SpeakText
    {
        // Kept with the instance so the synthesizer lives while it speaks.
        private readonly SpeechSynthesizer synthesizer = new SpeechSynthesizer();

        public void SpeakASynchronously(string text)
        {
            synthesizer.SpeakAsync(text);
        }
    }
}
