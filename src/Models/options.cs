/*
 * Plain record of a name, a picture, an untyped margin value and an integer marginright.
 */
using System;

namespace GARLALIO.Models
{
    public class options
    {
        public string name
        {
            get;set;
        }
        public string picture
        {
            get;set;
        }
        public Object margin
        {
            get;set;
        }
        public int marginright
        {
            get;set;
        }

    }
}
