/*
 * Tracks the signed-in account name like FullnameService, cached from the "Account" preference;
 * IsLogin is true once memory or storage holds a value, and Logout wipes storage and both caches.
 */
using Xamarin.Essentials;

namespace GARLALIO.Views.登入頁
{
    public class AccountService
    { 
        public static string Current
        {
            get
            {
                if (current == null)//記憶體沒資料
                {
                    current = Preferences.Get("Account", null);//轉存到記憶體
                }
                return current;
            }

            set
            {
                Preferences.Set("Account", value);
                current = value;
            }
        }

        private static string current;

        public static bool IsLogin
        {
            get
            {
                if (Current == null) return false;
                return true;
            }
        }

        public static void Init(string username)
        {
            if (username == null) return;
            Current = username;
        }

        public void Logout()
        {
            // Clear drops every stored key, not just these two.
            Preferences.Clear();
            // Needed because a non-null field is returned without rereading storage.
            current = null;
            FullnameService.Fullname = null;
        }

        

    }
}
