/*
 * Holds the static base address that Timer2 builds its request URL on.
 */
namespace GARLALIO
{
    class webApi
    {
        public webApi()
        {
        }

        public static string Address = "http://learning-api.example";
    }

}
