/*
 * Logical OR over every child, with all of them evaluated and no short-circuit. Each result must
 * be an IBoolType, ints count as true when nonzero, and an empty child list throws from Aggregate.
 */
using System;
using System.Xml.Linq;
using System.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class Or : Token{
    Token [] tokens;
    public Or(XElement e, XSystem system){
      tokens = e.Elements().Select(e1 => Parser.Parse(e1, system)).ToArray();
    }
    public Object Eval(){
      var token = tokens.Select(t => t.Eval() as IBoolType).ToArray();
      if(token.Any(x => x == null))
        throw new InvalidArgument();
      var result = token.Select(x => x.ToBool()).Aggregate((a, b) => a || b);
      return new BoolType(result);
    }
  }
}
