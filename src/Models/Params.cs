/*
 * Name and value pair; GetKeywords puts the keyword id in Name.
 */
using Microsoft.VisualBasic;

namespace SeltaVel.Models
{
    public struct Params
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
