/*
 * Identifies a position by scenario id, script id and content id, none of which change after
 * construction. The XML constructor reads the three values from attributes of the given element.
 * Write returns the same three attributes, so a caller can put them on its own element and read
 * them back later; Save does this.
 */
using Bravonex.Helper;
using System.Collections.Generic;
using System.Xml.Linq;
namespace Bravonex.Record
{
    public class Point
    {
        string scenarioId;
        string scriptId;
        int contentId;

        public Point(string scenarioId, string scriptId, int contentId)
        {
            this.scenarioId = scenarioId;
            this.scriptId = scriptId;
            this.contentId = contentId;
        }

        public Point(XElement e)
        {
            this.scenarioId = e.AttributeNNString("scenarioId");
            this.scriptId = e.AttributeNNString("scriptId");
            this.contentId = e.AttributeInt("contentId");
        }

        public string ScenarioId
        {
            get { return this.scenarioId; }
        }

        public string ScriptId
        {
            get { return this.scriptId; }
        }

        public int ContentId
        {
            get { return this.contentId; }
        }

        public Point Clone()
        {
            return new Point(this.scenarioId, this.scriptId, this.contentId);
        }

        /// <summary>
        /// Returns bare attributes rather than an element, so they sit on whatever element the
        /// caller builds.
        /// </summary>
        public IEnumerable<XAttribute> Write()
        {
            return new XAttribute[] { new XAttribute("scenarioId", this.scenarioId), 
                new XAttribute("scriptId", this.scriptId),
                new XAttribute("contentId", this.contentId)};
        }
    }
}
