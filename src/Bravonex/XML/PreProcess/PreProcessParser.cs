/*
 * Maps a preprocess element to an object by its local name: "define" and "include" are recognized
 * and anything else gives null. The sequence overload drops those nulls.
 */
using Bravonex.Helper;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Bravonex.XML.PreProcess
{
    static class PreProcessParser
    {
        public static IPreProcess Parse(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "define":
                    return new Define(e);
                case "include":
                    return new Include(e);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The query is lazy, so elements are parsed only when it is enumerated, and again on each
        /// enumeration.
        /// </summary>
        public static IEnumerable<IPreProcess> Parse(IEnumerable<XElement> elements)
        {
            return from e in elements
                   let ipp = Parse(e)
                   where ipp != null
                   select ipp;
        }
    }
}
