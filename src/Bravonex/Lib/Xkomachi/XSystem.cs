/*
 * Holds the global and local variable tables that Load, Read, Store and Write reach at evaluation
 * time. Because LocalState can be replaced, one parsed token tree can run against different local
 * tables.
 */
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class XSystem{
    VarTable globalState;
    VarTable localState;
    public XSystem(VarTable globalState, VarTable localState){
      this.globalState = globalState;
      this.localState = localState;
    }

    public VarTable GlobalState{
      get { return globalState; }
    }

    public VarTable LocalState{
      get { return localState; }
      set { localState = value; }
    }

    public Token Parse(XElement e){
      return Parser.Parse(e, this);
    }
  }
}
