/*
 * Holds a username and password pair as plain strings.
 */
namespace GARLALIO.Models
{
    public class address
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}
