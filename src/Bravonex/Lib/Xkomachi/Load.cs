/*
 * Variable lookups by the name attribute: Load reads the local table, and Read, by overriding
 * Eval, reads the global one. The table is fetched from the system on every Eval, and an unknown
 * name yields a NilType instead of throwing.
 */
using System;
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class NoNameLoad: Exception{
  }
  public class Load : Token{
    protected XSystem system;
    protected string name;
    public Load(XElement e, XSystem system){
      this.system = system;
      var attr = e.Attribute("name");
      if(attr == null)
        throw new NoNameLoad();
      this.name = attr.Value;
    }
    public virtual Object Eval(){
      return system.LocalState[name];
    }
  }

  public class Read : Load{
    public Read(XElement e, XSystem system) : base(e, system){
    }
    public override Object Eval(){
      return system.GlobalState[name];
    }
  }
}
