// Stand-in for Xamarin.Essentials (VersionTracking, PhoneDialer): off a device the served package throws
// NotImplementedInReferenceAssemblyException, so the phone stand-in answers these calls instead.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static Version Current => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version ?? new Version(1, 0, 0, 0);

        public static void Track() { }

        public static string CurrentVersion => Current.ToString(3);

        public static string CurrentBuild => Math.Max(Current.Revision, 0).ToString();
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
            Console.WriteLine("[phone] call " + number);
        }
    }
}
