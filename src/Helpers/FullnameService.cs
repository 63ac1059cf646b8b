/*
 * Keeps a display name in a static field mirrored to Xamarin.Essentials Preferences under
 * "Fullname"; the getter loads storage only while the field is null, the setter writes both, and
 * Init ignores null.
 */
using Xamarin.Essentials;

namespace GARLALIO.Views.登入頁
{
    public class FullnameService
    {
        public static string Fullname
        {
            get
            {
                // A still-null result means storage is read again on the next access.
                if (fullname == null)
                {
                    fullname = Preferences.Get("Fullname", null);
                }
                return fullname;
            }

            set
            {
                Preferences.Set("Fullname", value);
                fullname = value;
            }
        }

        private static string fullname = null;

        public static bool Ishave
        {
            get
            {
                if (Fullname == null) return false;
                return true;
            }
        }

        public static void Init(string fullname)
        {
            if (fullname == null) return;
            Fullname = fullname;
        }
    }
}
