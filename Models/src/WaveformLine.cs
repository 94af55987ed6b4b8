/*
 * Pairs two lists of System.Drawing points named Left and Right; both start null.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Models
{
    public class WaveformLine
    {       
        public List<Point> Left { get; set; }
        public List<Point> Right { get; set; }    
    }    
}
