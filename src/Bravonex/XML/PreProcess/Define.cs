/*
 * Handles a define preprocess element. Eval gives the whole element to the ConstantValueTable
 * parser chosen by its type, then calls onFinish. All the work is synchronous, so onFinish runs
 * before Eval returns.
 */
using Bravonex;
using Bravonex.Class;
using Bravonex.Helper;
using System;
using System.Xml.Linq;
namespace Bravonex.XML.PreProcess
{
    public class Define : IPreProcess
    {
        string type;
        XElement elem;

        public Define(XElement e)
        {
            this.elem = e;
            // The type is only checked in Eval, so an unknown type is not caught while parsing.
            this.type = e.AttributeNNStrictString("type");
        }

        public void Eval(ConstantValueTable table, string remoteRoot, System.Action onFinish)
        {
            switch (this.type)
            {
                case "script":
                    table.ParseScript(this.elem);
                    break;
                case "style":
                    table.ParseStyle(this.elem);
                    break;
                case "image":
                    table.ParseImage(this.elem);
                    break;
                case "expression":
                    table.ParseExpression(this.elem);
                    break;
                default:
                    // Throwing here means onFinish is never called for this element.
                    throw new Exception("Unknown define type:" + this.type);
            }

            onFinish.Call();
        }
    }
}
