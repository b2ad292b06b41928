/*
 * Stand-in for System.Speech.Synthesis (Windows speech, System.Speech.dll), which Mono does not
 * have. Only what the program calls: SpeechSynthesizer.SpeakAsync. It writes what would be
 * spoken to the console.
 */
using System;

namespace System.Speech.Synthesis
{
    public class SpeechSynthesizer
    {
        public void SpeakAsync(string textToSpeak)
        {
            Console.WriteLine("[speech] " + textToSpeak);
        }
    }
}
