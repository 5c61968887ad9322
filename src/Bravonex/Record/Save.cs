/*
 * Keeps a save as one XML element that carries the Point's attributes and the State's written
 * content. Write returns that element as it is, and Parse builds a State from it.
 */
using System.Xml.Linq;

namespace Bravonex.Record
{
    public class Save
    {
        Point point;
        XElement stateXml;

        public Save(Point point, State state)
        {
            this.point = point;
            this.stateXml = new XElement(typeof(Save).Name,
                point.Write(),
                state.Write());
        }

        public Save(XElement e)
        {
            // The Point is read from the Save element's own attributes.
            this.point = new Point(e);
            this.stateXml = e;
        }

        public Point Point
        {
            get { return this.point; }
        }

        public Save Clone()
        {
            // The XElement copy constructor copies the tree, so the clone shares no nodes with
            // this save.
            return new Save(new XElement(this.stateXml));
        }

        public XElement Write()
        {
            // Returns the stored element itself, so changes to it alter this save.
            return this.stateXml;
        }

        public State Parse()
        {
            return new State(this.stateXml);
        }
    }
}
