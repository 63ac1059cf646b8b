/*
 * Keeps a notice id in a static field, backed by the "noticeid" entry in Preferences so it
 * survives app restarts. Reading Current loads it lazily; setting it writes both places.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARLALIO.手機內存
{
    public class NoticeServer
    {
        #region Current Notice
        private static string current;

        public static string Current
        {
            get
            {
                // While nothing is stored, the cache stays null, so every read asks Preferences
                // again.
                if (current == null)
                {
                    current = Preferences.Get("noticeid",null);
                }
                return current;
            }

            set
            {
                Preferences.Set("noticeid", value);
                current = value;
            }
        }
        public static bool IsExist
        {
            get
            {
                if (Current == null)
                    return false;
                return true;
            }
        }
        #endregion
        public static void Init(string noticeid)
        {
            // A null id is ignored, so Init never overwrites a stored id with null.
            if (noticeid == null)
                return;
            Current = noticeid;
        }
    }
}
