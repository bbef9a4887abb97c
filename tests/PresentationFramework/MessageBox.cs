// Stand-in for WPF's PresentationFramework in the tests, because Mono has none: only the message
// box and the members of its three enums (with WPF's values) that the tested code names. It has
// WPF's assembly name and version, unsigned, and lies beside the tests: Mono loads it by name,
// while on Windows WPF's own comes first. It writes caption and text to the console and answers OK.
using System;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0
    }

    public enum MessageBoxImage
    {
        Exclamation = 48,
        Warning = 48
    }

    public enum MessageBoxResult
    {
        OK = 1
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.WriteLine(caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
