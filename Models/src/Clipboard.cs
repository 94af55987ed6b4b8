/*
 * Holds copied items as untyped objects with an integer tag for their kind.
 */
using System.Collections.Generic;

namespace Models
{
    public class Clipboard
    {
        public int ContentsType { get; set; }

        public List<object> Contents { get; set; }
    }
}
