/*
 * Logical AND over every child element. All children are parsed up front and all of them are
 * evaluated on each Eval, with no short-circuit. A result that is not an IBoolType throws
 * InvalidArgument, and with no children Aggregate throws InvalidOperationException.
 */
using System;
using System.Xml.Linq;
using System.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class And : Token{
    Token [] tokens;
    public And(XElement e, XSystem system){
      tokens = e.Elements().Select(e1 => Parser.Parse(e1, system)).ToArray();
    }
    public Object Eval(){
      var token = tokens.Select(t => t.Eval() as IBoolType).ToArray();
      if(token.Any(x => x == null))
        throw new InvalidArgument();
      var result = token.Select(x => x.ToBool()).Aggregate((a, b) => a && b);
      return new BoolType(result);
    }
  }
}
