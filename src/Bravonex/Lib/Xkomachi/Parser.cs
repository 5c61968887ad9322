/*
 * Turns an XML element into a token tree. Parse dispatches on the element's local name, and the
 * composite token constructors call back into Parse for their children, so a whole expression is
 * built recursively around one shared XSystem. Unknown tags throw with the tag name in the
 * message. Value builds stored values, not tokens, for the int and bool entries that VarTable.Load
 * reads.
 */
using System;
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi{
  static class Parser{
    public static Token Parse(XElement e, XSystem system){
      switch(e.Name.LocalName){
        case "store":
          return new Store(e, system);
        case "load":
          return new Load(e, system);
        case "write":
          return new Write(e, system);
        case "read":
          return new Read(e, system);
        case "and":
          return new And(e, system);
        case "or":
          return new Or(e, system);
        case "not":
          return new Not(e, system);
        case "equal":
          return new Equal(e, system);
        case "less":
          return new Less(e, system);
        case "neg":
          return new Neg(e, system);
        case "plus":
          return new Plus(e, system);
        case "mul":
          return new Mul(e, system);
        case "int":
          return new Int(e);
        case "bool":
          return new Bool(e);
        default:
          throw new Exception("Undefined Xkomachi tag:" + e.Name.LocalName);
      }
    }

    public static Object Value(XElement e){
      switch(e.Name.LocalName){
        case "int":
          return new IntType(e);
        case "bool":
          return new BoolType(e);
        default:
          throw new Exception();
      }
    }
  }
}
