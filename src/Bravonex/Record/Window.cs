/*
 * Keeps a window style string that round-trips through an XML element named after the type, stored
 * in a style attribute.
 */
using Bravonex.Helper;
using System.Xml.Linq;

namespace Bravonex.Record
{
    public class Window
    {
        private string style;

        public Window()
        {
        }

        public Window(XElement e)
        {
            style = e.AttributeNNString("style");
        }

        public XElement Write()
        {
            return
                new XElement(typeof(Window).Name,
                    new XAttribute("style", style));
        }

        public Window Clone()
        {
            // Clone copies the style through the Style setter, so the new Window shares no other
            // state with this one.
            return new Window()
            {
                Style = style,
            };
        }

        public string Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
            }
        }
    }
}
