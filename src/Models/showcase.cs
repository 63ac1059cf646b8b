/*
 * A Showcase2 built with every constructor argument set to null, zero or default, plus a settable
 * countrySC string.
 */
using GARLALIO.預存models;

namespace GARLALIO.Models
{
    public class showcase : Showcase2
    {
        public showcase() : base(null, null, 0, null, null, 0, 0, 0, default, 0, 0, null, 0, 0, null, 0, 0, null)
        {
        }

        public string countrySC { get; set; }
    }
}
