/*
 * Assignment tokens: Store writes to the local table, and Write, by overriding Eval, writes to the
 * global one. The child expression is evaluated again on each Eval and its value is returned, so
 * assignments can nest inside other expressions, and each write fires the table's change callback.
 */
using System;
using System.Xml.Linq;
using System.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class NoNameStore: Exception{
  }
  public class Store : Token{
    protected XSystem system;
    protected string name;
    protected Token value;
    public Store(XElement e, XSystem system){
      this.system = system;
      var attr = e.Attribute("name");
      if(attr == null)
        throw new NoNameStore();
      this.name = attr.Value;
      // Single throws unless the element has exactly one child element.
      this.value = Parser.Parse(e.Elements().Single(), system);
    }
    public virtual Object Eval(){
      var target = value.Eval();
      system.LocalState[name] = target;
      return target;
    }
  }

  public class Write : Store{
    public Write(XElement e, XSystem system) : base(e, system){
    }
    public override Object Eval(){
      var target = value.Eval();
      system.GlobalState[name] = target;
      return target;
    }
  }
}
